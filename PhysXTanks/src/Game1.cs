/*
 * Builds a PhysX world for a tank and steps it once per frame. LoadContent makes a 100 by 100
 * vertex grid and a tank, then a core and a scene with gravity of 9.81 pointing down Y. It cooks
 * the grid into a triangle mesh for a ground actor and a box into a convex mesh for a tank actor
 * that has a body. Each Update advances the scene by the frame's elapsed time, waits for the
 * rigid-body results, and copies the actor's pose into the tank and into the static fields before
 * the camera updates.
 */
using System.IO;
using GalreNia.PhysX;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PhysXTanks.Entities;
using PhysXTanks.Input;

namespace PhysXTanks
{
    /// <summary>
    /// The game: a tank dropped onto the grid-shaped ground under PhysX, followed by the chase camera.
    /// </summary>
    public class Game1 : Game
    {
        public static string[] Parameters;
        /// <summary>
        /// Rewritten on every Update from the tank actor's pose, so other code can read it without
        /// a Game1 reference.
        /// </summary>
        public static Vector3 TankPosition;
        /// <summary>
        /// Starts as Identity, so a read before the first Update gets no rotation.
        /// </summary>
        public static Quaternion TankOrientationQuat = Quaternion.Identity;

        private GraphicsDeviceManager graphics;
        internal Camera camera;
        private VertexGrid grid;
        private Tank tank;
        private Core core;
        private Scene scene;
        private Actor tankActor;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
        }

        protected override void LoadContent()
        {
            camera = new Camera(this, GraphicsDevice, Window);
            CurrentState.Instance.GameState = GameState.Running;
            // Must exist before CookGround runs, because its points and indices become the ground
            // mesh.
            grid = VertexGrid.CreateGrid(100, 100);
            tank = new Tank(new Vector3(50, 10, 50));

            UserOutput output = new UserOutput();
            core = new Core(new CoreDescription(), output);
            scene = core.CreateScene(new SceneDescription { Gravity = new Vector3(0, -9.81f, 0) });
            // Cooking is opened here and closed at the end of this method, so both meshes are
            // cooked inside that window.
            Cooking.InitializeCooking(output);

            ActorDescription groundDescription = new ActorDescription();
            groundDescription.Shapes.Add(new TriangleMeshShapeDescription { TriangleMesh = core.CreateTriangleMesh(CookGround()) });
            // The returned actor is not kept here, but Scene keeps it in its own list and releases
            // it with the scene.
            scene.CreateActor(groundDescription);

            ActorDescription tankDescription = new ActorDescription { BodyDescription = new BodyDescription(10) };
            tankDescription.Shapes.Add(new ConvexShapeDescription(core.CreateConvexMesh(CookHull())));
            tankActor = scene.CreateActor(tankDescription);
            // The hull's points are centred on the actor's origin, so this pose puts the box at
            // the tank's start.
            tankActor.GlobalPose = Matrix.CreateTranslation(tank.Position);
            Cooking.CloseCooking();
        }

        private Stream CookGround()
        {
            TriangleMeshDescription description = new TriangleMeshDescription();
            description.VertexCount = grid.Points.Length;
            // Each triangle takes three indices, so for example 600 indices make 200 triangles.
            description.TriangleCount = grid.Indices.Length / 3;
            description.AllocateVertices<Vector3>(grid.Points.Length).SetData(grid.Points);
            description.AllocateTriangles<int>(grid.Indices.Length).SetData(grid.Indices);
            MemoryStream stream = new MemoryStream();
            Cooking.CookTriangleMesh(description, stream);
            // Rewinds the stream so that CreateTriangleMesh reads the cooked data from its start
            // rather than from its end.
            stream.Position = 0;
            return stream;
        }

        // The hull is a box 4 wide, 2 high and 6 long around the tank's position.
        private Stream CookHull()
        {
            ConvexMeshDescription description = new ConvexMeshDescription { PointCount = 8, Flags = ConvexFlag.ComputeConvex };
            PhysXStream points = description.AllocatePoints<Vector3>(8);
            // Bits 0, 1 and 2 of i pick the sign of x, y and z. For example, i = 5 (binary 101)
            // gives (2, -1, 3), so the eight values of i give all eight corners.
            for (int i = 0; i < 8; i++)
                points.Write(new Vector3((i & 1) == 0 ? -2 : 2, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -3 : 3));
            MemoryStream stream = new MemoryStream();
            Cooking.CookConvexMesh(description, stream);
            stream.Position = 0;
            return stream;
        }

        protected override void Update(GameTime gameTime)
        {
            InputManager.Instace.Update();

            scene.Simulate((float)gameTime.ElapsedGameTime.TotalSeconds);
            // Passing true blocks until the rigid bodies are done, so the pose read on the next
            // line is already up to date.
            scene.FetchResults(SimulationStatus.RigidBodyFinished, true);
            tank.Pose = tankActor.GlobalPose;
            tank.Position = tank.Pose.Translation;
            TankPosition = tank.Position;
            TankOrientationQuat = Quaternion.CreateFromRotationMatrix(tank.Pose);

            camera.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            base.Draw(gameTime);
        }

        protected override void UnloadContent()
        {
            // The scene goes first because Scene.Dispose releases itself through the core's
            // pointer.
            scene.Dispose();
            core.Dispose();
        }
    }
}
