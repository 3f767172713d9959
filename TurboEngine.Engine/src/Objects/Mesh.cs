/*
 * Scene object that draws a content-pipeline Model with its material's effect, can carry a PhysX
 * convex body, and saves and loads its settings as XML. Initialize resolves the material by name,
 * falling back to the engine default, and adds the mesh to that material's matObjects. It then
 * loads the model from the Meshes content folder only if its .xnb exists, and builds the physics
 * body once the model is there. Render takes the world matrix from the physics actor or from the
 * transform, multiplies it by the parent transform, and assigns the material's effect to every
 * mesh part before drawing. Transform and physics setters reset or rebuild the body so it follows
 * the editor values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConvexMesh = TurboEngine.Engine.PhysX.ConvexMesh;
using System.Xml;
using TurboEngine.Engine.Utils;
using GalreNia.PhysX;
using System.IO;
using TurboEngine.Engine.Materials;
using TurboEngine.Engine.Objects.Transform;
using TurboEngine.Engine.Utils.PropertyEditors;
using System.ComponentModel;
using TurboEngine.Engine.PhysX;
using TurboEngine.Engine.Objects.PropertyAttributes;

namespace TurboEngine.Engine.Objects
{
    public class Mesh : ObjectBase, ITransformable
    {
        #region Свойства

        #region Атрибуты

        internal ObjectTransform pTransform;

        /// <summary>
        /// Null until Initialize finds and loads the model file.
        /// </summary>
        internal Model mesh;

        /// <summary>
        /// Exists only while UsePhysX is on and a model is loaded; UpdatePhysX creates and disposes
        /// it.
        /// </summary>
        internal ConvexMesh convMesh;

        /// <summary>
        /// An empty name, or one not found, means the engine's default material is used.
        /// </summary>
        internal string pMaterialName = "";
        internal EngineMaterial pMaterial = null;

        internal string pMeshName = "";
        internal bool pUsePhysX = false;
        /// <summary>
        /// The default of 10 matches the default Load uses when physx_mass is absent.
        /// </summary>
        private float pMass = 10;

        private float[] pLightDistances = new float[0];

        internal bool pFixed = false;

        internal bool pCastShadows = true;

        private bool pWireframe = false;

        /// <summary>
        /// When false, Render uses the transform even while UsePhysX is on.
        /// </summary>
        internal bool pPhysXEnabled = true;

        #endregion

        #region Свойства

        [Category("Appearance")]
        public bool CastShadows
        {
            get { return this.pCastShadows; }
            // OnChangeRender tells the engine that the rendered scene changed.
            set { this.pCastShadows = value; pEngine.OnChangeRender(); }
        }

        [Category("Appearance")]
        public bool Wireframe
        {
            get { return this.pWireframe; }
            set { this.pWireframe = value; pEngine.OnChangeRender(); }
        }

        [Category("PhysX")]
        public bool Fixed
        {
            get { return this.pFixed; }
            set
            {
                this.pFixed = value;
                // An existing body is updated in place; a body built later copies pFixed in
                // UpdatePhysX.
                if (convMesh != null) { convMesh.Fixed = this.pFixed; }
            }
        }

        [Category("PhysX")]
        public float Mass
        {
            get { return this.pMass; }
            set
            {
                this.pMass = value;
                if (convMesh != null) { convMesh.Mass = this.pMass; }
            }
        }

        [Category("PhysX")]
        public bool UsePhysX
        {
            get { return this.pUsePhysX; }
            set
            {
                this.pUsePhysX = value;
                // Rebuilds the body on true and, through the dispose at the top of UpdatePhysX,
                // removes it on false.
                this.UpdatePhysX();
            }
        }

        [Category("Transform")]
        public ObjectTransform Transform
        {
            get { return this.pTransform; }
        }

        [Category("Transform")]
        public Vector3 Translation
        {
            get { return this.pTransform.pTranslation; }
            set
            {
                this.pTransform.Translation = value;
                // Render draws from the actor's pose while physics is on, so the body is reset to
                // the new transform to make the edit visible.
                if (convMesh != null) this.convMesh.ResetActor();
            }
        }

        [Category("Transform")]
        public Vector3 Rotation
        {
            get { return this.pTransform.pRotation; }
            set
            {
                this.pTransform.Rotation = value;
                if (convMesh != null) this.convMesh.ResetActor();
            }
        }

        [Category("Transform")]
        public Vector3 Scale
        {
            get { return this.pTransform.pScale; }
            set
            {
                this.pTransform.Scale = value;
                if (convMesh != null) this.convMesh.ResetActor();
            }
        }

        [EditorAttribute(typeof(MaterialNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Appearance")]
        public string Material
        {
            get { return this.pMaterialName; }
            set
            {
                this.pMaterialName = value;
                // Moves this mesh out of the old material's object list and into the new one.
                UpdateMaterial();
                pEngine.OnChangeRender();
            }
        }
        
        #endregion

        #endregion
        #region Методы

        #region Служебные

        public Mesh(TEngine engine)
            : base(engine)
        {
            this.pTransform = new ObjectTransform(this);
            this.pName = "Mesh";
            // pChildrenBrowsable is set to true, a value the base class holds.
            this.pChildrenBrowsable = true;
        }
        public override void Dispose()
        {
            // Unregistering keeps the material's matObjects from holding a disposed mesh.
            if (pMaterial != null)
            {
                if (pMaterial.ContainsObject(this))
                {
                    pMaterial.matObjects.Remove(this);
                }
            }
            base.Dispose();
        }

        public float GetSphereRadius()
        {
            // Only the first ModelMesh is measured, and this needs the model loaded.
            return mesh.Meshes[0].BoundingSphere.Radius;
        }

        /// <summary>
        /// Any existing body is always disposed first, so at most one convMesh exists; a mesh
        /// without a model gets none. The new body gets the current Fixed and Mass before Update,
        /// and ResetActor places it at the current transform.
        /// </summary>
        private void UpdatePhysX()
        {
            if (this.convMesh != null) { this.convMesh.Dispose(); this.convMesh = null; }
            if (this.pUsePhysX && this.mesh != null)
            {
                this.convMesh = new ConvexMesh(this);
                this.convMesh.Fixed = this.pFixed;
                this.convMesh.Mass = this.pMass;
                this.convMesh.Update();
                this.convMesh.ResetActor();
            }
        }

        private void UpdateMaterial()
        {
            bool waspreinitialized = pIsInit;
            // Render returns early while pIsInit is false, so the mesh is skipped during the swap;
            // the earlier value is restored at the end.
            pIsInit = false;
            if (pMaterial != null)
            {
                if (pMaterial.ContainsObject(this))
                {
                    pMaterial.matObjects.Remove(this);
                }
            }
            pMaterial = pEngine.pMaterials.FindByName(pMaterialName);
            if (pMaterial != null)
            {
                // A material is initialised on first use; an unknown name falls back to the engine
                // default.
                if (!pMaterial.pIsInit) pMaterial.Init();
            }
            else pMaterial = pEngine.defaultMaterial;
            if (!pMaterial.ContainsObject(this))
            {
                pMaterial.matObjects.Add(this);
            }
            pIsInit = waspreinitialized;
        }

        private void UpdateEffect()
        {
        }

        #region Обработка 3Д-модели

        public void ExtractPattGeom(ModelMesh modMesh, ModelMeshPart mmPart)
        {
            // Reads one Vector3 from the start of each vertex stride; for example, StreamOffset 0,
            // BaseVertex 100 and stride 32 start reading at byte 3200.
            Vector3[] vertices = new Vector3[mmPart.NumVertices];

            modMesh.VertexBuffer.GetData<Vector3>(
                mmPart.StreamOffset + mmPart.BaseVertex * mmPart.VertexStride,
                vertices, 0, vertices.Length, mmPart.VertexStride
            );

            // Three 16-bit indices per primitive; the byte offset is StartIndex times 2 because
            // each short takes 2 bytes.
            short[] indices = new short[mmPart.PrimitiveCount * 3];

            modMesh.IndexBuffer.GetData<short>(
                mmPart.StartIndex * 2,
                indices, 0, indices.Length
            );
        }

        public void ExtractGeom()
        {
            // Visits every part of every mesh in the loaded model.
            foreach (ModelMesh modMesh in this.mesh.Meshes)
            {
                foreach (ModelMeshPart mePart in modMesh.MeshParts)
                {
                    ExtractPattGeom(modMesh, mePart);
                }
            }
        }

        public void UpdateLightDistances()
        {
        }

        #endregion

        #endregion

        #region Интерфейсные

        public override void Destroy()
        {
            // The physics body is released before the base class tears the object down.
            if (this.convMesh != null)
            {
                this.convMesh.Dispose();
                this.convMesh = null;
            }
            base.Destroy();
        }

        public override bool Initialize()
        {
            // A material already set by the Material setter is kept; otherwise the saved name is
            // resolved here.
            if (pMaterial == null && pMaterialName.Length > 0)
            {
                pMaterial = pEngine.pMaterials.FindByName(pMaterialName);
            }
            if (pMaterial != null)
            {
                pMaterial.Init();
            }
            else
            {
                pMaterial = pEngine.defaultMaterial;
            }
            // The mesh is registered with its material even when the model file turns out to be
            // missing.
            if (!pMaterial.ContainsObject(this))
                pMaterial.matObjects.Add(this);
            // The file check uses the full path with the .xnb extension, while Content.Load below
            // takes the asset name without it.
            string fullname = Path.Combine(pEngine.Content.RootDirectory, "Meshes", pMeshName + ".xnb");
            if (!File.Exists(fullname))
            {
                // Returns before base.Initialize, so a missing model leaves the base
                // initialisation undone.
                return false;
            }
            mesh = pEngine.Content.Load<Model>(@".\Meshes\" + pMeshName);
            if (!pMaterial.pIsInit) pMaterial.Init();
            // The body is built only now because UpdatePhysX needs the loaded model.
            if (pUsePhysX)
            {
                UpdatePhysX();
            }
            return base.Initialize();
        }

        public override void AnimationReset()
        {
            if (convMesh != null)
            {
                // Puts the body back at the current transform when the animation restarts.
                this.convMesh.ResetActor();
            }
            base.AnimationReset();
        }

        public override void Render(GameTime gameTime)
        {
            if (!pIsInit) return;
            if (!pVisible) return;
            // A mesh whose material failed to initialise draws nothing.
            if (!pMaterial.pIsInit) return;
            base.Render(gameTime);

            // Material properties go into the effect before the matrices are set and the parts are
            // drawn.
            pMaterial.UpdateEffectProps();
            Matrix worldmatrix;
            
            if (this.pUsePhysX && this.pPhysXEnabled)
            {
                // The physics actor's global pose replaces the editor transform while the
                // simulation drives the mesh.
                worldmatrix = this.convMesh.phActor.GlobalPose;
            }
            else
            {
                if (pTransform.pUseCustomTransform) worldmatrix = pTransform.pCustomTransform;
                else worldmatrix = pTransform.pTransformMatrix;
            }
            // In XNA's row-vector order, the object's own matrix is applied first and the parent
            // transform after it.
            pMaterial.pEffect.Update(Matrix.Multiply(worldmatrix, pParentTransform), pEngine.activeCam.pViewMatrix, pEngine.activeCam.pProjMatrix);
            // Fill mode is switched only around this mesh's draw and set back to solid below.
            if (pWireframe) pEngine.GraphicsDevice.RenderState.FillMode = FillMode.WireFrame;
            foreach (ModelMesh mmesh in mesh.Meshes)
            {
                foreach (ModelMeshPart meshPart in mmesh.MeshParts)
                {
                    // Parts are reassigned on each call because the other Render overload leaves
                    // its own effect on them.
                    meshPart.Effect = this.pMaterial.pEffect.eff;
                }
            }

            foreach (ModelMesh mmesh in mesh.Meshes)
            {
                mmesh.Draw();
            }
            if (pWireframe) pEngine.GraphicsDevice.RenderState.FillMode = FillMode.Solid;
        }

        public override void Render(GameTime gameTime, Effects.EngineEffect customEffect, Matrix view, Matrix proj)
        {
            if (!pIsInit) return;
            if (!pVisible) return;
            // Meshes with CastShadows off are skipped in this caller-effect pass.
            if (!pCastShadows) return;
            base.Render(gameTime, customEffect, view, proj);

            customEffect.Update(Matrix.Multiply(pTransform.pTransformMatrix, pParentTransform), view, proj);
            foreach (ModelMesh mmesh in mesh.Meshes)
            {
                foreach (ModelMeshPart meshPart in mmesh.MeshParts)
                {
                    // The caller's effect replaces the material's effect on every part for this
                    // draw.
                    meshPart.Effect = customEffect.eff;
                }
            }

            foreach (ModelMesh mmesh in mesh.Meshes)
            {
                mmesh.Draw();
            }
        }
        
        public override XmlNode Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            XmlNode objNode = base.Save(xmlDocument, parentNode);
            // Overwrites the type written by the base class so Load can tell this is a mesh.
            objNode["properties"]["type"].InnerText = "mesh";
            XmlNode properties = objNode["properties"];

            XmlElement XMLXE_meshname = xmlDocument.CreateElement("mesh_name");
            XMLXE_meshname.InnerText = this.pMeshName;
            properties.AppendChild(XMLXE_meshname);

            XmlElement XMLXE_material = xmlDocument.CreateElement("material");
            XMLXE_material.InnerText = this.pMaterialName;
            properties.AppendChild(XMLXE_material);

            XmlElement XMLXE_usephysx = xmlDocument.CreateElement("use_physx");
            // Booleans are written in lowercase, e.g. "true" or "false".
            XMLXE_usephysx.InnerText = pUsePhysX.ToString().ToLower();
            properties.AppendChild(XMLXE_usephysx);

            XmlElement XMLXE_physx_mass = xmlDocument.CreateElement("physx_mass");
            // A comma decimal separator from the current culture becomes a dot, so 12,5 is saved
            // as 12.5.
            XMLXE_physx_mass.InnerText = pMass.ToString().Replace(',', '.');
            properties.AppendChild(XMLXE_physx_mass);

            XmlElement XMLXE_physx_fixed = xmlDocument.CreateElement("physx_fixed");
            XMLXE_physx_fixed.InnerText = pFixed.ToString().ToLower();
            properties.AppendChild(XMLXE_physx_fixed);

            XmlElement XMLXE_wireframe = xmlDocument.CreateElement("wireframe");
            XMLXE_wireframe.InnerText = pWireframe.ToString().ToLower();
            properties.AppendChild(XMLXE_wireframe);

            XmlElement XMLXE_castshadows = xmlDocument.CreateElement("castshadows");
            XMLXE_castshadows.InnerText = pCastShadows.ToString().ToLower();
            properties.AppendChild(XMLXE_castshadows);

            return objNode;
        }

        public override void Load(XmlDocument xdoc, XmlNode objNode)
        {
            // Only fields are set here, without calling the setters, so the material and physics
            // body are built later by Initialize.
            base.Load(xdoc, objNode);
            XmlElement propNode = objNode["properties"];
            // mesh_name and material are read without fallbacks; the other elements fall back to
            // the field defaults.
            this.pMeshName = propNode["mesh_name"].InnerText;
            this.pMaterialName = propNode["material"].InnerText;
            this.pFixed = Conv.XmlElementBoolToBool(propNode["physx_fixed"], false);
            this.pMass = Conv.XmlElementSingleToSingle(propNode["physx_mass"], 10);
            this.pUsePhysX = Conv.XmlElementBoolToBool(propNode["use_physx"], false);
            this.pWireframe = Conv.XmlElementBoolToBool(propNode["wireframe"], false);
            this.pCastShadows = Conv.XmlElementBoolToBool(propNode["castshadows"], true);
        }
        #endregion
        #endregion
    }
}
