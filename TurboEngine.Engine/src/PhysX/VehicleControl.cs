/*
 * Builds a PhysX body for a vehicle from its XNA model and hangs four wheel shapes on it. Update
 * reads the vertices and indices of the model's first mesh, cooks them into a convex mesh and
 * calls ResetActor, which swaps the old actor for a new one placed at the mesh transform.
 * Initialize runs Update and then attaches the wheels, so the actor exists before any wheel is
 * created. ResetActor drops the wheel references and clears pIsInit, and only Initialize sets
 * pIsInit to true again.
 */
using GalreNia.PhysX;
using System.IO;
using TurboEngine.Engine.Objects;
using C = System.Collections;
using CG = System.Collections.Generic;

using Gfx = Microsoft.Xna.Framework;
using XnaColor = Microsoft.Xna.Framework.Graphics.Color;


namespace TurboEngine.Engine.PhysX
{
    /// <summary>
    /// Vehicle controls
    /// </summary>
    public class VehicleControl : System.IDisposable
    {
        /// <summary>
        /// engine
        /// </summary>
        TEngine pEngine;
        /// <summary>
        /// scene vehicle
        /// </summary>
        Vehicle pVehicle;
        /// <summary>
        /// Actor
        /// </summary>
        internal Actor phActor;
        /// <summary>
        /// wheel front-left
        /// </summary>
        internal WheelShape frontLeft;
        /// <summary>
        /// wheel front-right
        /// </summary>
        internal WheelShape frontRight;
        /// <summary>
        /// wheel back-left
        /// </summary>
        internal WheelShape backLeft;
        /// <summary>
        /// wheel rear-right
        /// </summary>
        internal WheelShape backRight;
        /// <summary>
        /// mesh
        /// </summary>
        internal Mesh mesh;
        /// <summary>
        /// mesh convex shape description
        /// </summary>
        internal ConvexShapeDescription convexShapeDesc;
        /// <summary>
        /// Mass in the body description of each actor that ResetActor creates.
        /// </summary>
        internal float pMass = 1500;
        internal bool pIsInit = false;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="vehicle">vehicle</param>
        public VehicleControl(Vehicle vehicle)
        {
            pVehicle = vehicle;
            pEngine = pVehicle.pEngine;
        }

        /// <summary>
        /// free resources
        /// </summary>
        public void Dispose()
        {
            // Each disposed field is set to null, so a second Dispose call skips it.
            if (phActor != null)
            {
                phActor.Dispose();
                phActor = null;
            }

            if (frontLeft != null)
            {
                frontLeft.Dispose();
                frontLeft = null;
            }

            if (frontRight != null)
            {
                frontRight.Dispose();
                frontRight = null;
            }

            if (backLeft != null)
            {
                backLeft.Dispose();
                backLeft = null;
            }

            if (backRight != null)
            {
                backRight.Dispose();
                backRight = null;
            }
        }

        public void ResetActor()
        {
            if (phActor != null)
            {
                phActor.Dispose();
                phActor = null;
                // The wheels went with the actor; Initialize attaches them again.
                frontLeft = frontRight = backLeft = backRight = null;
                pIsInit = false;
            }

            // The new actor has one shape, built from the convexShapeDesc that Update stores just
            // before this call.
            ActorDescription actorDesc = new ActorDescription()
            {
                BodyDescription = new BodyDescription(pMass),
                Shapes = { convexShapeDesc },
            };

            phActor = pVehicle.pScene.phScene.CreateActor(actorDesc);
            // The actor starts at the mesh's current world transform.
            phActor.GlobalPose = mesh.pTransform.pTransformMatrix;
        }

