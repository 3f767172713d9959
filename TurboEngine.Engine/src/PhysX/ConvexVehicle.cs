/*
 * Gives a vehicle mesh a PhysX body. Update reads vertex positions from the parts of the first
 * model mesh, cooks them into a convex hull, and then calls ResetActor. ResetActor recreates the
 * actor with that hull, the set mass and the mesh's world pose, and adds four wheel shapes sized
 * and placed from the vehicle's tire objects. The actor is rebuilt again whenever the mesh
 * transform raises Changed, and setting Fixed or Mass reruns Update. Accelerate and Break change
 * torques on those wheel shapes and wake the actor, so ResetActor must have run first.
 */
#region Using directives
using System;
using TurboEngine.Engine.Objects;
using Microsoft.Xna.Framework.Graphics;
using GalreNia.PhysX;
using Microsoft.Xna.Framework;
using System.IO;
#endregion

namespace TurboEngine.Engine.PhysX
{
    public class ConvexVehicle : IDisposable
    {
        #region Constructors and Destructors

        /// <summary>
        /// Each change of the mesh transform rebuilds the actor through ResetActor, which uses the
        /// convex shape description that Update creates.
        /// </summary>
        public ConvexVehicle(Mesh m, TurboEngine.Engine.Objects.Vehicle veh)
        {
            pVehicle =  veh;
            mesh= m;
            mesh.pTransform.Changed+= new EventHandler(pTransform_Changed);
        }

        public void Dispose()
        {
            // The null checks let Dispose run more than once, or before any actor exists.
            if (phActor != null)
            {
                phActor.Dispose();
                phActor = null;
            }
            if (convexShapeDesc != null)
            {
                convexShapeDesc.Dispose();
                convexShapeDesc = null;
            }
        }

        #endregion
        #region Methods

        private void pTransform_Changed(object sender, EventArgs e)
        {
            this.ResetActor();
        }

        /// <summary>
        /// Only the back wheels are driven. The limit is checked before adding, so one call can
        /// overshoot it. For example, 490 plus 50 gives 540, and later increases are then skipped. A
        /// negative amount always lowers the torque, clamped at 0.
        /// </summary>
        public void Accelerate(float additionalMotorTorque)
        {
            if (backLeft.MotorTorque < pMaxMotorTorque || additionalMotorTorque < 0)
            {
                backLeft.MotorTorque += additionalMotorTorque;
                backRight.MotorTorque += additionalMotorTorque;
                if (backLeft.MotorTorque < 0)
                {
                    backLeft.MotorTorque = 0;
                    backRight.MotorTorque = 0;
                }
            }

            // Waking the actor makes a sleeping body respond to the new torque. phActor is null
            // until ResetActor has run, so Update must have been called before this.
            phActor.WakeUp();
        }

        /// <summary>
        /// Brakes all four wheels but checks the limit on the front-left wheel only. Like
        /// Accelerate, one call can overshoot: 480 plus 50 gives 530, and later increases are then
        /// skipped. A negative amount always lowers the torque, and all four wheels are set to 0
        /// once front-left drops below 0.
        /// </summary>
        public void Break(float breakTorque)
        {
            if (frontLeft.BrakeTorque < pMaxBreakTorque || breakTorque < 0)
            {
                frontLeft.BrakeTorque += breakTorque;
                frontRight.BrakeTorque += breakTorque;
                backLeft.BrakeTorque += breakTorque;
                backRight.BrakeTorque += breakTorque;
                if (frontLeft.BrakeTorque < 0)
                {
                    frontLeft.BrakeTorque = 0;
                    frontRight.BrakeTorque = 0;
                    backLeft.BrakeTorque = 0;
                    backRight.BrakeTorque = 0;
                }
            }

          
            phActor.WakeUp();
        }

