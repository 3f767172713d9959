/*
 * Tests the physics wrapper through a core whose output stream records errors: falling and resting
 * bodies, cooked convex meshes, error reporting, description defaults and validity, and release of
 * native memory on Dispose. Box cooks an eight-corner convex mesh of a given half size.
 * CreateActor places a mesh at a height on the y axis, dynamic when given a mass. Tests compare
 * counts and prefixes of the recorded errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalreNia.PhysX;
using Xunit;
using Vector3 = GalreNia.PhysX.MathPrimitives.Vector3;
using XnaMatrix = Microsoft.Xna.Framework.Matrix;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace Tests.GalreNiaPhysX
{
    /// <summary>
    /// Keeps each reported error as "code: message" and drops prints; assertion violations answer
    /// Continue so a test carries on past them.
    /// </summary>
    class RecordingOutput : UserOutputStream
    {
        public readonly List<string> Errors = new List<string>();

        public override void Print(string message) { }
        public override AssertResponse ReportAssertionViolation(string message, string file, int lineNumber) { return AssertResponse.Continue; }
        public override void ReportError(ErrorCode errorCode, string message, string file, int lineNumber) { Errors.Add(errorCode + ": " + message); }
    }

    public class PhysicsTests : IDisposable
    {
        readonly RecordingOutput output = new RecordingOutput();
        readonly Core core;

        public PhysicsTests()
        {
            // Each test instance has its own core, disposed in Dispose;
            // DisposedWrappersFreeTheirNativeObjectOnce disposes it too, so the call here is its
            // second.
            core = new Core(new CoreDescription(), output);
        }

        public void Dispose()
        {
            core.Dispose();
        }

        // A box of the given half size, cooked and created as a convex mesh.
        ConvexMesh Box(float half)
        {
            ConvexMeshDescription description = new ConvexMeshDescription { PointCount = 8, Flags = ConvexFlag.ComputeConvex };
            PhysXStream points = description.AllocatePoints<XnaVector3>(8);
            // Bits 0, 1 and 2 of i choose the sign of x, y and z; with half 2, i = 6 (binary 110)
            // gives (-2, 2, 2).
            for (int i = 0; i < 8; i++)
                points.Write(new XnaVector3((i & 1) == 0 ? -half : half, (i & 2) == 0 ? -half : half, (i & 4) == 0 ? -half : half));
            MemoryStream stream = new MemoryStream();
            // The cook must succeed for the mesh to be created from the stream.
            Assert.True(Cooking.CookConvexMesh(description, stream));
            // Rewinds so CreateConvexMesh reads the cooked data from its start.
            stream.Position = 0;
            return core.CreateConvexMesh(stream);
        }

        Actor CreateActor(Scene scene, ConvexMesh mesh, float mass, float y)
        {
            ActorDescription description = new ActorDescription();
            // With mass 0 no body description is set, so the actor is static.
            if (mass > 0)
                description.BodyDescription = new BodyDescription(mass);
            description.Shapes.Add(new ConvexShapeDescription(mesh));
            Actor actor = scene.CreateActor(description);
            // The pose is a pure translation to (0, y, 0), given as an XNA matrix.
            actor.GlobalPose = XnaMatrix.CreateTranslation(new XnaVector3(0, y, 0));
            return actor;
        }

        static float Height(Actor actor)
        {
            XnaMatrix pose = actor.GlobalPose;
            // The translation of the pose is the centre of the box, so its Y is the height.
            return pose.Translation.Y;
        }

        [Fact]
        public void BodyFallsUnderGravityAndRestsOnTheGroundPlane()
        {
            Scene scene = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -10, 0), GroundPlaneEnabled = true });
            Actor body = CreateActor(scene, Box(0.5f), 1, 10);
            for (int i = 0; i < 10; i++)
                scene.Simulate(0.05f);
            // Blocks until the simulation has finished before the pose is read.
            Assert.True(scene.FetchResults(SimulationStatus.AllFinished, true));
            // At step k of ten the box falls a further 10*0.05*0.05*k, and k = 1..10 sums to 55,
            // so it drops 1.375 to 8.625.
            Assert.Equal(10 - 10 * 0.05f * 0.05f * 55, Height(body), 3);
            for (int i = 0; i < 100; i++)
                scene.Simulate(0.05f);
            // A hundred more steps, 5 s, let the box settle with its centre at its half size 0.5
            // above the ground plane at y = 0.
            Assert.Equal(0.5f, Height(body), 3);
            scene.Dispose();
        }

        [Fact]
        public void CookedMeshKeepsItsPointsSoABodyRestsOnTopOfIt()
        {
            Scene scene = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -10, 0) });
            // This scene has no ground plane; the static box of half size 2 at the origin has its
            // top at y = 2.
            CreateActor(scene, Box(2), 0, 0);
            Actor body = CreateActor(scene, Box(0.5f), 1, 10);
            for (int i = 0; i < 100; i++)
                scene.Simulate(0.05f);
            // Resting on it puts the body's centre at 2 + 0.5 = 2.5, which holds only if cooking
            // kept the corners at ±2.
            Assert.Equal(2.5f, Height(body), 3);
        }

        [Fact]
        public void InvalidDescriptionsAndStreamsAreReportedToTheOutputStream()
        {
            Scene scene = core.CreateScene(new SceneDescription());
            // An actor description with a body but no shapes gives null and reports an error.
            Assert.Null(scene.CreateActor(new ActorDescription { BodyDescription = new BodyDescription(1) }));
            // An empty stream holds no mesh, giving null and a second error.
            Assert.Null(core.CreateTriangleMesh(new MemoryStream()));
            Assert.Equal(2, output.Errors.Count);
            // RecordingOutput prefixes each message with its error code, here InvalidParameter.
            Assert.StartsWith("InvalidParameter: ", output.Errors[0]);

            Cooking.InitializeCooking(output);
            TriangleMeshDescription mesh = new TriangleMeshDescription { VertexCount = 3, TriangleCount = 1 };
            mesh.AllocateVertices<XnaVector3>(3).SetData(new XnaVector3[3]);
            // Index 3 lies outside the three vertices, so cooking fails and reports a third error.
            mesh.AllocateTriangles<int>(3).SetData(new[] { 0, 1, 3 });
            Assert.False(Cooking.CookTriangleMesh(mesh, new MemoryStream()));
            Cooking.CloseCooking();
            Assert.Equal(3, output.Errors.Count);

            CoreDescription invalid = new CoreDescription { HardwarePageSize = 1000 };
            // A page size of 1000 is rejected: the constructor throws after reporting a fourth
            // error.
            Assert.Throws<PhysXException>(() => new Core(invalid, output));
            Assert.Equal(4, output.Errors.Count);
        }

        [Fact]
        public void DescriptionsHaveDefaultsAndValidity()
        {
            CoreDescription core = new CoreDescription();
            // Page sizes 0 and 65536 are valid and -1 is not; SetToDefault makes the description
            // valid again.
            Assert.Equal(0, core.HardwarePageSize);
            Assert.True(core.IsValid());
            core.HardwarePageSize = 65536;
            Assert.True(core.IsValid());
            core.HardwarePageSize = -1;
            Assert.False(core.IsValid());
            core.SetToDefault();
            Assert.True(core.IsValid());

            HeightFieldDescription heightField = new HeightFieldDescription();
            // A default height field is invalid until it has rows, and setting NumberOfRows to 4
            // alone makes it valid.
            Assert.False(heightField.IsValid());
            heightField.NumberOfRows = 4;
            Assert.True(heightField.IsValid());
            heightField.SetToDefault();
            // SetToDefault brings the rows back to 0 and the samples to null.
            Assert.Equal(0, heightField.NumberOfRows);
            Assert.Null(heightField.Samples);
        }

        [Fact]
        public unsafe void DisposedWrappersFreeTheirNativeObjectOnce()
        {
            CoreDescription description = new CoreDescription();
            HeightFieldDescription heightField = new HeightFieldDescription();
            Scene scene = core.CreateScene(new SceneDescription());
            // The array disposes the actor before its scene and the scene before the core.
            Actor actor = CreateActor(scene, Box(1), 1, 0);
            IDisposable[] wrappers = { description, heightField, actor, scene, core };
            // The native addresses are taken before any Dispose, since they are needed after the
            // wrappers have let go of them.
            IntPtr[] natives = { (IntPtr)description.UnmanagedPointer, (IntPtr)heightField.UnmanagedPointer,
                (IntPtr)actor.UnmanagedPointer, (IntPtr)scene.UnmanagedPointer, (IntPtr)core.UnmanagedPointer };
            // The native stand-in refuses a second free of the same pointer, as the native heap would crash on it:
            // freeing the wrapper's pointer again fails only when the first Dispose freed it, and a second Dispose
            // frees nothing.
            for (int i = 0; i < wrappers.Length; i++)
            {
                wrappers[i].Dispose();
                Assert.Throws<AccessViolationException>(() => Free(natives[i]));
                wrappers[i].Dispose();
            }
        }

        /// <summary>
        /// Passes the raw address straight to the native delete, without going through any wrapper.
        /// </summary>
        static unsafe void Free(IntPtr native) { NativeMethods.delete((void*)native); }
    }
}
