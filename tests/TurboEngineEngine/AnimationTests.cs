/*
 * Drives the engine through its host control in real time. Scenes are built from "box" meshes, and
 * the animation runs for a fixed span while Windows Forms timers fire key presses at set offsets.
 * The tests then read PhysX actor poses and velocities. Key reaches the XNA keyboard state through
 * reflection. Play starts its timers before raising the control's running flag, so each offset
 * counts from the start of the run. One test leaves the control, cooks a triangle mesh through
 * TurboEngine_PhysX directly, and drops a body of it in a native PhysX scene.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TurboEngine.Engine.Controls;
using TurboEngine.Engine.Objects;
using TurboEngine.Engine.Utils;
using TurboEngine_PhysX;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Container = TurboEngine.Engine.Objects.Container;

namespace Tests.TurboEngineEngine
{
    /// <summary>
    /// Play in the engine's control with PhysX, the keyboard in Vehicle and Camera mode, and TurboEngine_PhysX's
    /// triangle meshes.
    /// </summary>
    public class AnimationTests : EngineHost
    {
        /// <summary>
        /// The first scene of the composition the host initialised; the builders in this class add
        /// to it.
        /// </summary>
        readonly Scene scene;

        public AnimationTests()
        {
            scene = (Scene)engine.Scenes[0];
        }

        /// <summary>
        /// Adds a mesh of the "box" model under parent, then places it at the given translation.
        /// The name is what the vehicle's part properties refer to.
        /// </summary>
        Mesh Box(ObjectBase parent, string name, Vector3 at)
        {
            Mesh mesh = new Mesh(engine) { pMeshName = "box", Name = name };
            parent.Children.Add(mesh);
            mesh.Translation = at;
            return mesh;
        }

        // Plays for the given time; during it, at (milliseconds, action) the action runs, as a key press would.
        void Play(int milliseconds, params Tuple<int, Action>[] during)
        {
            // Each step gets its own timer, which disposes itself on its first tick, so each
            // action runs once. With Play(1600, (100, up), (900, …)), Up is held from 100 ms to
            // 900 ms, and Down from then until the stop at 1600 ms.
            foreach (Tuple<int, Action> step in during)
            {
                Timer at = new Timer { Interval = step.Item1 };
                at.Tick += delegate { at.Dispose(); step.Item2(); };
                at.Start();
            }
            Timer stop = new Timer { Interval = milliseconds };
            stop.Tick += delegate { stop.Dispose(); control.AnimationRunning = false; };
            stop.Start();
            // Set last, after all timers are started; callers read the physics as soon as Play
            // returns.
            control.AnimationRunning = true;
        }

        // A key of the keyboard going down or up, as the window's key messages tell the XNA keyboard.
        static void Key(Keys key, bool down)
        {
            // Press is non-public and static, so it is found with those binding flags and invoked
            // with a null target. The state it changes is shared by every test, which is why tests
            // release the keys they press.
            typeof(Microsoft.Xna.Framework.Input.Keyboard).GetMethod("Press", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { key, down });
        }

        [Fact]
        public void PhysicsMeshFallsOnPlayAndIsPutBackOnReset()
        {
            Mesh falling = Box(scene, "Falling", new Vector3(0, 3, 0));
            Mesh held = Box(scene, "Held", new Vector3(3, 3, 0));
            falling.UsePhysX = true;
            held.UsePhysX = true;
            held.Fixed = true;
            // The held box is Fixed, so its height must stay at exactly 3, while the free box must
            // have landed at 0.5 within the 1200 ms run.
            Play(1200);
            Assert.Equal(0.5f, falling.convMesh.phActor.GlobalPose.M42, 3);
            Assert.Equal(3f, held.convMesh.phActor.GlobalPose.M42);

            // AnimationReset must put the actor back at the translation it was given, 3, not leave
            // it where it landed.
            control.AnimationReset();
            Assert.Equal(3f, falling.convMesh.phActor.GlobalPose.M42);
        }

        /// <summary>
        /// Builds a vehicle of body, four tires and a collision hull, linking each part by the name
        /// Box gave it. It then switches the control's keyboard to vehicle mode, which the driving
        /// tests depend on.
        /// </summary>
        Vehicle Car()
        {
            Vehicle car = new Vehicle(engine);
            scene.Children.Add(car);
            Box(car, "Body", new Vector3(0, 1, 0));
            Box(car, "FL", new Vector3(-1, 0.5f, 1));
            Box(car, "FR", new Vector3(1, 0.5f, 1));
            Box(car, "BL", new Vector3(-1, 0.5f, -1));
            Box(car, "BR", new Vector3(1, 0.5f, -1));
            Box(car, "Hull", new Vector3(0, 1, 0));
            car.BodyObject = "Body";
            car.FrontLeftTire = "FL";
            car.FrontRightTire = "FR";
            car.BackLeftTire = "BL";
            car.BackRightTire = "BR";
            car.CollisionObject = "Hull";
            car.ControlVehicle = true;
            control.KeyboardControl = EngineKeyboardControl.Vehicle;
            return car;
        }

        [Fact]
        public void VehicleDrivesOnUpAndBrakesOnDown()
        {
            Vehicle car = Car();
            float driving = 0;
            // The velocity is sampled at 900 ms, just before Up is let go and Down pressed, so
            // driving holds the speed reached after 800 ms of throttle.
            Play(1600, Tuple.Create(100, (Action)(() => Key(Keys.Up, true))),
                Tuple.Create(900, (Action)(() => { driving = car.cMesh.phActor.LinearVelocity.Z; Key(Keys.Up, false); Key(Keys.Down, true); })));
            // Down is still held when Play returns; releasing it here keeps the static keyboard
            // state from carrying into other tests.
            Key(Keys.Down, false);
            // The actor's shapes number one more than the four tires.
            Assert.Equal(4, car.cMesh.phActor.Shapes.Count - 1);
            Assert.True(driving > 0.1f);
            // Braking must bring the forward velocity exactly to zero, while the car keeps more
            // than 0.1 of ground gained along Z.
            Assert.Equal(0f, car.cMesh.phActor.LinearVelocity.Z);
            Assert.True(car.cMesh.phActor.GlobalPose.M43 > 0.1f);
        }

        [Fact]
        public void VehicleMassAndSteerReachItsPhysics()
        {
            Vehicle car = Car();
            // Up goes down at 50 ms and is only released after both runs, so it stays held through
            // the second run as well.
            Play(700, Tuple.Create(50, (Action)(() => Key(Keys.Up, true))));
            float heavy = car.cMesh.phActor.LinearVelocity.Z;
            // Mass changes between runs, and the second run must pass twice the first run's speed,
            // so the new mass has to reach the PhysX actor.
            car.Mass = 500;
            // Left is pressed during the second run; afterwards Steer must read 1.
            Play(700, Tuple.Create(50, (Action)(() => Key(Keys.Left, true))));
            Key(Keys.Up, false);
            Key(Keys.Left, false);
            Assert.True(car.cMesh.phActor.LinearVelocity.Z > 2 * heavy);
            Assert.Equal(1f, car.Steer);

            // Steer runs from the right turn rotation to the left one, whichever is larger.
            Vehicle other = new Vehicle(engine) { LeftTurnRotationY = -0.2f, RightTurnRotationY = 0.4f, Steer = -1 };
            // With Steer -1 the wheel angle is the right turn rotation, 0.4; with Steer 1 it is
            // the left one, -0.2.
            Assert.Equal(0.4f, other.SteerPos, 4);
            other.Steer = 1;
            Assert.Equal(-0.2f, other.SteerPos, 4);
        }

        [Fact]
        public void CameraMovesWhileAnArrowKeyIsDown()
        {
            // OnKeyDown and OnKeyUp are protected, so they are reached by reflection and fed
            // WinForms key events. Key sets the XNA state separately, and the test drives both.
            MethodInfo keyDown = typeof(TurboEngineControl).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo keyUp = typeof(TurboEngineControl).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance);
            Vector3 start = engine.DefaultCameraPosition;
            // Keys stored through the index setter take the place of those they replace.
            TurboEngine.Engine.Keyboard.TKeybKeysCollection keys = engine.pKeyb.pMonitorKeys;
            // Only entries that already monitor Up are touched, so the collection keeps its count.
            for (int i = 0; i < keys.Count; i++)
                if (keys[i].Key == Keys.Up)
                    keys[i] = new TurboEngine.Engine.Keyboard.TKeybKey(Keys.Up);
            Key(Keys.Up, true);
            keyDown.Invoke(control, new object[] { new KeyEventArgs(System.Windows.Forms.Keys.Up) });
            // The message loop runs for 300 ms while Up is held, so the control's updates can move
            // the camera.
            Pump(300);
            Key(Keys.Up, false);
            keyUp.Invoke(control, new object[] { new KeyEventArgs(System.Windows.Forms.Keys.Up) });
            // Recorded right after the release. Another 200 ms of messages must leave it
            // unchanged, which shows the motion stops with the key.
            Vector3 moved = engine.DefaultCameraPosition;
            Pump(200);
            Assert.True(moved.Z < start.Z - 0.5f);
            Assert.Equal(moved, engine.DefaultCameraPosition);
        }

        /// <summary>
        /// Spins Application.DoEvents with 5 ms sleeps until the wall-clock deadline, so UI-thread
        /// timers and paints get processed. With zero or less it returns at once.
        /// </summary>
        static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        [Fact]
        public void CameraFieldOfViewReachesItsProjection()
        {
            Matrix before = engine.defaultCam.pProjMatrix;
            engine.defaultCam.FOV = 90;
            // For a 90° field of view the perspective Y scale is 1 / tan(45°) = 1, so setting FOV
            // must rebuild pProjMatrix at once. The NotEqual check shows the default field
            // differed.
            Assert.Equal(1f, engine.defaultCam.pProjMatrix.M22, 4);
            Assert.NotEqual(before.M22, engine.defaultCam.pProjMatrix.M22);
        }

        [Fact]
        public void LoadedGravityAndGroundPlaneReachPhysX()
        {
            // Gravity and the disabled ground plane are set before saving, so the loaded scene
            // must carry both into its PhysX scene. With no ground plane, the box falls below 0
            // within 1200 ms.
            scene.Gravity = new Vector3(0, -10, 0);
            scene.GroundPlaneEnabled = false;
            Mesh box = Box(scene, "Box", new Vector3(0, 3, 0));
            box.UsePhysX = true;
            engine.SaveComposition(File("falling.xml"));
            engine.LoadComposition(File("falling.xml"));
            // LoadComposition replaces the scenes, so the loaded scene is fetched again instead of
            // reusing scene.
            Scene loaded = (Scene)engine.Scenes[0];
            Assert.Equal(new Vector3(0, -10, 0), (Vector3)loaded.phScene.Gravity);
            Play(1200);
            Assert.True(((Mesh)loaded.Children[0]).convMesh.phActor.GlobalPose.M42 < 0);
        }

        [Fact]
        public void NestedTransformsComposeChildThenParent()
        {
            Container turned = new Container(engine);
            turned.Rotation = new Vector3(0, 0.5f, 0);
            scene.Children.Add(turned);
            Container moved = new Container(engine);
            moved.Translation = new Vector3(1, 0, 0);
            turned.Children.Add(moved);
            Mesh mesh = Box(moved, "Box", Vector3.Zero);
            // The origin is first moved by (1, 0, 0) and then turned with the parent, ending at
            // (0, 0, -1). The opposite order would turn the origin in place and leave X at 1.
            Vector3 at = Vector3.Transform(Vector3.Zero, mesh.pParentTransform);
            Assert.Equal(0f, at.X, 4);
            Assert.Equal(-1f, at.Z, 4);
        }

        [Fact]
        public unsafe void EnginePhysXCooksATriangleMeshFromEachModelPart()
        {
            // The path is relative to the output folder, which EngineHost made the working
            // directory.
            ContentManager content = new ContentManager { RootDirectory = "Content" };
            Model model = content.Load<Model>("Meshes/box");
            EnginePhysX physics = new EnginePhysX();
            physics.CreateActorFromMesh(model);
            // phModels is private, so it is read by reflection; a single entry means the box model
            // gave one cooked mesh.
            PhysXModelCollection models = (PhysXModelCollection)typeof(EnginePhysX).GetField("phModels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(physics);
            Assert.Single(models);
            Assert.Equal("", physics.GetLastErrorMessage());

            // A body of that mesh comes to rest on the ground plane on the box's bottom face.
            NxSceneDesc* sceneDesc = NativeMethods.NxSceneDesc_New();
            sceneDesc->gravity.y = -10;
            sceneDesc->groundPlane = 1;
            // The native scene is made from EnginePhysX.gPhysicsSDK, the static SDK object the
            // class exposes.
            NxScene* physicsScene = NativeMethods.NxPhysicsSDK_createScene(EnginePhysX.gPhysicsSDK, sceneDesc);
            NxActorDesc* actorDesc = NativeMethods.NxActorDesc_New();
            NxBodyDesc* body = NativeMethods.NxBodyDesc_New();
            body->mass = 1;
            actorDesc->body = body;
            actorDesc->globalPose.t.y = 3;
            // The cooked shape description is cast to its base type and pushed as the actor's only
            // shape.
            NativeMethods.NxActorDesc_pushShape(actorDesc, (NxShapeDesc*)models[0].meshShapeDesc);
            NxActor* actor = NativeMethods.NxScene_createActor(physicsScene, actorDesc);
            // 120 steps of 1/60 s give two seconds of simulated time for the drop from 3. The pose
            // is then read straight from the native actor.
            for (int i = 0; i < 120; i++)
                NativeMethods.NxScene_simulate(physicsScene, 1 / 60f);
            Assert.Equal(0.5f, NativeMethods.NxActor_getGlobalPose(actor).t.y);
        }
    }
}