        public void ResetActor()
        {
            // The old actor is disposed and new wheel shapes replace the old ones, so torques set
            // on the old shapes are not carried over.
            if (phActor != null)
            {
                phActor.Dispose();
                phActor = null;
            }

            ActorDescription ActorDesc = new ActorDescription();
            ActorDesc.BodyDescription = new BodyDescription(pMass);

            ActorDescription ActorDescription = ActorDesc;

            if (pFixed)
            {
                // Assigning Frozen replaces any other body flags rather than adding to them.
                ActorDescription.BodyDescription.BodyFlags = BodyFlag.Frozen;
            }

            ActorDescription.Shapes.Add(convexShapeDesc);
            phActor = mesh.pScene.phScene.CreateActor(ActorDescription);
            // The actor starts at the mesh's current world transform.
            phActor.GlobalPose = mesh.pTransform.pTransformMatrix;

            // These defaults apply when a tire object is missing: radius 0.14 and a zero local
            // position.
            float frontLeftTireRadius = 0.14f;
            float frontRightTireRadius = 0.14f;
            float backLeftTireRadius = 0.14f;
            float backRightTireRadius = 0.14f;

            Vector3 frontLeftPosition = new Vector3();
            Vector3 frontRightPosition = new Vector3();
            Vector3 backLeftPosition = new Vector3();
            Vector3 backRightPosition = new Vector3();

            if (pVehicle.frontLeftTire!= null)
            {
                frontLeftTireRadius = pVehicle.frontLeftTire.GetSphereRadius();
                frontLeftPosition = pVehicle.frontLeftTire.Transform.pTranslation;
            }
            if (pVehicle.frontRightTire!= null)
            {
                frontRightTireRadius = pVehicle.frontRightTire.GetSphereRadius();
                frontRightPosition = pVehicle.frontRightTire.Transform.pTranslation;
            }
            if (pVehicle.backLeftTire!= null)
            {
                backLeftTireRadius = pVehicle.backLeftTire.GetSphereRadius();
                backLeftPosition = pVehicle.backLeftTire.Transform.pTranslation;
            }
            if (pVehicle.backRightTire!= null)
            {
                backRightTireRadius = pVehicle.backRightTire.GetSphereRadius();
                backRightPosition = pVehicle.backRightTire.Transform.pTranslation;
            }

            WheelShapeDescription frontLeftWheelShapeDesc =
                new WheelShapeDescription() { Radius = frontLeftTireRadius, SuspensionTravel = 1, LocalPosition = frontLeftPosition };

            // When the tire exists, its whole transform matrix is also assigned as the wheel's
            // local pose.
            if (pVehicle.frontLeftTire != null)
                frontLeftWheelShapeDesc.LocalPose = pVehicle.frontLeftTire.pTransform.pTransformMatrix;


            WheelShapeDescription backLeftWheelShapeDesc =
                    new WheelShapeDescription() { Radius = backLeftTireRadius, SuspensionTravel = 1, LocalPosition = backLeftPosition };

            if (pVehicle.backLeftTire != null)
                backLeftWheelShapeDesc.LocalPose = pVehicle.backLeftTire.pTransform.pTransformMatrix;

            WheelShapeDescription frontRightWheelShapeDesc =
                    new WheelShapeDescription() { Radius = frontRightTireRadius, SuspensionTravel = 1, LocalPosition = frontRightPosition };

            if (pVehicle.frontRightTire != null)
                frontRightWheelShapeDesc.LocalPose = pVehicle.frontRightTire.pTransform.pTransformMatrix;

            WheelShapeDescription backRightWheelShapeDesc =
                    new WheelShapeDescription() { Radius = backRightTireRadius, SuspensionTravel = 1, LocalPosition = backRightPosition };

            if (pVehicle.backRightTire != null)
                backRightWheelShapeDesc.LocalPose = pVehicle.backRightTire.pTransform.pTransformMatrix;

            // The as cast leaves a field null if the created shape is not a WheelShape.
            frontLeft = phActor.CreateShape(frontLeftWheelShapeDesc) as WheelShape;
            backLeft = phActor.CreateShape(backLeftWheelShapeDesc) as WheelShape;

            frontRight = phActor.CreateShape(frontRightWheelShapeDesc) as WheelShape;
            backRight = phActor.CreateShape(backRightWheelShapeDesc) as WheelShape;
        }

