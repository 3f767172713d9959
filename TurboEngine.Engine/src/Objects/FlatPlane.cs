/*
 * Draws a screen-space quad with the engine's flat view and projection matrices. Initialize
 * allocates the four-vertex array, loads the default DrawSimple effect, builds the vertex
 * declaration and buffer through UpdateVB, and then resolves the light by name. Render uses the
 * assigned material's effect if there is one, otherwise the default effect, binds the light's
 * depth texture or clears it, and draws a two-triangle fan for each pass. The Position, Size and
 * BackColor setters rebuild the buffer, and the MaterialName and LightName setters resolve their
 * objects again by name. Save and Load keep the same five elements under the properties node.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;



using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using GameTime = Microsoft.Xna.Framework.GameTime;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Color = Microsoft.Xna.Framework.Graphics.Color;
using PrimitiveType = Microsoft.Xna.Framework.Graphics.PrimitiveType;
using VertexDeclaration = Microsoft.Xna.Framework.Graphics.VertexDeclaration;
using VertexBuffer = Microsoft.Xna.Framework.Graphics.VertexBuffer;
using VertexElement = Microsoft.Xna.Framework.Graphics.VertexElement;
using VertexElementFormat = Microsoft.Xna.Framework.Graphics.VertexElementFormat;
using VertexElementUsage = Microsoft.Xna.Framework.Graphics.VertexElementUsage;

using TurboEngine.Engine.Effects;
using TurboEngine.Engine.Materials;
using TurboEngine.Engine.PhysX;
using TurboEngine.Engine.Utils;
using TurboEngine.Engine.Utils.PropertyEditors;
using TurboEngine.Engine.Objects.Transform;
using Microsoft.Xna.Framework.Graphics;

namespace TurboEngine.Engine.Objects
{
    /// <summary>
    /// Screen-space quad drawn with the engine's flat view and projection. It shows a material, the
    /// depth texture of a named light, or only its vertex colour.
    /// </summary>
    public class FlatPlane : ObjectBase, ITransformable
    {
        #region Parameters

        /// <summary>
        /// Built in Initialize from MyOwnVertexFormat.VertexElements and set on the device before
        /// each pass draws.
        /// </summary>
        private VertexDeclaration vertDec;
        /// <summary>
        /// CPU-side copy of the four corners, which UpdateVB refills and uploads into vb.
        /// </summary>
        private MyOwnVertexFormat[] verts;
        /// <summary>
        /// GPU copy of verts, replaced as a whole on each UpdateVB.
        /// </summary>
        private VertexBuffer vb;
        /// <summary>
        /// The DrawSimple effect loaded in Initialize, used by Render whenever no material is
        /// resolved.
        /// </summary>
        private EngineEffect eff;

        /// <summary>
        /// Its matrix is combined with the parent transform in Render to place the quad.
        /// </summary>
        internal ObjectTransform pTransform;

        /// <summary>
        /// The corner that gets texture coordinate (0,0). The opposite corner lies at pPosition +
        /// pSize.
        /// </summary>
        internal Vector2 pPosition = new Vector2(-0.25f, -0.25f);
        internal Vector2 pSize = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Written as the colour of all four vertices, so the quad is one flat colour unless a
        /// texture covers it.
        /// </summary>
        private Color pBackColor = Color.DarkBlue;

        private string pLightName = "";
        /// <summary>
        /// Null until Initialize or the LightName setter finds a light with pLightName.
        /// </summary>
        private Light pLight = null;

        private string pMaterialName = "";
        /// <summary>
        /// Resolved from pMaterialName by the MaterialName setter. While it is null, Render uses
        /// eff and may show the light texture.
        /// </summary>
        private EngineMaterial mat = null;
        #endregion

        #region Construct / Destruct

        /// <summary>
        /// Only sets up the transform and the defaults. No graphics resources exist until
        /// Initialize runs.
        /// </summary>
        public FlatPlane(TEngine engine)
            : base(engine)
        {
            pTransform = new ObjectTransform(this);

            pName = "Flat Plane";
            pChildrenBrowsable = false;
        }


        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion

        /// <summary>
        /// Rebuilds the four-vertex buffer from position, size and colour. Needs verts, which
        /// Initialize allocates, so it must not run before Initialize.
        /// </summary>
        public void UpdateVB()
        {
            bool wasInit = pIsInit;
            // Render skips while pIsInit is false, so no frame draws with the buffer being
            // replaced. The previous state is restored afterwards.
            pIsInit = false;

            // The old buffer is disposed before it is replaced, so repeated edits of position,
            // size or colour do not pile up buffers on the device.
            if (vb != null)
            {
                vb.Dispose();
                vb = null;
            }

            // Room for four vertices of 24 bytes each, which is 96 bytes.
            vb = new VertexBuffer(pEngine.GraphicsDevice, MyOwnVertexFormat.SizeInBytes * 4, BufferUsage.WriteOnly);

            // Vertices go in reverse corner order, which sets the winding of the fan. With the
            // default position -0.25 and size 0.5 the quad spans -0.25..0.25 on both axes.
            verts[3] = new MyOwnVertexFormat(new Vector3(pPosition.X, pPosition.Y, 0), pBackColor, new Vector2(0, 0));
            // Texture coordinates run from (0,0) at pPosition to (1,1) at the opposite corner, so
            // a bound texture covers the whole quad once.
            verts[2] = new MyOwnVertexFormat(new Vector3(pPosition.X + pSize.X, pPosition.Y, 0), pBackColor, new Vector2(1, 0));
            verts[1] = new MyOwnVertexFormat(new Vector3(pPosition.X + pSize.X, pPosition.Y + pSize.Y, 0), pBackColor, new Vector2(1, 1));
            verts[0] = new MyOwnVertexFormat(new Vector3(pPosition.X, pPosition.Y + pSize.Y, 0), pBackColor, new Vector2(0, 1));
            // Uploads all four vertices at once. The buffer is write-only, so it is never read
            // back.
            vb.SetData(verts);

            pIsInit = wasInit;
        }

        /// <summary>
        /// Returns without drawing while hidden or before Initialize. UpdateVB also relies on the
        /// pIsInit check to pause drawing during a rebuild.
        /// </summary>
        public override void Render(GameTime gameTime)
        {
            if (!pVisible) return;
            if (!pIsInit) return;

            
            // A material's effect replaces the default DrawSimple effect.
            EngineEffect effect = eff;

            if (mat != null)
            {
                effect = mat.pEffect;
                // Pushes the material's current values into its effect before Begin, so this draw
                // uses them.
                mat.UpdateEffectProps();
            }

            // The world matrix applies the object's own transform first and the parent transform
            // second. The flat view and projection then place the quad on screen.
            effect.Update(Matrix.Multiply(pTransform.pTransformMatrix, pParentTransform), pEngine.flatViewMatrix, pEngine.flatProjMatrix);

            // Begin must come before the passes below. It is paired with End after the loop.
            effect.eff.Begin();

            bool useFlatTexture = false;
            // The light's depth texture is only used when no material is set.
            if (mat == null)
            {
                if (pLight != null)
                {
                    // The depth texture is used only when the light has been initialized and
                    // already has a texture.
                    if (pLight.pIsInit)
                    {
                        if (pLight.zbTexture != null)
                        {
                            EffectParameter ep = effect.FindParameter("DiffuseTexture");
                            // The null check skips effects that do not expose DiffuseTexture.
                            // useFlatTexture is still set, so the clearing step below is skipped
                            // too.
                            if (ep != null) ep.SetValue(pLight.zbTexture);
                            useFlatTexture = true;
                        }
                    }
                }

                // Clears the texture so one set by an earlier draw does not stay bound when there
                // is no usable light image.
                if (!useFlatTexture)
                {
                    EffectParameter ep = effect.FindParameter("DiffuseTexture");
                    if (ep != null) ep.SetValue((Texture)null);
                }
            }

            // Every pass of the selected technique draws the same quad. Initialize makes sure a
            // technique is selected.
            foreach (EffectPass pass in effect.pSelTechnique.Passes)
            {
                pass.Begin();
                // The declaration and the stream are set again inside each pass, so the draw does
                // not depend on what other objects left bound on the device.
                pEngine.GraphicsDevice.VertexDeclaration = vertDec;
                
                // Stream 0 starts at offset 0, with a stride of 24 bytes, matching
                // MyOwnVertexFormat.
                pEngine.GraphicsDevice.Vertices[0].SetSource(vb, 0, MyOwnVertexFormat.SizeInBytes);
                // Four fan vertices give two triangles.
                pEngine.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);
                

                pass.End();
            }

            effect.eff.End();
        }

        public override bool Initialize()
        {
            // Runs first so the base setup is in place before the vertex data is built.
            base.Initialize();

            // Must be allocated before UpdateVB below, which writes all four slots.
            verts = new MyOwnVertexFormat[4];
            eff = pEngine.LoadEffect("DrawSimple");
            // Falls back to the effect's current technique when none is selected, since Render
            // iterates the selected technique's passes.
            if (eff.pSelTechnique == null) eff.pSelTechnique = eff.eff.CurrentTechnique;

            // Created before UpdateVB so the declaration and the buffer both exist by the time
            // Render can run.
            vertDec = new VertexDeclaration(pEngine.GraphicsDevice, MyOwnVertexFormat.VertexElements);
            // UpdateVB restores whatever pIsInit value base.Initialize left, so the quad can be
            // drawn after this.
            UpdateVB();

            // The light is looked up only here and in the LightName setter once initialized.
            pLight = pScene.FindLightByName(pLightName);

            return true;
        }

        #region Save / Load
        public override XmlNode Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            XmlNode node = base.Save(xmlDocument, parentNode);
            // Overwrites the type that base.Save wrote, so loading can tell this object kind
            // apart.
            node["properties"]["type"].InnerText = "flatplane";

            
            {
                XmlNode rootNode = node["properties"];

                XmlElement element = xmlDocument.CreateElement("position");
                // In a culture with a comma as decimal separator, -0.25 would format as "-0,25".
                // The replace writes "-0.25" instead.
                element.SetAttribute("x", pPosition.X.ToString().Replace(',', '.'));
                element.SetAttribute("y", pPosition.Y.ToString().Replace(',', '.'));
                rootNode.AppendChild(element);
            }

            {
                XmlNode rootNode = node["properties"];

                XmlElement element = xmlDocument.CreateElement("size");
                element.SetAttribute("x", pSize.X.ToString().Replace(',', '.'));
                element.SetAttribute("y", pSize.Y.ToString().Replace(',', '.'));
                rootNode.AppendChild(element);
            }

            {
                XmlNode rootNode = node["properties"];

                XmlElement element = xmlDocument.CreateElement("back_color");
                // Stored as four separate byte components, each in the range 0..255.
                element.SetAttribute("r", pBackColor.R.ToString());
                element.SetAttribute("g", pBackColor.G.ToString());
                element.SetAttribute("b", pBackColor.B.ToString());
                element.SetAttribute("a", pBackColor.A.ToString());
                rootNode.AppendChild(element);
            }

            {
                XmlNode rootNode = node["properties"];

                XmlElement element = xmlDocument.CreateElement("light_name");
                // Stored as plain text. The light is resolved again by name after loading.
                element.InnerText = pLightName;
                rootNode.AppendChild(element);
            }

            {
                XmlNode rootNode = node["properties"];

                XmlElement element = xmlDocument.CreateElement("material_name");
                element.InnerText = pMaterialName;
                rootNode.AppendChild(element);
            }

            return node;
        }

        public override void Load(XmlDocument xdoc, XmlNode objNode)
        {
            base.Load(xdoc, objNode);
            XmlElement propNode = objNode["properties"];
            
            // These fields are assigned directly, not through their setters, so loading neither
            // rebuilds the buffer nor requests a redraw. Initialize's UpdateVB uses the loaded
            // values.
            pPosition = Conv.XmlVector2ElementToVector2(propNode["position"]);
            pSize = Conv.XmlVector2ElementToVector2(propNode["size"]);
            pBackColor = Conv.XmlColorElementToColor(propNode["back_color"]);

            // An absent light_name element leaves the current name unchanged.
            if (propNode["light_name"] != null)
            {
                // Only the name is stored here. pLight is resolved in Initialize.
                pLightName = propNode["light_name"].InnerText;
            }
            if (propNode["material_name"] != null)
            {
                // Goes through the setter, so the material is resolved, initialized if needed, and
                // a redraw is requested straight away. If the element is absent, the current
                // material stays.
                MaterialName = propNode["material_name"].InnerText;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Name of assigned material
        /// </summary>
        [Category("Appearance"), System.ComponentModel.Editor(typeof(MaterialNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string MaterialName
        {
            set
            {
                pMaterialName = value;
                // A name that matches no material leaves mat null, and the quad falls back to the
                // default effect.
                mat = pEngine.pMaterials.FindByName(pMaterialName);

                // The material is initialized on first assignment so Render can use its effect.
                if (mat != null)
                {
                    if (!mat.pIsInit)
                        mat.Init();
                }
                // Asks the engine to redraw so the change shows.
                pEngine.OnChangeRender();
            }
            get
            {
                return pMaterialName;
            }
        }

        [Category("Behavior"), System.ComponentModel.Editor(typeof(LightNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LightName
        {
            set
            {
                pLightName = value;
                // Before Initialize only the name is kept, because the scene lookup happens there.
                if (pIsInit)
                {
                    pLight = pScene.FindLightByName(pLightName);

                    pEngine.OnChangeRender();
                }
            }
            get
            {
                return pLightName;
            }
        }

        [Category("Appearance")]
        public Vector2 Position
        {
            set
            {
                pPosition = value;
                // Rebuilds the vertex buffer before the redraw request, so the next frame shows
                // the quad at its new place.
                UpdateVB();
                pEngine.OnChangeRender();
            }
            get
            {
                return pPosition;
            }
        }

        [Category("Appearance")]
        public Vector2 Size
        {
            set
            {
                pSize = value;
                // The size moves the opposite corner. For example, position (-0.25,-0.25) with
                // size (0.5,0.5) gives a far corner at (0.25,0.25).
                UpdateVB();
                pEngine.OnChangeRender();
            }
            get
            {
                return pSize;
            }
        }

        [Category("Appearance"), System.ComponentModel.Editor(typeof(ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color BackColor
        {
            set
            {
                pBackColor = value;
                // The colour is baked into the vertices, so any change needs a full buffer
                // rebuild.
                UpdateVB();
                pEngine.OnChangeRender();
            }
            get
            {
                return pBackColor;
            }
        }

        [Category("Transform")]
        public ObjectTransform Transform
        {
            // Returns the same transform object Render uses, so changes made through it affect the
            // drawn quad.
            get { return pTransform; }
        }

        [Category("Transform"), System.ComponentModel.Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Translation
        {
            get { return pTransform.pTranslation; }
            // The getter reads the transform's field, while the setter goes through the
            // transform's Translation property.
            set { pTransform.Translation = value; }
        }

        [Category("Transform"), System.ComponentModel.Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Rotation
        {
            get { return pTransform.pRotation; }
            set { pTransform.Rotation = value; }
        }

        [Category("Transform"), System.ComponentModel.Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Scale
        {
            get { return pTransform.pScale; }
            set { pTransform.Scale = value; }
        }

        /// <summary>
        /// Field order and offsets must match VertexElements: a 12-byte Vector3 at 0, a 4-byte
        /// packed Color at 12 and an 8-byte Vector2 at 16, giving (3 + 1 + 2) * 4 = 24 bytes.
        /// </summary>
        private struct MyOwnVertexFormat
        {
            public Vector3 position;
            public Color color;
            public Vector2 uv;
            /// <summary>
            /// All three elements are on stream 0, at offsets 0, 12 and 16. These must stay in step
            /// with the field order above.
            /// </summary>
            public static VertexElement[] VertexElements = new VertexElement[] 
            {	
                new VertexElement(0, 0, VertexElementFormat.Vector3, Microsoft.Xna.Framework.Graphics.VertexElementMethod.Default, VertexElementUsage.Position, 0), 
                new VertexElement(0, 12, VertexElementFormat.Color, Microsoft.Xna.Framework.Graphics.VertexElementMethod.Default, VertexElementUsage.Color, 0), 
                new VertexElement(0, 16, VertexElementFormat.Vector2, Microsoft.Xna.Framework.Graphics.VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0) 
            };
            /// <summary>
            /// Used both as the per-vertex size when the buffer is allocated and as the stride when
            /// the stream is bound.
            /// </summary>
            public static int SizeInBytes = (3 + 1 + 2) * 4;

            public MyOwnVertexFormat(Vector3 position, Color color, Vector2 uv)
            {
                this.position = position;
                this.color = color;
                this.uv = uv;
            }
        }

        #endregion
    }
}
