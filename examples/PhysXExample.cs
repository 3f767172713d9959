/*
 * Acts as the SDK's output stream and prints each message, assertion and error with a "PhysX:"
 * prefix. Run drops one box from height 5 onto the ground plane and prints its height after each
 * of 80 steps of 1/60 s. Box cooks the unit box that this example and CollectionExample both use.
 */
using System;
using System.IO;
using GalreNia.PhysX;
using GalreNia.PhysX.MathPrimitives;

namespace Examples
{
    /// <summary>
    /// The GalreNia.PhysX library: a core, a scene with the ground plane, and one box dropped onto it; its height is
    /// printed after each step.
    /// </summary>
    class PhysXExample : UserOutputStream
    {
        public static void Run()
        {
            PhysXExample output = new PhysXExample();
            using (Core core = new Core(new CoreDescription(), output))
            using (Scene scene = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -9.81f, 0), GroundPlaneEnabled = true }))
            {
                ActorDescription description = new ActorDescription { BodyDescription = new BodyDescription(1) };
                description.Shapes.Add(new ConvexShapeDescription(Box(core, output)));
                Actor body = scene.CreateActor(description);
                // The last row is the translation, placing the box centre at (0, 5, 0); with a
                // half size of 0.5 it comes to rest near height 0.5 on the ground plane.
                body.GlobalPose = new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 5, 0, 1);

                for (int step = 1; step <= 80; step++)
                {
                    scene.Simulate(1 / 60f);
                    // Waits for the rigid bodies only, then reads the new pose.
                    scene.FetchResults(SimulationStatus.RigidBodyFinished, true);
                    Console.WriteLine("step " + step + ": height " + body.GlobalPose.M42.ToString("0.000"));
                }
            }
        }

        /// <summary>
        /// A unit box cooked into a convex mesh of the core.
        /// </summary>
        internal static ConvexMesh Box(Core core, UserOutputStream output)
        {
            // Cooking is opened with the given output stream and closed again once the mesh is
            // cooked.
            Cooking.InitializeCooking(output);
            // ComputeConvex tells the cooker to build the hull from the points alone.
            ConvexMeshDescription box = new ConvexMeshDescription { PointCount = 8, Flags = ConvexFlag.ComputeConvex };
            PhysXStream points = box.AllocatePoints<Vector3>(8);
            for (int i = 0; i < 8; i++)
                points.Write(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f));
            MemoryStream cooked = new MemoryStream();
            Cooking.CookConvexMesh(box, cooked);
            Cooking.CloseCooking();
            // The stream is rewound so the core reads the cooked mesh from its start.
            cooked.Position = 0;
            return core.CreateConvexMesh(cooked);
        }

        public override void Print(string message) { Console.WriteLine("PhysX: " + message); }

        public override AssertResponse ReportAssertionViolation(string message, string file, int lineNumber)
        {
            Console.WriteLine("PhysX: " + message);
            // Assertions are printed and the SDK is told to continue.
            return AssertResponse.Continue;
        }

        public override void ReportError(ErrorCode errorCode, string message, string file, int lineNumber)
        {
            Console.WriteLine("PhysX: " + errorCode + ": " + message);
        }
    }
}
