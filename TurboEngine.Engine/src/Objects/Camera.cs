/*
 * Keeps a look-at camera as a position, a target and an up vector, and turns them into an XNA view
 * matrix and a perspective projection matrix. Every move, turn and vector setter changes the
 * vectors and then rebuilds the view matrix, which also refreshes the normalized viewing direction
 * that the next move uses; the FOV and plane setters rebuild the projection. The direction stays
 * zero until the view matrix is first built, so MoveForward, MoveLeft and MoveRight do nothing
 * before then. Save and Load move the three vectors to and from XML through Conv.
 */
#region Using directives
using System;
using Microsoft.Xna.Framework;
using System.Xml;
using TurboEngine.Engine.Utils;
#endregion

namespace TurboEngine.Engine.Objects
{
    public class Camera : ObjectBase
    {
        #region Constructors

        /// <summary>
        /// Precomputes quarter turns in radians; turning the forward direction by them gives the
        /// sideways strafe vectors.
        /// </summary>
        public Camera(TEngine engine)
            : base(engine)
        {
            rotateLeftMatrix = Matrix.CreateRotationY(
                MathHelper.ToRadians(90));


            rotateRightMatrix = Matrix.CreateRotationY(
                MathHelper.ToRadians(-90));

            rotateUpMatrix = Matrix.CreateRotationX(
                MathHelper.ToRadians(-90));
        }

        #endregion

        #region Methods

        public void MoveForward(float distance)
        {
            // Position and target shift by the same vector, so the viewing direction stays as it
            // was.
            Vector3 direction = Vector3.Multiply(pDirection, distance);

            this.pPosition += direction;
            this.pTarget += direction;

            UpdateViewMatrix();
        }

        public void MoveLeft(float distance)
        {
            // Turns the forward direction +90 degrees about Y, so the default direction (0,0,-1)
            // becomes (-1,0,0). The Y part is dropped below, so a camera looking up or down
            // strafes only horizontally, and by less than distance.
            Vector3 DistanceSize = Vector3.Multiply(pDirection, distance);
            Vector3 translation = Vector3.Transform(DistanceSize, rotateLeftMatrix);
            
            pPosition =new Vector3(this.pPosition.X + translation.X,this.pPosition.Y, this.pPosition.Z + translation.Z);
            pTarget = new Vector3(this.pTarget.X + translation.X, this.pTarget.Y, this.pTarget.Z + translation.Z);

            UpdateViewMatrix();
        }

        public void MoveRight(float distance)
        {
            Vector3 DistanceSize = Vector3.Multiply(pDirection, distance);
            // Same as MoveLeft but with the -90 degree turn, so (0,0,-1) becomes (1,0,0).
            Vector3 translation = Vector3.Transform(DistanceSize, rotateRightMatrix);
            
            pPosition = new Vector3(this.pPosition.X + translation.X, this.pPosition.Y, this.pPosition.Z + translation.Z);
            pTarget = new Vector3(this.pTarget.X + translation.X, this.pTarget.Y, this.pTarget.Z + translation.Z);

            UpdateViewMatrix();
        }
        

        public void MoveUp(float distance)
        {
            // Moves along world Y, not along the camera's up vector.
            Vector3 Translation = new Vector3(0, distance, 0);
            

            pPosition +=Translation;
            pTarget += Translation;

            UpdateViewMatrix();
        }

        public void RotateLeft(float amonut)
        {
            // Amount is in degrees. The offset from position to target is spun about world Y and
            // added back, so the camera turns in place: target (0,0,0) seen from (0,0,5), turned
            // 90 degrees, ends at (-5,0,5).
            Matrix RotationMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(amonut));
            Vector3 transformedReference = pTarget - pPosition;
            Vector3 Position = Vector3.Transform(transformedReference, RotationMatrix);
            this.pTarget = this.pPosition + Position;
            UpdateViewMatrix();
        }

        public void RotateRight(float amonut)
        {
            // Negates the angle, so it turns the opposite way from RotateLeft.
            Matrix RotationMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(-amonut));
            Vector3 transformedReference = pTarget - pPosition;
            Vector3 Position = Vector3.Transform(transformedReference, RotationMatrix);
            this.pTarget = this.pPosition + Position;
            UpdateViewMatrix();
        }

        private void UpdateProjMatrix()
        {
            // Aspect ratio is fixed at 1 whatever the viewport; FOV is held as whole degrees and
            // converted here.
            pProjMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(pFOV),
                1,
                pNearPlane,
                pFarPlane);
        }

        private void UpdateViewMatrix()
        {
            this.pDirection = Vector3.Normalize(pTarget - pPosition);
            this.pViewMatrix = Matrix.CreateLookAt(pPosition, pTarget, pUp);
        }

        public override XmlNode Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            // The three vectors are appended as children of the node that base.Save returns.
            XmlNode CameraNode = base.Save(xmlDocument, parentNode);
            
            XmlNode Position = Conv.Vector3ToXmlVectorElement(xmlDocument, "position", this.pPosition);
            CameraNode.AppendChild(Position);

            XmlNode Target = Conv.Vector3ToXmlVectorElement(xmlDocument, "target", this.pTarget);
            CameraNode.AppendChild(Target);

            XmlNode Up = Conv.Vector3ToXmlVectorElement(xmlDocument, "up", this.pUp);
            CameraNode.AppendChild(Up);
            
            return CameraNode;
        }

        public override void Load(XmlDocument xdoc, XmlNode objNode)
        {
            base.Load(xdoc, objNode);
            // Values come from a properties child of the object node. The matrices are not rebuilt
            // here; Initialize does that.
            XmlNode Props = objNode["properties"];
            this.pPosition = Conv.XmlVectorElementToVector(Props["position"]);
            this.pTarget = Conv.XmlVectorElementToVector(Props["target"]);
            this.pUp = Conv.XmlVectorElementToVector(Props["up"]);
        }

        public override bool Initialize()
        {
            base.Initialize();
            // Builds both matrices after Load has set the vectors, and returns true whatever
            // base.Initialize returned.
            UpdateProjMatrix();
            UpdateViewMatrix();
            return true;
        }
        #endregion

        #region Properties

        public Vector3 Position
        {
            get { return pPosition; }
            set { pPosition = value; UpdateViewMatrix(); }
        }

        public Vector3 Target
        {
            get { return pTarget; }
            set { pTarget = value; UpdateViewMatrix(); }
        }

        public Vector3 Up
        {
            get { return pUp; }
            set { pUp = value; UpdateViewMatrix(); }
        }

        public int FOV
        {
            get { return pFOV; }
            set { pFOV = value;  UpdateProjMatrix();}
        }

        public float NearPlane
        {
            get { return pNearPlane; }
            set { pNearPlane = value; UpdateProjMatrix(); }
        }

        public float FarPlane
        {
            get { return pFarPlane; }
            set { pFarPlane = value; UpdateProjMatrix(); }
        }

        #endregion

        #region fields

        internal Matrix pViewMatrix;
        internal Matrix pProjMatrix;

        /// <summary>
        /// By default the camera sits five units along +Z, looking at the origin with Y up.
        /// </summary>
        internal Vector3 pPosition = new Vector3(0, 0, 5);
        internal Vector3 pTarget = new Vector3(0, 0, 0);
        internal Vector3 pUp = new Vector3(0, 1, 0);

        internal Vector3 pDirection = new Vector3(0, 0, 0);



        internal int pFOV = 45;

        internal float pNearPlane = 1, pFarPlane = 100;

        Matrix rotateLeftMatrix;
        Matrix rotateRightMatrix;
        Matrix rotateUpMatrix;

        #endregion
    }
}
