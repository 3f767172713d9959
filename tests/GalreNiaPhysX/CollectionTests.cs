/*
 * Saves a scene's actors into a physics collection, writes it as binary, XML and Collada files,
 * reads each back and creates its actors in a new scene. Each test gets a new core and a scene
 * with gravity -10 along y and a ground plane, plus its own temporary file path. Dispose releases
 * all three and also clears the static error report hook a test may set. Box cooks an eight-point
 * convex mesh and places it as an actor, and Step advances a scene in fixed steps of a sixtieth of
 * a second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalreNia.PhysX;
using GalreNia.PhysX.Utilities;
using Xunit;
using Matrix = GalreNia.PhysX.MathPrimitives.Matrix;
using Vector3 = GalreNia.PhysX.MathPrimitives.Vector3;

namespace Tests.GalreNiaPhysX
{
    /// <summary>
    /// Keeps every message passed to the utilities error report, whatever its isError flag, so a
    /// test can count the ones naming its file.
    /// </summary>
    class RecordingErrorReport : ErrorReport
    {
        public readonly List<string> Messages = new List<string>();

        public override void ErrorMessage(bool isError, string message) { Messages.Add(message); }
    }

    public class CollectionTests : IDisposable
    {
        readonly RecordingOutput output = new RecordingOutput();
        readonly Core core;
        readonly Scene scene;
        /// <summary>
        /// A Guid in "N" format is 32 hex digits with no hyphens, so each test instance gets its
        /// own file name in the temp directory.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public CollectionTests()
        {
            core = new Core(new CoreDescription(), output);
            scene = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -10, 0), GroundPlaneEnabled = true });
        }

        public void Dispose()
        {
            // Utilities.ErrorReport is static, so it is reset here; otherwise a recorder installed
            // by one test would stay in place for the tests after it.
            Utilities.ErrorReport = null;
            core.Dispose();
            // File.Delete does not throw when no file exists, as in tests that never save one.
            File.Delete(file);
        }

        /// <summary>
        /// The translation sits in the fourth row, so M41 is x, M42 is y and M43 is z, which stays
        /// 0 here.
        /// </summary>
        static Matrix At(float x, float y) { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, 0, 1); }

        // A box of half size 0.5 at (x, y), dynamic when it has a mass.
        Actor Box(float x, float y, float mass)
        {
            ConvexMeshDescription description = new ConvexMeshDescription { PointCount = 8, Flags = ConvexFlag.ComputeConvex };
            PhysXStream points = description.AllocatePoints<Vector3>(8);
            // Bits 0, 1 and 2 of i each give 0 or 1, and subtracting 0.5 gives -0.5 or 0.5; i = 5
            // (binary 101) gives (0.5, -0.5, 0.5).
            for (int i = 0; i < 8; i++)
                points.Write(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
            MemoryStream cooked = new MemoryStream();
            // Cooking is opened only around this one cook, with the test's output stream receiving
            // its messages.
            Cooking.InitializeCooking(output);
            Cooking.CookConvexMesh(description, cooked);
            Cooking.CloseCooking();
            // Rewinds to the start, since writing left the position at the end and
            // CreateConvexMesh reads from the current position.
            cooked.Position = 0;
            // A null body description makes the actor static, so a mass of 0 gives the fixed box.
            ActorDescription actor = new ActorDescription { BodyDescription = mass > 0 ? new BodyDescription(mass) : null };
            actor.Shapes.Add(new ConvexShapeDescription(core.CreateConvexMesh(cooked)));
            Actor created = scene.CreateActor(actor);
            // The pose is set after creation, so the actor starts at (x, y, 0).
            created.GlobalPose = At(x, y);
            return created;
        }

        /// <summary>
        /// Each Simulate call advances 1/60 s, so 120 steps are two simulated seconds.
        /// </summary>
        static void Step(Scene s, int steps)
        {
            for (int i = 0; i < steps; i++)
                s.Simulate(1 / 60f);
        }

        [Fact]
        public void ExtractedSceneIsSavedLoadedAndInstantiatedWithItsActors()
        {
            // The order of creation fixes the order of a loaded copy's Actors list: falling box,
            // static box, then the car.
            Box(0, 3, 1);
            Box(5, 2, 0);
            // A body on a wheel, which its motor drives along z.
            Actor car = Box(-5, 0.5f, 2);
            ((WheelShape)car.CreateShape(new WheelShapeDescription { Radius = 0.5f })).MotorTorque = 1;
            // Gets the car's z after driving in each loaded copy, one entry per file type.
            List<float> driven = new List<float>();
            foreach (UtilitiesFileType type in new[] { UtilitiesFileType.Binary, UtilitiesFileType.Xml, UtilitiesFileType.Collada })
            {
                using (Scene empty = core.CreateScene(new SceneDescription()))
                using (PhysicsCollection collection = Utilities.ExtractCollectionFromScene(scene))
                {
                    // The empty scene is added as a second scene whose properties string and name
                    // both hold a tab, so each format must carry tabs through unchanged.
                    Assert.True(collection.AddScene(empty, "team=red\thp=3", "tabbed\tscene"));
                    // The same path is overwritten for each type in turn.
                    Assert.True(Utilities.SaveCollection(collection, file, type));
                }

                using (PhysicsCollection loaded = Utilities.LoadCollection(file, type))
                using (Scene copy = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -10, 0), GroundPlaneEnabled = true }))
                {
                    // Index 0 is the scene extracted from the test scene; index 1 is the one added
                    // by name.
                    Assert.Equal("tabbed\tscene", loaded.GetSceneName(1));
                    // The properties string is read as key=value pairs; here they are split at the
                    // tab, so hp gives 3.
                    Assert.Equal("3", loaded.GetKeyValue("team=red\thp=3", "hp"));
                    Assert.True(loaded.InstantiateCollection(core, copy));
                    // Poses come back as placed: heights 3, 2 and 0.5 and x 0, 5 and -5, in
                    // creation order.
                    Assert.Equal(new[] { 3f, 2f, 0.5f }, copy.Actors.Select(a => a.GlobalPose.M42));
                    Assert.Equal(new[] { 0f, 5f, -5f }, copy.Actors.Select(a => a.GlobalPose.M41));
                    // The body falls and rests on its box shape's bottom; the static box stays.
                    Step(copy, 120);
                    // The car starts at 0.5, already resting, so its height stays 0.5 while its
                    // wheel moves it along z.
                    Assert.Equal(new[] { 0.5f, 2f, 0.5f }, copy.Actors.Select(a => a.GlobalPose.M42));
                    // Index 2 is the car, the third actor created.
                    driven.Add(copy.Actors[2].GlobalPose.M43);
                }
            }
            // The original scene gets the same 120 steps, so its car's z can be compared with each
            // copy's; matching all three needs the wheel and its motor torque to come through
            // every format.
            Step(scene, 120);
            // A z beyond 1 shows the motor did drive the car.
            Assert.True(car.GlobalPose.M43 > 1);
            Assert.Equal(new[] { car.GlobalPose.M43, car.GlobalPose.M43, car.GlobalPose.M43 }, driven);
        }

        [Fact]
        public void EachFileTypeLoadsOnlyAsItself()
        {
            Box(0, 1, 1);
            // The recorder is installed as the static report before any load, which is why Dispose
            // clears it.
            RecordingErrorReport errors = new RecordingErrorReport();
            Utilities.ErrorReport = errors;
            using (PhysicsCollection collection = Utilities.ExtractCollectionFromScene(scene))
                foreach (UtilitiesFileType type in new[] { UtilitiesFileType.Binary, UtilitiesFileType.Xml, UtilitiesFileType.Collada })
                {
                    Assert.True(Utilities.SaveCollection(collection, file, type));
                    using (PhysicsCollection loaded = Utilities.LoadCollection(file, type))
                        Assert.Equal(1, loaded.GetSceneCount());
                    // An XML file is loaded as Collada, and a binary or Collada file as XML.
                    UtilitiesFileType other = type == UtilitiesFileType.Xml ? UtilitiesFileType.Collada : UtilitiesFileType.Xml;
                    // Loading as the wrong type throws rather than returning an empty collection.
                    Assert.Throws<PhysXException>(() => Utilities.LoadCollection(file, other));
                }
            // Exactly three reported messages contain the path, one for each of the three failed
            // loads.
            Assert.Equal(3, errors.Messages.Count(m => m.Contains(file)));
        }

        [Fact]
        public void MissingFileIsNotLoaded()
        {
            // A path that was never written raises FileNotFoundException, not PhysXException.
            Assert.Throws<FileNotFoundException>(() => Utilities.LoadCollection(file, UtilitiesFileType.Binary));
        }

        [Fact]
        public void ScenesAddedByNameAreCountedAndNamed()
        {
            Actor box = Box(0, 1, 1);
            using (Scene second = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -1, 0) }))
            using (PhysicsCollection collection = Utilities.ExtractCollectionFromScene(second))
            {
                Assert.True(collection.AddCore(core));
                Assert.True(collection.AddScene(scene, "level=1", "first"));
                Assert.True(collection.AddActor(box, "team=red, hp=3", "box"));
                // Closing the scene instance succeeds once; a second close in a row returns false.
                Assert.True(collection.CloseCurrentSceneInstance());
                Assert.False(collection.CloseCurrentSceneInstance());

                // Two scenes, the extracted second scene and the one named first, and each counts
                // as a scene instance as well.
                Assert.Equal(2, collection.GetSceneCount());
                Assert.Equal(2, collection.GetSceneInstanceCount());
                Assert.Equal("first", collection.GetSceneName(1));
                Assert.Equal("first", collection.GetSceneInstanceSceneName(1));
                Assert.Equal("3", collection.GetKeyValue("team=red, hp=3", "hp"));
                // A key absent from the string gives null.
                Assert.Null(collection.GetKeyValue("team=red, hp=3", "mp"));

                // Instantiated without a scene, each of the collection's scenes is created in the core.
                Assert.True(collection.InstantiateCollection(core));
                // Dumps the core's scenes to the file once the instantiation has added its own.
                Assert.True(Utilities.CoreDump(core, file, UtilitiesFileType.Binary));
            }
            // The dump holds four scenes: the test scene, second, and the two that
            // InstantiateCollection created.
            using (PhysicsCollection dump = Utilities.LoadCollection(file, UtilitiesFileType.Binary))
                Assert.Equal(4, dump.GetSceneCount());
        }
    }
}
