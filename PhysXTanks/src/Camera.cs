/*
 * Drives the game's view and projection matrices in two modes chosen by the debug flag. With debug
 * off, Update rebuilds the view every frame as a third-person camera trailing the tank, and the
 * input handlers return at once. With debug on, the camera flies freely: mouse movement sets yaw
 * and pitch, held W/A/S/D keys move the eye, and both handlers rebuild the view from the shared
 * newPosition, newForward and cameraRotation fields. Held-key movement is scaled by the frame time
 * that Update stores in elapsed, so the step is zero until Update has run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PhysXTanks.Input;

namespace PhysXTanks
{
    public class Camera : KeyboardListener, MouseListener
    {
        private GraphicsDevice device;
        private GameWindow window;
        private Matrix _view;
        private Matrix _projection;

        // Yaw can be described as a vehicle turning left or right along a horizontal plane.
        private float _cameraYaw;
        // Pitch can be described as a vehicle's nose going up or down along a vertical plane.
        private float _cameraPitch;

        private Game game;
        private bool debug;

        internal Camera(Game game, GraphicsDevice device, GameWindow window)
        {
            // IsActive in MouseMoved is read from the running game.
            this.game = game;
            this.device = device;
            this.window = window;
            // Starting eye at (0, 50, -80), looking at a point 5 units further along +Z, so the
            // camera starts level and facing +Z.
            this.View = Matrix.CreateLookAt(new Vector3(0, 50, -80), new Vector3(0, 50, -75), new Vector3(0, 1, 0));
            // 45 degree vertical field of view, with the aspect ratio taken from the current
            // viewport, a near plane of 0.5 and a far plane of 100000.
            this.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), device.Viewport.AspectRatio, 0.5f, 100000.0f);
            this.CenterCursor();

            // Registering with the singleton means this camera receives input callbacks from the
            // next InputManager.Update on; the manager's sets ignore a second registration of the
            // same camera.
            InputManager.Instace.AddKeyboardListener(this);
            InputManager.Instace.AddMouseListener(this);
        }

        public void Update(GameTime elapsedTime)
        {
            // Stored in seconds before the debug check so that free-fly movement in
            // KeyHoldedRunning always has the latest frame time, e.g. 16 ms gives 0.016.
            this.elapsed = (float)(elapsedTime.ElapsedGameTime.TotalMilliseconds / 1000.0);

            if (debug)
                return;

            // we implement 3rd person tracking camera (dinamically moving)

            Vector3 pos = new Vector3(0, 25, 80);
            // The fixed offset 25 up and 80 behind is rotated by the tank's orientation so the
            // camera stays behind the tank as it turns; with no rotation and the tank at (10, 0,
            // 0) the eye lands at (10, 25, 80).
            pos = Vector3.Transform(pos, Matrix.CreateFromQuaternion(Game1.TankOrientationQuat));
            pos = pos + Game1.TankPosition;

            // Looking straight at the tank's position keeps it centred on screen, and Vector3.Up
            // keeps the horizon level regardless of tank roll.
            this._view = Matrix.CreateLookAt(pos, Game1.TankPosition, Vector3.Up);
        }

        private void CenterCursor()
        {
            Mouse.SetPosition(window.ClientBounds.Width / 2, window.ClientBounds.Height / 2);
        }

        public Matrix View
        {
            get { return this._view; }
            set { this._view = value; }
        }

        public Matrix Projection
        {
            get { return this._projection; }
            set { this._projection = value; }
        }

        public Vector3 CameraTarget => this.cameraTarget;

        #region CameraRotation

        public float CameraYaw
        {
            get { return _cameraYaw; }
            set { _cameraYaw = value; }
        }

        public float CameraPitch
        {
            get { return _cameraPitch; }
            set { _cameraPitch = value; }
        }

        #endregion

        public void KeyPressed(Keys key)
        {
        }

        private Matrix cameraRotation;

        private Vector3 newPosition;
        private Vector3 newForward;
        private float elapsed;

        public void KeyPressedRunning(Keys key)
        {   
        }

        public void KeyHoldedRunning(Keys key)
        {
            if (!debug) return;
            Vector3 moveVector = Vector3.Zero;
            // The eye position is recovered from the current view, because the inverse of a view
            // matrix is the camera's world transform and its translation is the eye.
            Vector3 oldPosition = Matrix.Invert(View).Translation;

            switch (key)
            {
                case Keys.W:
                    // The base direction is rotated by the mouse-driven yaw and pitch, so W moves
                    // along the look direction; the factor 5 is cancelled by the normalisation
                    // below.
                    moveVector += Vector3.TransformNormal(Vector3.Forward, this.cameraRotation) * 5;
                    break;
                case Keys.S:
                    moveVector += Vector3.TransformNormal(Vector3.Backward, this.cameraRotation) * 5;
                    break;
                case Keys.A:
                    moveVector += Vector3.TransformNormal(Vector3.Left, this.cameraRotation) * 5;
                    break;
                case Keys.D:
                    moveVector += Vector3.TransformNormal(Vector3.Right, this.cameraRotation) * 5;
                    break;
            }


            const float CAMERA_MOVE_SPEED = 100.0f;

            // Speed is 100 units per second, so a 0.016 s frame moves 1.6 units; each held key
            // gets its own call, so W and D together take two such steps.
            float moveSpeed = CAMERA_MOVE_SPEED * this.elapsed;

            this.newPosition = oldPosition;

            // Keys other than W/A/S/D leave the vector at zero, and normalising a zero vector
            // would give NaN, so the eye is then left where it was.
            if (moveVector.LengthSquared() > 0)
            {
                newPosition += Vector3.Normalize(moveVector) * moveSpeed;
            }

            newForward = Vector3.TransformNormal(Vector3.Forward, this.cameraRotation);

            // The view is only replaced while the game is running, but the target below is kept up
            // to date in any state.
            if (CurrentState.Instance.GameState == GameState.Running)
                this._view = Matrix.CreateLookAt(newPosition, newPosition + this.newForward, Vector3.Up);

            // The target is the point one unit ahead of the eye along the look direction.
            this.cameraTarget = new Vector3(
                newPosition.X + newForward.X,
                newPosition.Y + newForward.Y,
                newPosition.Z + newForward.Z);
        }

        public void KeyPressedInMenu(Keys key)
        {

        }

        private Vector3 cameraTarget;

        /// <summary>
        /// Radians of rotation per pixel of cursor offset.
        /// </summary>
        private static readonly float MOUSE_SPEED = 0.0015f;

        public void MouseMoved(MouseState mouseState)
        {
            if (!debug) return;
            Vector2 mousePosition      = new Vector2(mouseState.X, mouseState.Y);
            Vector2 screenCenter       = new Vector2(window.ClientBounds.Width / 2, window.ClientBounds.Height / 2);
            // The offset is measured from the window centre because the cursor is put back there
            // after each accepted move; 100 pixels to the right gives 0.15 radians.
            Vector2 mouseDeltaPosition = mousePosition - screenCenter;
            Vector2 mouseMovement      = mouseDeltaPosition * MOUSE_SPEED;

            // Yaw and pitch only change while running with the window focused, so the cursor is
            // not captured when the game is in the background or in a menu.
            if (CurrentState.Instance.GameState == GameState.Running && game.IsActive)
            {
                this.CenterCursor();
                // Subtracting turns a move right or down into a turn right or a look down.
                this._cameraYaw -= mouseMovement.X;
                this._cameraPitch -= mouseMovement.Y;
            }

            this.cameraRotation = Matrix.CreateFromYawPitchRoll(this.CameraYaw, this.CameraPitch, 0);

            this.newForward = Vector3.TransformNormal(Vector3.Forward, this.cameraRotation);

            // The eye stays at newPosition as last set by KeyHoldedRunning, so looking around does
            // not move the camera.
            if (CurrentState.Instance.GameState == GameState.Running)
                this._view = Matrix.CreateLookAt(newPosition, newPosition + this.newForward, Vector3.Up);

            this.cameraTarget = new Vector3(
                newPosition.X + newForward.X,
                newPosition.Y + newForward.Y,
                newPosition.Z + newForward.Z);
        }

        public void MouseLeftButtonPressed()
        {

        }

        public void MouseRightButtonPressed()
        {

        }
    }
}