        public void Update()
        {
            // Sizes the combined arrays first: parts with 24 and 8 vertices give 32 slots, and
            // each primitive counts as three indices.
            int numVertices = 0;
            int numIndices = 0;

            foreach (ModelMeshPart part in mesh.mesh.Meshes[0].MeshParts)
            {
                numVertices += part.NumVertices;
                numIndices += part.PrimitiveCount * 3;
            }

            Vector3[] vertices = new Vector3[numVertices];
            short[] indices = new short[numIndices];

            int vertexOffset = 0;
            int indexOffset = 0;

            foreach (ModelMeshPart part in mesh.mesh.Meshes[0].MeshParts)
            {
                Vector3[] vbVertex = new Vector3[part.NumVertices];

                // Reads from the part's first vertex, stepping by the vertex stride, so only the
                // leading Vector3 of each vertex is copied, which must be its position.
                mesh.mesh.Meshes[0].VertexBuffer.GetData(part.StreamOffset + part.BaseVertex * part.VertexStride, vbVertex, 0, vbVertex.Length, part.VertexStride);

                for (int i = 0; i < vbVertex.Length; i++)
                {
                    vertices[vertexOffset] = new Vector3(vbVertex[i].X, vbVertex[i].Y, vbVertex[i].Z);

                    vertexOffset++;
                }

                //Copy indexbuffer
                short[] ibVertex = new short[part.PrimitiveCount * 3];
                // The offset is in bytes and the indices are read as 16-bit shorts, so StartIndex
                // is multiplied by 2.
                mesh.mesh.Meshes[0].IndexBuffer.GetData(part.StartIndex * 2, ibVertex, 0, ibVertex.Length);

                for (int i = 0; i < ibVertex.Length; i++)
                {
                    indices[indexOffset] = ibVertex[i];
                    indexOffset++;
                }
            }

            ConvexMeshDescription convexMeshDesc = new ConvexMeshDescription();

            convexMeshDesc.PointCount = vertices.Length;
            ConvexMeshDescription desc = convexMeshDesc;
            // ComputeConvex makes the cooker build the hull from the raw point cloud, so only the
            // vertices are passed on.
            desc.Flags |= ConvexFlag.ComputeConvex;
            desc.AllocatePoints<Vector3>(vertices.Length);

            foreach (Vector3 v in vertices)
            {
                desc.PointsStream.Write<Vector3>(v);
            }

            MemoryStream MS = new MemoryStream();

            Cooking.InitializeCooking(new ConsoleOutputStream());

            // Create the mesh from the descriptor
            Cooking.CookConvexMesh(desc, MS);

            Cooking.CloseCooking();

            // Set the position of the stream
            MS.Position = 0;

            GalreNia.PhysX.ConvexMesh cMesh = mesh.pEngine.phCore.CreateConvexMesh(MS);
            this.convexShapeDesc = new ConvexShapeDescription(cMesh);

            // The new hull takes effect only once the actor is rebuilt with it.
            ResetActor();
        }

        #endregion
        #region Properties

        public bool Fixed
        {
            get { return pFixed; }
            // Each set re-cooks the whole hull from the mesh and rebuilds the actor, so the new
            // value takes effect only through Update.
            set { pFixed = value; Update(); }
        }

        public float Mass
        {
            get { return pMass; }
            set { pMass = value; Update(); }
        }

        #endregion

        #region fields

        Mesh mesh;

        TurboEngine.Engine.Objects.Vehicle pVehicle;

        bool pFixed = false;

        internal Actor phActor;

        internal ConvexShapeDescription convexShapeDesc;

        float pMass=10;

        /// <summary>
        /// These caps are checked by Accelerate and Break before torque is added.
        /// </summary>
        float pMaxMotorTorque = 500;
        float pMaxBreakTorque = 500;

        internal WheelShape frontLeft;
        internal WheelShape frontRight;
        internal WheelShape backLeft;
        internal WheelShape backRight;

        #endregion
    }
}
