/*
 * Keeps a scene light's view and projection matrices in step with its position and target, and
 * tells the engine when any of its editable values change. Initialize puts the light into its
 * scene's light list and Destroy takes it out; both work on the list's inner storage, so no added
 * or removed events fire. Each property setter goes through Changed, which rebuilds the matrices,
 * raises the property change and requests a render. Save and Load carry position, target and the
 * three colours under the object's properties node, and Load rebuilds the matrices itself because
 * it writes the fields directly.
 */
using System.ComponentModel;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TurboEngine.Engine.Utils;
using TurboEngine.Engine.Utils.PropertyEditors;

namespace TurboEngine.Engine.Objects
{
    /// <summary>
    /// A spot light of its scene, shining from Position at Target; the scene's effect takes its colours, matrices and
    /// shadow settings. Its depth map stays empty (zbTexture null) until something renders the shadow pass into it,
    /// which turns the shadows of this light off.
    /// </summary>
    public class Light : ObjectBase
    {
        /// <summary>
        /// The default position (0, 10, 10) looks at the origin from about 14.1 units away, inside
        /// the 1 to 100 depth range of the projection.
        /// </summary>
        internal Vector3 pPosition = new Vector3(0, 10, 10);
        internal Vector3 pTarget = Vector3.Zero;
        /// <summary>
        /// Both matrices are derived values that only UpdateMatrices writes; they follow pPosition
        /// and pTarget.
        /// </summary>
        internal Matrix pViewMatrix = Matrix.Identity;
        internal Matrix pProjMatrix = Matrix.Identity;
        internal Color pDiffuse = new Color(255, 255, 255);
        internal Color pAmbient = new Color(40, 40, 40);
        internal Color pSpecular = new Color(255, 255, 255);
        /// <summary>
        /// Save does not write the three shadow values and Load does not read them, so a loaded
        /// light keeps these defaults.
        /// </summary>
        internal float pShadowBias = 0.001f;
        internal float pShadowSmooth = 1f;
        internal float pShadowIntensity = 0.5f;
        internal Texture2D zbTexture = null;

        public Light(TEngine engine)
            : base(engine)
        {
            pName = "Light";
            // The matrices are built here so they hold valid values even before Initialize or any
            // setter runs.
            UpdateMatrices();
        }

        /// <summary>
        /// Joins its scene's lights.
        /// </summary>
        public override bool Initialize()
        {
            // Without a scene, the light joins no list, base.Initialize is not called and false is
            // returned.
            if (pScene == null) return false;
            // AddLight skips a light already in the list, so initializing twice does not add it
            // twice.
            pScene.pLights.AddLight(this);
            UpdateMatrices();
            return base.Initialize();
        }

        public override void Destroy()
        {
            // The light leaves only the scene's light list here; base.Destroy handles the rest.
            if (pScene != null) pScene.pLights.InnerRemove(this);
            base.Destroy();
        }

        /// <summary>
        /// The shadow pass; it needs a depth map to render into, which the light does not have yet.
        /// </summary>
        public void RenderDepthMap()
        {
        }

        private void UpdateMatrices()
        {
            // Position and Target must differ and must not lie straight above or below each other,
            // since the up vector has to be independent of the view direction.
            pViewMatrix = Matrix.CreateLookAt(pPosition, pTarget, Vector3.Up);
            // Uses a 90 degree field of view, aspect 1 for a square map, and depth from 1 to 100,
            // so geometry nearer than 1 or farther than 100 from the light falls outside the
            // frustum.
            pProjMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(90), 1, 1, 100);
        }

        private void Changed()
        {
            // The matrices are rebuilt first, so anything reacting to the property change already
            // reads the new ones.
            UpdateMatrices();
            OnPropertyChanged();
            pEngine.OnChangeRender();
        }

        public override XmlNode Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            XmlNode node = base.Save(xmlDocument, parentNode);
            XmlNode props = node["properties"];
            // This relies on base.Save having created the properties element with a type child,
            // which is relabelled here.
            props["type"].InnerText = "light";
            props.AppendChild(Conv.Vector3ToXmlVectorElement(xmlDocument, "position", pPosition));
            props.AppendChild(Conv.Vector3ToXmlVectorElement(xmlDocument, "target", pTarget));
            props.AppendChild(Conv.ColorToXmlColorElement(xmlDocument, "diffuse", pDiffuse));
            props.AppendChild(Conv.ColorToXmlColorElement(xmlDocument, "ambient", pAmbient));
            props.AppendChild(Conv.ColorToXmlColorElement(xmlDocument, "specular", pSpecular));
            return node;
        }

        public override void Load(XmlDocument xdoc, XmlNode objNode)
        {
            // Load expects every element that Save writes; the Conv readers are handed whatever
            // the indexer returns for each name.
            base.Load(xdoc, objNode);
            XmlNode props = objNode["properties"];
            pPosition = Conv.XmlVectorElementToVector(props["position"]);
            pTarget = Conv.XmlVectorElementToVector(props["target"]);
            pDiffuse = Conv.XmlColorElementToColor(props["diffuse"]);
            pAmbient = Conv.XmlColorElementToColor(props["ambient"]);
            pSpecular = Conv.XmlColorElementToColor(props["specular"]);
            // The fields above were set without going through Changed, so the matrices are rebuilt
            // here.
            UpdateMatrices();
        }

        /// <summary>
        /// Each of these properties is shown under Light in the property grid with a custom editor,
        /// and every set calls Changed, even when the value is unchanged.
        /// </summary>
        [Category("Light")]
        [Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Position
        {
            get { return pPosition; }
            set { pPosition = value; Changed(); }
        }

        [Category("Light")]
        [Editor(typeof(Vector3PropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector3 Target
        {
            get { return pTarget; }
            set { pTarget = value; Changed(); }
        }

        [Category("Light")]
        [Editor(typeof(ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color Diffuse
        {
            get { return pDiffuse; }
            set { pDiffuse = value; Changed(); }
        }

        [Category("Light")]
        [Editor(typeof(ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color Ambient
        {
            get { return pAmbient; }
            set { pAmbient = value; Changed(); }
        }

        [Category("Light")]
        [Editor(typeof(ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color Specular
        {
            get { return pSpecular; }
            set { pSpecular = value; Changed(); }
        }
    }
}
