/*
 * Holds the scene-wide state beside the object tree: a separate list of lights, the
 * shadow-lighting effect and a PhysX scene that physics actors are created in. Initialize loads
 * the effect and creates the PhysX scene from the stored gravity and ground-plane settings, and
 * Load reads those settings and builds the PhysX scene again before loading the children. Each
 * Render first copies up to three lights into the effect's parameters and then renders the tree.
 * While the engine animates, the base render steps the physics simulation. Save extends the base
 * XML with the scene type, the back color and the physics settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.ComponentModel;// ObjectInspector
using TurboEngine.Engine.Utils;
using GalreNia.PhysX;
using TurboEngine.Engine.Objects;
using TurboEngine.Engine.Effects;

namespace TurboEngine.Engine.Objects
{
    public class Scene : ObjectBase
    {
        private Color pBackColor = Microsoft.Xna.Framework.Graphics.Color.Black;
        private bool pGroundPlane = true;

        /// <summary>
        /// Downward Y gravity of 9.81 by default; it is pushed into phScene live once the scene is
        /// initialized.
        /// </summary>
        private Vector3 pGravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// Created in Initialize and built again in Load; it is null until Initialize, which Render
        /// and Load therefore need first.
        /// </summary>
        internal GalreNia.PhysX.Scene phScene;

        /// <summary>
        /// Lights are tracked apart from the child tree: UpdateLights reads the first three, and
        /// FindLightByName searches the list.
        /// </summary>
        internal ObjectBaseCollection pLights;

        /// <summary>
        /// Set by Initialize; UpdateLights writes into its parameters on every render.
        /// </summary>
        internal EngineEffect shEffect;

        public Scene(TEngine engine)
            : base(engine)
        {
            pName = "Scene";
            pChildrenBrowsable = true;
            // The child collection is given this scene, the same hand-off that Load does for
            // nested collections.
            pChildren.pScene = this;

            pLights = new ObjectBaseCollection(this, engine);
            // The light list raises no add or remove notifications.
            pLights.eventsEnabled = false;
        }

        public override void AnimationUpdate(GameTime gameTime)
        {
            // Steps physics by the real seconds elapsed since the last frame, then fetches
            // rigid-body results with the blocking flag set, before the children render.
            phScene.Simulate((float)gameTime.ElapsedRealTime.TotalSeconds);
            phScene.FetchResults(SimulationStatus.RigidBodyFinished, true);
        }

        public override void Render(GameTime gameTime)
        {
            // Lights go into the effect before any child draws with it.
            UpdateLights();
            base.Render(gameTime);
        }

        public override bool Initialize()
        {
            // If base setup fails, nothing below is created.
            if (!base.Initialize()) return false;

            shEffect = pEngine.LoadEffect("GouroudShadow");
            shEffect.SetTechnique("TGouroudLight");

            SceneDescription sceneDesc = new GalreNia.PhysX.SceneDescription();
            // The PhysX scene takes gravity and the ground plane at creation; later Gravity
            // changes reach it through UpdatePhysXSceneSettings.
            sceneDesc.Gravity = pGravity;
            sceneDesc.GroundPlaneEnabled = pGroundPlane;
            GalreNia.PhysX.SceneDescription sDesc = sceneDesc;

            phScene = pEngine.phCore.CreateScene(sDesc);


            return true;
           
        }

        public override void Dispose()
        {
            // Base disposal, which disposes the children, runs before the PhysX scene is released.
            base.Dispose();
            if (phScene != null)
            {
                phScene.Dispose();
                phScene = null;
            }
        }

        public override System.Xml.XmlNode Save(System.Xml.XmlDocument xmlDocument, System.Xml.XmlNode parentNode)
        {
            System.Xml.XmlNode retNode = base.Save(xmlDocument, parentNode);
            // The type written by the base is replaced, so a saved scene reads "scene" rather than
            // "base".
            retNode["properties"]["type"].InnerText = "scene";

            System.Xml.XmlElement scBackColNode = Utils.Conv.ColorToXmlColorElement(xmlDocument, "backcolor", pBackColor);
            retNode["properties"].AppendChild(scBackColNode);

            retNode["properties"].AppendChild(scBackColNode);

            // Gravity and the ground-plane flag are saved so that Load can build the PhysX scene
            // the same way again.
            System.Xml.XmlElement phScGravNode = Utils.Conv.Vector3ToXmlVectorElement(xmlDocument, "physx_gravity", pGravity);
            retNode["properties"].AppendChild(phScGravNode);

            System.Xml.XmlElement phGPEnabledNode = xmlDocument.CreateElement("physx_gp_enabled");
            phGPEnabledNode.InnerText = (pGroundPlane == true ? "true" : "false");
            retNode["properties"].AppendChild(phGPEnabledNode);

            return retNode;
        }

        public override void Load(System.Xml.XmlDocument xdoc, System.Xml.XmlNode objNode)
        {
            // Reads through objNode["object"], so Scene.Load expects the node that contains the
            // scene's <object> element, not that element itself. The PhysX scene is made again with
            // the loaded gravity and ground plane before the children put their actors in it.
            pBackColor = Utils.Conv.XmlColorElementToColor(objNode["object"]["properties"]["backcolor"]);
            pGravity = Utils.Conv.XmlVectorElementToVector(objNode["object"]["properties"]["physx_gravity"]);
            pGroundPlane = Utils.Conv.XmlBoolElementToBool(objNode["object"]["properties"]["physx_gp_enabled"]);
            phScene.Dispose();
            phScene = pEngine.phCore.CreateScene(new SceneDescription { Gravity = pGravity, GroundPlaneEnabled = pGroundPlane });
            // Base Load runs last, once the new phScene exists; it also sets pScene to this scene
            // so the children inherit it.
            base.Load(xdoc, objNode);
        }

        /// <summary>
        /// Prepaire Scene Lights
        /// </summary>
        public void UpdateLights()
        {
            // At most three lights are used, one per effect slot, and extra lights are ignored.
            // Example: with five lights, slots 1 to 3 receive pLights[0], [1] and [2].
            int lightsCount = pLights.Count;
            if (lightsCount > 3) lightsCount = 3;

            for (int i = 0; i < lightsCount; i += 1)
            {
                Light lit = (Light)pLights[i];

                // Loop index i fills the parameters whose names end in i+1.
                switch (i)
                {
                    case 0:

                        // Only the first light sets shadow bias, smoothing and intensity, and only
                        // it sets a shadow-enable flag, which is true exactly when its depth
                        // texture exists.
                        shEffect.eff.Parameters["ShadowBias"].SetValue(lit.pShadowBias);
                        shEffect.eff.Parameters["shSmooth"].SetValue(lit.pShadowSmooth);

                        shEffect.eff.Parameters["lPos1"].SetValue(lit.pPosition);
                        shEffect.eff.Parameters["lTarg1"].SetValue(lit.pTarget);
                        shEffect.eff.Parameters["lvXf1"].SetValue(lit.pViewMatrix);
                        shEffect.eff.Parameters["lpXf1"].SetValue(lit.pProjMatrix);

                        shEffect.eff.Parameters["l1ShadowEnabled"].SetValue((lit.zbTexture == null ? false : true));
                        shEffect.eff.Parameters["DepthTex1"].SetValue(lit.zbTexture);

                        shEffect.eff.Parameters["l1Enabled"].SetValue(true);

                        shEffect.eff.Parameters["ShadowIntensity"].SetValue(lit.pShadowIntensity);

                        shEffect.eff.Parameters["lDiff1"].SetValue(lit.pDiffuse.ToVector4());

                        shEffect.eff.Parameters["lAmb1"].SetValue(lit.pAmbient.ToVector4());
                        shEffect.eff.Parameters["lSpec1"].SetValue(lit.pSpecular.ToVector4());


                        break;
                    case 1:
                        shEffect.eff.Parameters["lPos2"].SetValue(lit.Position);
                        shEffect.eff.Parameters["lTarg2"].SetValue(lit.Target);
                        shEffect.eff.Parameters["lvXf2"].SetValue(lit.pViewMatrix);
                        shEffect.eff.Parameters["lpXf2"].SetValue(lit.pProjMatrix);


                        shEffect.eff.Parameters["DepthTex2"].SetValue(lit.zbTexture);

                        shEffect.eff.Parameters["l2Enabled"].SetValue(true);


                        shEffect.eff.Parameters["lDiff2"].SetValue(lit.pDiffuse.ToVector4());

                        shEffect.eff.Parameters["lAmb2"].SetValue(lit.pAmbient.ToVector4());
                        shEffect.eff.Parameters["lSpec2"].SetValue(lit.pSpecular.ToVector4());

                        break;
                    case 2:
                        shEffect.eff.Parameters["lPos3"].SetValue(lit.Position);
                        shEffect.eff.Parameters["lTarg3"].SetValue(lit.Target);
                        shEffect.eff.Parameters["lvXf3"].SetValue(lit.pViewMatrix);
                        shEffect.eff.Parameters["lpXf3"].SetValue(lit.pProjMatrix);


                        shEffect.eff.Parameters["DepthTex3"].SetValue(lit.zbTexture);

                        shEffect.eff.Parameters["l3Enabled"].SetValue(true);

                        shEffect.eff.Parameters["lDiff3"].SetValue(lit.pDiffuse.ToVector4());

                        shEffect.eff.Parameters["lAmb3"].SetValue(lit.pAmbient.ToVector4());
                        shEffect.eff.Parameters["lSpec3"].SetValue(lit.pSpecular.ToVector4());
                        break;


                }



            }

            // Slots without a light are switched off, so a removed light stops shading.
            for (int i = lightsCount; i < 3; i++)
                shEffect.eff.Parameters["l" + (i + 1) + "Enabled"].SetValue(false);
            // Shadows belong to the first slot: with any light present the flag was already set
            // above from its depth texture, so only the empty case needs clearing. Example: with
            // one light, slot 1 is filled and the loop disables l2Enabled and l3Enabled.
            if (lightsCount == 0) shEffect.eff.Parameters["l1ShadowEnabled"].SetValue(false);
        }

        /// <summary>
        /// Linear search over the light list; returns the first light whose name matches exactly,
        /// or null.
        /// </summary>
        public Light FindLightByName(string lname)
        {
            foreach (Light lit in pLights)
            {
                if (lit.pName == lname)
                    return lit;
            }
            return null;
        }

        /// <summary>
        /// The back color lives on the engine, so the scene copies it there and asks for a redraw.
        /// </summary>
        private void _OnBackColorChanged()
        {
            pEngine.BackgroundColor = pBackColor;
            pEngine.OnChangeRender();
        }

        private void UpdatePhysXSceneSettings()
        {
            // Before Initialize there is no phScene, and the stored values are used once it is
            // created. Only gravity is pushed live; a ground-plane change takes effect when the
            // PhysX scene is next created, in Initialize or Load.
            if (pIsInit == false) return;
            phScene.Gravity = pGravity;
        }
        #region Properties


        [Category("PhysX")]
        public Vector3 Gravity
        {
            get
            {
                return pGravity;
            }
            set
            {
                pGravity = value;
                UpdatePhysXSceneSettings();
            }

        }

        [Category("PhysX")]
        public bool GroundPlaneEnabled
        {
            get
            {
                return pGroundPlane;
            }
            set
            {
                pGroundPlane = value;
                UpdatePhysXSceneSettings();
            }
        }


        [Category("Appearance")]
        [Editor(typeof(Utils.PropertyEditors.ColorPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color BackColor
        {
            get
            {
                return pBackColor;
            }
            set
            {
                pBackColor = value;
                _OnBackColorChanged();
            }

        }


        #endregion
    }
}