        /// <summary>
        /// update
        /// </summary>
        public void Update()
        {
            int numVertices = 0;
            int numIndices = 0;
            // First pass: sum the sizes so each array is allocated once. Three indices are counted
            // for each primitive, so every part is read as a triangle list.
            foreach (Microsoft.Xna.Framework.Graphics.ModelMeshPart meshPart in mesh.mesh.Meshes[0].MeshParts)
            {
                numVertices += meshPart.NumVertices;
                numIndices += meshPart.PrimitiveCount * 3;
            }

            var vertices = new Microsoft.Xna.Framework.Vector3[numVertices];
            var indices = new int[numIndices];

            int currentVertex = 0;
            int currentIndex = 0;

            foreach (Microsoft.Xna.Framework.Graphics.ModelMeshPart meshPart in mesh.mesh.Meshes[0].MeshParts)
            {
                var meshVertices = new Microsoft.Xna.Framework.Vector3[meshPart.NumVertices];

                // The start is a byte offset, StreamOffset plus BaseVertex times the stride. The
                // stride argument makes GetData take the first 12 bytes of every vertex as its
                // position.
                mesh.mesh.Meshes[0].VertexBuffer.GetData<Microsoft.Xna.Framework.Vector3>
                    (
                        meshPart.StreamOffset + meshPart.BaseVertex * meshPart.VertexStride,
                        meshVertices,
                        0,
                        meshVertices.Length,
                        meshPart.VertexStride
                    );

                for (int v = 0; v < meshVertices.Length; v++)
                {
                    var m = meshVertices[v];
                    vertices[currentVertex] = new Microsoft.Xna.Framework.Vector3(m.X, m.Y, m.Z);
                    currentVertex++;
                }

                var meshIndices = new short[meshPart.PrimitiveCount * 3];

                // The start is StartIndex times 2, because each 16-bit index takes two bytes.
                mesh.mesh.Meshes[0].IndexBuffer.GetData<short>
                (
                    meshPart.StartIndex * 2,
                    meshIndices,
                    0,
                    meshIndices.Length
                 );

                // Worked example: with a first part of 100 vertices and a second of 50,
                // currentVertex is 150 after the second copy, so local index 3 becomes 150 - 50 +
                // 3 = 103.
                for (int i = 0; i < meshIndices.Length; i++)
                {
                    // The part's indices count from its own first vertex.
                    indices[currentIndex] = currentVertex - meshPart.NumVertices + meshIndices[i];
                    currentIndex++;
                }
            }

            var md = new ConvexMeshDescription();
            md.PointCount = vertices.Length;
            // Three indices make one triangle, so 300 indices give 100 triangles.
            md.TriangleCount = indices.Length / 3;
            // FlipNormals reverses the winding of the triangles as they are cooked.
            md.Flags = ConvexFlag.FlipNormals;
            md.AllocatePoints<Microsoft.Xna.Framework.Vector3>(vertices.Length);
            md.AllocateTriangles<int>(md.TriangleCount);
            md.PointsStream.SetData<Microsoft.Xna.Framework.Vector3>(vertices);
            md.TriangleStream.SetData<int>(indices);

            // Cooking writes the convex mesh into this memory stream, between InitializeCooking
            // and CloseCooking.
            MemoryStream ms = new MemoryStream();
            Cooking.InitializeCooking(new ConsoleOutputStream());
            Cooking.CookConvexMesh(md, ms);
            Cooking.CloseCooking();
            // The stream is rewound so that CreateConvexMesh reads the cooked data from its first
            // byte.
            ms.Position = 0;

            var convexMesh = mesh.pEngine.phCore.CreateConvexMesh(ms);
            convexShapeDesc = new ConvexShapeDescription(convexMesh);
            ResetActor();
        }

        /// <summary>
        /// accelerate
        /// </summary>
        /// <param name="additionalMotorTorque">torque</param>
        public void Accelerate(float additionalMotorTorque)
        {
            if (!pIsInit)
            {
            }
        }

        /// <summary>
        /// initialize
        /// </summary>
        public void Initialize()
        {
            BodyDescription bodyDesc = new BodyDescription()
            {
                Mass = pMass,
            };

            // Without a collision object, Initialize returns before any actor or wheel exists, and
            // pIsInit stays false.
            if (pVehicle.collObj == null)
                return;

            // Update must run first, because it creates the phActor that the wheels are attached
            // to.
            Update();

            // All four wheels share the same radius of 0.14 and suspension travel of 1.0, and all
            // sit at the actor's local origin.
            WheelShapeDescription frontLeftDesc = new WheelShapeDescription()
            {
                Radius = 0.14f,
                SuspensionTravel = 1.0f,
                LocalPosition = new Gfx.Vector3(),
            };

            WheelShapeDescription backLeftDesc = new WheelShapeDescription()
            {
                Radius = 0.14f,
                SuspensionTravel = 1.0f,
                LocalPosition = new Gfx.Vector3(),
            };

            WheelShapeDescription frontRightDesc = new WheelShapeDescription()
            {
                Radius = 0.14f,
                SuspensionTravel = 1.0f,
                LocalPosition = new Gfx.Vector3(),
            };

            WheelShapeDescription backRightyDesc = new WheelShapeDescription()
            {
                Radius = 0.14f,
                SuspensionTravel = 1.0f,
                LocalPosition = new Gfx.Vector3(),
            };

            frontLeft = phActor.CreateShape(frontLeftDesc) as WheelShape;
            backLeft = phActor.CreateShape(backLeftDesc) as WheelShape;
            frontRight = phActor.CreateShape(frontRightDesc) as WheelShape;
            backRight = phActor.CreateShape(backRightyDesc) as WheelShape;

            // Set only after all four wheel shapes have been created.
            pIsInit = true;
        }
    }

}
