/*
 * Ties a scene object to a physics vehicle built from one of its child meshes, and drives the
 * body, collision and four tire meshes from that simulation. Initialize resolves the children by
 * stored name, builds a fresh ConvexVehicle from the collision mesh and registers the engine's
 * controlled vehicle if flagged. Each Render gives every resolved child a custom transform made
 * from this object's transform and the matching physics pose. Steer maps [-1, 1] onto a Y angle
 * between two turn limits for the front tires, and Save and Load keep names, limits and the
 * control flag in the properties XML.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;

using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using GameTime = Microsoft.Xna.Framework.GameTime;
using Color = Microsoft.Xna.Framework.Graphics.Color;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;
using VertexDeclaration = Microsoft.Xna.Framework.Graphics.VertexDeclaration;
using VertexBuffer = Microsoft.Xna.Framework.Graphics.VertexBuffer;
using VertexElement = Microsoft.Xna.Framework.Graphics.VertexElement;
using VertexElementFormat = Microsoft.Xna.Framework.Graphics.VertexElementFormat;
using VertexElementUsage = Microsoft.Xna.Framework.Graphics.VertexElementUsage;


using TurboEngine.Engine.PhysX;
using TurboEngine.Engine.Utils;
using TurboEngine.Engine.Utils.PropertyEditors;
using TurboEngine.Engine.Materials;
using TurboEngine.Engine.Effects;
using TurboEngine.Engine.Objects.Transform;

using GalreNia.PhysX;

namespace TurboEngine.Engine.Objects
{
    public class Vehicle : ObjectBase, ITransformable
    {
        #region Parameters

        /// <summary>
        /// Child meshes resolved by FindChildObjects; each may stay null, and every use checks for
        /// that.
        /// </summary>
        internal Mesh frontLeftTire = null;
        internal Mesh frontRightTire = null;
        internal Mesh backLeftTire = null;
        internal Mesh backRightTire = null;

        /// <summary>
        /// Child names used as keys into pChildren and written to and read from the XML; an empty
        /// name is kept as is.
        /// </summary>
        private string pFrontLeftTireName = "";
        private string pFrontRightTireName = "";
        private string pBackLeftTireName = "";
        private string pBackRightTireName = "";

        /// <summary>
        /// Y angles, in radians as Matrix.CreateRotationY takes them, for full right (Steer -1) and
        /// full left (Steer 1) steering.
        /// </summary>
        private float pLeftTurnRotationY = 0;
        private float pRightTurnRotationY = 0;

        /// <summary>
        /// Each front tire's own Y rotation when it was resolved; steering adds to it so the tire's
        /// base orientation is kept.
        /// </summary>
        private float pFrontLeftTireRotation = 0;
        private float pFrontRightTireRotation = 0;

        /// <summary>
        /// Always within [-1, 1], because the Steer setter ignores other values.
        /// </summary>
        private float pSteer = 0;
        private float pSteerPos = 0;
        private Matrix pFrontTireMatrix = Matrix.Identity;

        private string pCollisionObjectName = "";
        internal Mesh collObj = null;

        private string pBodyObjectName = "";
        internal Mesh bodyObj = null;

        private ObjectTransform objTrans;
        /// <summary>
        /// Physics body built from collObj and owned here; it is disposed in Dispose and before
        /// every rebuild in Initialize.
        /// </summary>
        internal ConvexVehicle cMesh = null;

        /// <summary>
        /// Pushed into cMesh each time it is built and on every Mass change.
        /// </summary>
        private float pMass = 1500.0f;
        private bool pControlVehicle = false;

        #endregion

        #region Construct / Destruct

        public Vehicle(TEngine engine) : base(engine)
        {
            objTrans = new ObjectTransform(this);
            pName = "Vehicle";
            pChildrenBrowsable = true;
        }

        /// <summary>
        /// The engine's controlled-vehicle reference is cleared first so it never points at a
        /// disposed vehicle.
        /// </summary>
        public override void Dispose()
        {
            if (pEngine != null)
                if (pEngine.controlVehicle == this)
                    pEngine.controlVehicle = null;

            if (cMesh != null)
            {
                cMesh.Dispose();
                cMesh = null;
            }
            base.Dispose();
        }

        #endregion

        public override void AnimationReset()
        {
            if (cMesh != null) cMesh.ResetActor();
            base.AnimationReset();
        }

        /// <summary>
        /// Matrix.Multiply(a, b) applies a before b in XNA, so each child is scaled, rotated and
        /// moved by this object's transform and then placed by its physics pose. The body shares
        /// the collision actor's pose; each tire takes its own wheel pose.
        /// </summary>
        public override void Render(GameTime gameTime)
        {
            if (!pIsInit) return;

            // Without both a collision mesh and a physics body, the children keep whatever custom
            // transforms they had.
            if (collObj != null && cMesh != null)
            {
                collObj.pTransform.pCustomTransform = Matrix.Multiply(objTrans.pTransformMatrix, cMesh.phActor.GlobalPose);

                if (bodyObj != null)
                {
                    bodyObj.pTransform.pCustomTransform = Matrix.Multiply(objTrans.pTransformMatrix, cMesh.phActor.GlobalPose); 
                }

                if (frontLeftTire != null)
                {
                    frontLeftTire.pTransform.pCustomTransform = Matrix.Multiply(objTrans.pTransformMatrix, cMesh.frontLeft.GlobalPose);
                }
                if (frontRightTire != null)
                {
                    frontRightTire.pTransform.pCustomTransform = Matrix.Multiply(objTrans.pTransformMatrix, cMesh.frontRight.GlobalPose);
                }
                if (backLeftTire != null)
                {
                    backLeftTire.pTransform.pCustomTransform = Matrix.Multiply(objTrans.pTransformMatrix, cMesh.backLeft.GlobalPose);
                }
                if (backRightTire != null)
                {
                    backRightTire.pTransform.pCustomTransform = Matrix.Multiply(objTrans.pTransformMatrix, cMesh.backRight.GlobalPose);
                }
            }

            base.Render(gameTime);
        }

        /// <summary>
        /// FindChildObjects may already build a physics body, but the step below always replaces
        /// it, so each Initialize starts from a new body with the current mass. The control flag is
        /// applied before base.Initialize, and a failed base initialization returns false.
        /// </summary>
        public override bool Initialize()
        {
            FindChildObjects();

            if (collObj != null)
            {
                // The collision mesh is kept out of its own physics so that only the ConvexVehicle
                // simulates it and Render alone positions it.
                collObj.pPhysXEnabled = false;
                collObj.pUsePhysX = false;
                collObj.pTransform.pUseCustomTransform = true;

                if (cMesh != null)
                {
                    cMesh.Dispose();
                    cMesh = null;
                }

                cMesh = new ConvexVehicle(collObj, this);
                cMesh.Mass = pMass;

                
            }

            // Applied again so that the engine's controlled-vehicle reference points here after a
            // load.
            if (pControlVehicle)
            {
                ControlVehicle = pControlVehicle;
            }

            if (!base.Initialize()) return false;

            return true;
        }

        #region Save / Load
        /// <summary>
        /// Adds the vehicle's elements under the base node's properties element, which must already
        /// hold a type element, and relabels that type as vehicle.
        /// </summary>
        public override XmlNode Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            XmlNode node = base.Save(xmlDocument, parentNode);
            node["properties"]["type"].InnerText = "vehicle";

            {
                XmlNode rootNode = node["properties"];

                XmlElement elementCollObj = xmlDocument.CreateElement("body_object");
                elementCollObj.InnerText = pBodyObjectName;
                rootNode.AppendChild(elementCollObj);
            }

            {
                XmlNode rootNode = node["properties"];

                XmlElement elementCollObj = xmlDocument.CreateElement("collision_object");
                elementCollObj.InnerText = pCollisionObjectName;
                rootNode.AppendChild(elementCollObj);
            }

            // tires
            {
                XmlNode rootNode = node["properties"];

                XmlElement l = xmlDocument.CreateElement("front_left_tire");
                l.InnerText = pFrontLeftTireName;
                rootNode.AppendChild(l);

                XmlElement r = xmlDocument.CreateElement("front_right_tire");
                r.InnerText = pFrontRightTireName;
                rootNode.AppendChild(r);

                XmlElement bl = xmlDocument.CreateElement("back_left_tire");
                bl.InnerText = pBackLeftTireName;
                rootNode.AppendChild(bl);

                XmlElement br = xmlDocument.CreateElement("back_right_tire");
                br.InnerText = pBackRightTireName;
                rootNode.AppendChild(br);
            }

            {
                XmlNode rootNode = node["properties"];

                XmlElement l = xmlDocument.CreateElement("steer_left_rot_y");
                // A culture that writes decimals with a comma would give 0,5; the replace stores
                // 0.5 in every culture.
                l.InnerText = pLeftTurnRotationY.ToString().Replace(',', '.');
                rootNode.AppendChild(l);

                XmlElement r = xmlDocument.CreateElement("steer_right_rot_y");
                r.InnerText = pRightTurnRotationY.ToString().Replace(',', '.');
                rootNode.AppendChild(r);
            }

            {
                XmlNode rootNode = node["properties"];
                XmlElement elementControlVehicle = xmlDocument.CreateElement("control_vehicle");
                // Written as true or false in lower case.
                elementControlVehicle.InnerText = pControlVehicle.ToString().ToLower();
                rootNode.AppendChild(elementControlVehicle);
            }

            return node;
        }

        /// <summary>
        /// Child names are only stored here; they are resolved into meshes on the next Initialize
        /// or name change. Missing steer limits fall back to 0.
        /// </summary>
        public override void Load(XmlDocument xdoc, XmlNode objNode)
        {
            base.Load(xdoc, objNode);
            XmlElement propNode = objNode["properties"];


            pBodyObjectName = Conv.XmlElementToString(propNode["body_object"]);
            pCollisionObjectName = Conv.XmlElementToString(propNode["collision_object"]);

            pFrontLeftTireName = Conv.XmlElementToString(propNode["front_left_tire"]);
            pFrontRightTireName = Conv.XmlElementToString(propNode["front_right_tire"]);
            pBackLeftTireName = Conv.XmlElementToString(propNode["back_left_tire"]);
            pBackRightTireName = Conv.XmlElementToString(propNode["back_right_tire"]);


            pLeftTurnRotationY = Conv.XmlElementSingleToSingle(propNode["steer_left_rot_y"], 0);
            pRightTurnRotationY = Conv.XmlElementSingleToSingle(propNode["steer_right_rot_y"], 0);

            pControlVehicle = Conv.XmlBoolElementToBool(propNode["control_vehicle"]);

            // An already initialized vehicle takes up the loaded control flag at once, making it
            // the engine's controlled vehicle if true.
            if (pIsInit)
            {
                ControlVehicle = pControlVehicle;
            }
        }
        #endregion

        #region Actor Methods

        /// <summary>
        /// Does nothing before a physics body exists; the same holds for Break.
        /// </summary>
        public void Accelerate(float additionalMotorTorque)
        {
            if (cMesh == null) return;
            cMesh.Accelerate(additionalMotorTorque);
        }

        public void Break(float breakTorque)
        {
            if (cMesh == null) return;
            cMesh.Break(breakTorque);
        }

        /// <summary>
        /// Linear blend between the two limits. Example: left 0.5, right -0.5; Steer 0 gives lr 0.5
        /// and -0.5 + 0.5 * 1.0 = 0, Steer 1 gives 0.5, Steer -1 gives -0.5.
        /// </summary>
        private void UpdateSteer()
        {
            // Despite its name, this is the span from the right limit to the left limit.
            float min = pLeftTurnRotationY - pRightTurnRotationY;
            float lr = (pSteer + 1.0f) / 2.0f;
            // Steer -1 gives the right turn rotation and 1 the left one, whichever is larger.
            float lmin = pRightTurnRotationY;

            pSteerPos = lmin + lr * min;

            pFrontTireMatrix = Matrix.CreateRotationY(pSteerPos);

            // The angle is added to the captured base rotation, not to the current one, so
            // repeated steering does not accumulate.
            if (frontLeftTire != null)
            {
                Vector3 v = frontLeftTire.Rotation;
                frontLeftTire.Rotation = new Vector3(v.X, pFrontLeftTireRotation + pSteerPos, v.Z);
            }
            if (frontRightTire != null)
            {
                Vector3 v = frontRightTire.Rotation;
                frontRightTire.Rotation = new Vector3(v.X, pFrontRightTireRotation + pSteerPos, v.Z);
            }

            

            pEngine.OnChangeRender();
        }

        /// <summary>
        /// Looks each stored name up in pChildren and casts the result to Mesh. Every mesh found
        /// switches to a custom transform so Render can place it.
        /// </summary>
        private void FindChildObjects()
        {
            bodyObj = (Mesh)pChildren[pBodyObjectName];
            collObj = (Mesh)pChildren[pCollisionObjectName];

            if (bodyObj != null)
            {
                bodyObj.pTransform.pUseCustomTransform = true;
            }


            frontLeftTire = (Mesh)pChildren[pFrontLeftTireName];
            frontRightTire = (Mesh)pChildren[pFrontRightTireName];
            backLeftTire = (Mesh)pChildren[pBackLeftTireName];
            backRightTire = (Mesh)pChildren[pBackRightTireName];

            if(frontLeftTire != null)
            {
                // The base Y rotation is captured again on each resolve, which the name setters
                // trigger after initialization.
                pFrontLeftTireRotation = frontLeftTire.Rotation.Y;
                frontLeftTire.pTransform.pUseCustomTransform = true;

            }

            if (frontRightTire != null)
            {
                pFrontRightTireRotation = frontRightTire.Rotation.Y;
                frontRightTire.pTransform.pUseCustomTransform = true;

            }

            if(backLeftTire != null) backLeftTire.pTransform.pUseCustomTransform = true;
            if (backRightTire != null) backRightTire.pTransform.pUseCustomTransform = true;

            // A physics body is built only when none exists; an existing one is kept here even if
            // the collision mesh changed.
            if (collObj != null && cMesh == null)
            {
                collObj.pPhysXEnabled = false;
                collObj.pUsePhysX = false;
                collObj.pTransform.pUseCustomTransform = true;

                cMesh = new ConvexVehicle(collObj, this);
                cMesh.Mass = pMass;
            }
        }

        public void UpdatePhysX()
        {
            if (cMesh != null) cMesh.Mass = pMass;
        }

        #endregion

        #region Properties

        /// <summary>
        /// At most one vehicle holds the engine's controlled-vehicle slot. Setting true clears the
        /// previous holder's flag directly, without its setter, and takes the slot; setting false
        /// only clears this flag and leaves the engine's reference as it is.
        /// </summary>
        [Category("Vehicle")]
        public bool ControlVehicle
        {
            set
            {
                if (value)
                {
                    if (pEngine.controlVehicle != null)
                    {
                        pEngine.controlVehicle.pControlVehicle = false;
                    }
                    pEngine.controlVehicle = this;
                }

                pControlVehicle = value;
            }
            get
            {
                return pControlVehicle;
            }
        }

        [Category("Vehicle")]
        public float Mass
        {
            get { return pMass; }
            set
            {
                pMass = value;
                UpdatePhysX();
            }
        }

        [Category("Vehicle")]
        public float SteerPos
        {
            get { return pSteerPos; }
        }

        /// <summary>
        /// Values outside [-1, 1], for example 1.5, are ignored and the previous steering is kept;
        /// a valid value repositions the front tires at once.
        /// </summary>
        [Category("Vehicle")]
        public float Steer
        {
            get { return pSteer; }
            set
            {
                if (value >= -1 && value <= 1)
                {
                    pSteer = value;
                    UpdateSteer();
                }
            }
        }

        /// <summary>
        /// Changing a limit does not move the tires; the new limit takes effect on the next Steer
        /// assignment.
        /// </summary>
        [Category("Vehicle")]
        public float LeftTurnRotationY
        {
            get { return pLeftTurnRotationY; }
            set
            {
                pLeftTurnRotationY = value;
            }
        }

        [Category("Vehicle")]
        public float RightTurnRotationY
        {
            get { return pRightTurnRotationY; }
            set
            {
                pRightTurnRotationY = value;
            }
        }

        /// <summary>
        /// After initialization every child-name setter re-resolves all children at once, so a new
        /// name takes effect immediately.
        /// </summary>
        [Category("Vehicle")]
        [System.ComponentModel.Editor(typeof(ChildNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BodyObject
        {
            get { return pBodyObjectName; }
            set
            {
                pBodyObjectName = value;
                if (pIsInit) FindChildObjects();
            }
        }

        [Category("Vehicle")]
        [System.ComponentModel.Editor(typeof(ChildNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string CollisionObject
        {
            get { return pCollisionObjectName; }
            set
            {
                pCollisionObjectName = value;
                if (pIsInit) FindChildObjects();
            }
        }

        // tires
        [Category("Vehicle")]
        [System.ComponentModel.Editor(typeof(ChildNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FrontLeftTire
        {
            get { return pFrontLeftTireName; }
            set { 
                pFrontLeftTireName = value;
                if (pIsInit) FindChildObjects();
            }
        }

        [Category("Vehicle")]
        [System.ComponentModel.Editor(typeof(ChildNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FrontRightTire
        {
            get { return pFrontRightTireName; }
            set
            {
                pFrontRightTireName = value;
                if (pIsInit) FindChildObjects();
            }
        }

        [Category("Vehicle")]
        [System.ComponentModel.Editor(typeof(ChildNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BackLeftTire
        {
            get { return pBackLeftTireName; }
            set
            {
                pBackLeftTireName = value;
                if (pIsInit) FindChildObjects();
            }
        }

        [Category("Vehicle")]
        [System.ComponentModel.Editor(typeof(ChildNamePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BackRightTire
        {
            get { return pBackRightTireName; }
            set
            {
                pBackRightTireName = value;
                if (pIsInit) FindChildObjects();
            }
        }

        #endregion

        #region ITransformable Members

        /// <summary>
        /// The getters return the transform's stored fields, while the setters go through its
        /// properties.
        /// </summary>
        public Vector3 Translation
        {
            get
            {
                return objTrans.pTranslation;
            }
            set
            {
                objTrans.Translation = value;
            }
        }

        public Vector3 Rotation
        {
            get
            {
                return objTrans.pRotation;
            }
            set
            {
                objTrans.Rotation = value;
            }
        }

        public Vector3 Scale
        {
            get
            {
                return objTrans.pScale;
            }
            set
            {
                objTrans.Scale = value;
            }
        }

        public ObjectTransform Transform
        {
            get
            {
                return objTrans;
            }
        }

        #endregion
    }
}
