/*
 * Tests the tank game's input routing, grid building, tank damage and a short run of the whole
 * game. Key and mouse events are raised by calling the protected Control handlers of the game
 * window's form through reflection. On Update, the InputManager singleton passes them to the
 * registered listeners according to the current game state. RecordingListener writes each callback
 * as a string so a test can compare calls in order. Both input tests remove their listeners at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PhysXTanks;
using PhysXTanks.Entities;
using PhysXTanks.Input;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace Tests.PhysXTanks
{
    /// <summary>
    /// Records what InputManager hands to its listeners.
    /// </summary>
    class RecordingListener : KeyboardListener, MouseListener
    {
        /// <summary>
        /// Each callback appends its name and argument, the mouse position as X,Y, so calls compare
        /// as plain strings in order.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public void KeyPressed(Keys key) { Calls.Add("KeyPressed " + key); }
        public void KeyPressedRunning(Keys key) { Calls.Add("KeyPressedRunning " + key); }
        public void KeyHoldedRunning(Keys key) { Calls.Add("KeyHoldedRunning " + key); }
        public void KeyPressedInMenu(Keys key) { Calls.Add("KeyPressedInMenu " + key); }
        public void MouseMoved(MouseState mouseState) { Calls.Add("MouseMoved " + mouseState.X + "," + mouseState.Y); }
        public void MouseLeftButtonPressed() { Calls.Add("MouseLeftButtonPressed"); }
        public void MouseRightButtonPressed() { Calls.Add("MouseRightButtonPressed"); }
    }

    public class GameTests
    {
        // Raises a window event the way the window does when the user presses a key or moves the mouse.
        static void Raise(GameWindow window, string method, EventArgs e)
        {
            // The game window's handle belongs to a Windows Forms form, which Control.FromHandle
            // returns.
            Form form = (Form)Control.FromHandle(window.Handle);
            // OnKeyDown and the other handlers are protected on Control, so they are reached
            // through reflection with NonPublic and Instance flags.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { e });
        }

        [Fact]
        public void TankFallsOntoTheGridTheCameraFollowsAndKeysReachListeners()
        {
            RecordingListener listener = new RecordingListener();
            // InputManager is one shared instance, so the listener is removed once the game has
            // ended.
            InputManager.Instace.AddKeyboardListener(listener);
            List<float> heights = new List<float>();
            Matrix view = new Matrix();
            using (Game1 game = new Game1())
            {
                // Windows Forms timer ticks arrive through the message loop that game.Run drives,
                // so the callback runs between frames.
                Timer timer = new Timer { Interval = 20 };
                int pressedAt = 0;
                timer.Tick += delegate
                {
                    heights.Add(Game1.TankPosition.Y);
                    // W is pressed once the tank is within 0.001 of height 1, or after 500 ticks
                    // if it never gets there; pressedAt then becomes nonzero, so this happens
                    // once.
                    if (pressedAt == 0 && (Math.Abs(Game1.TankPosition.Y - 1) < 0.001 || heights.Count > 500))
                    {
                        Raise(game.Window, "OnKeyDown", new KeyEventArgs(System.Windows.Forms.Keys.W));
                        pressedAt = heights.Count;
                    }
                    // Ten ticks later W is released, the camera's view is kept and the game is
                    // told to exit, which ends Run.
                    if (pressedAt > 0 && heights.Count == pressedAt + 10)
                    {
                        Raise(game.Window, "OnKeyUp", new KeyEventArgs(System.Windows.Forms.Keys.W));
                        view = game.camera.View;
                        game.Exit();
                    }
                };
                timer.Start();
                game.Run();
                timer.Dispose();
            }
            InputManager.Instace.RemoveKeyboardListener(listener);

            // The sixth sample is below 10 and the 21st lower still, so the tank was falling.
            Assert.True(heights[5] < 10 && heights[20] < heights[5]);
            Assert.Equal(1, Game1.TankPosition.Y, 2);
            Assert.Equal(50, Game1.TankPosition.X, 2);
            // In view space the tank lies on the camera's axis at a distance of sqrt(25*25 +
            // 80*80), about 83.82; XNA view space looks along -z, so Z is negative.
            Vector3 tankInView = Vector3.Transform(Game1.TankPosition, view);
            Assert.Equal(0, tankInView.X, 2);
            Assert.Equal(0, tankInView.Y, 2);
            Assert.Equal(-Math.Sqrt(25 * 25 + 80 * 80), tankInView.Z, 2);
            // W pressed while running shows up both as a new press and as a held key.
            Assert.Contains("KeyPressedRunning W", listener.Calls);
            Assert.Contains("KeyHoldedRunning W", listener.Calls);
        }

        [Fact]
        public void InputGoesToListenersByGameState()
        {
            RecordingListener listener = new RecordingListener();
            InputManager.Instace.Update();
            InputManager.Instace.AddKeyboardListener(listener);
            InputManager.Instace.AddMouseListener(listener);
            // A plain Game supplies a window to raise events on; it is never run.
            GameWindow window = new Game().Window;
            try
            {
                CurrentState.Instance.GameState = GameState.InMenu;
                Raise(window, "OnKeyDown", new KeyEventArgs(System.Windows.Forms.Keys.W));
                Raise(window, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                InputManager.Instace.Update();
                Raise(window, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                InputManager.Instace.Update();
                // In the menu, W gives KeyPressedInMenu and then KeyPressed on the first Update,
                // while the left click over two Updates adds no call.
                Assert.Equal(new[] { "KeyPressedInMenu W", "KeyPressed W" }, listener.Calls);

                listener.Calls.Clear();
                CurrentState.Instance.GameState = GameState.Running;
                Raise(window, "OnKeyDown", new KeyEventArgs(System.Windows.Forms.Keys.A));
                Raise(window, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                Raise(window, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 20, 0));
                InputManager.Instace.Update();
                // While running, W still down from the menu part is reported as held, and the new
                // A as KeyPressedRunning; the right click and the move come next, and KeyPressed A
                // comes last.
                Assert.Equal(new[] { "KeyHoldedRunning W", "KeyPressedRunning A", "MouseRightButtonPressed",
                    "MouseMoved 10,20", "KeyPressed A" }, listener.Calls);
            }
            finally
            {
                // Releasing W, A and the right button and updating leaves the shared InputManager
                // with nothing pressed for later tests.
                Raise(window, "OnKeyUp", new KeyEventArgs(System.Windows.Forms.Keys.W));
                Raise(window, "OnKeyUp", new KeyEventArgs(System.Windows.Forms.Keys.A));
                Raise(window, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                InputManager.Instace.Update();
                InputManager.Instace.RemoveKeyboardListener(listener);
                InputManager.Instace.RemoveMouseListener(listener);
            }
        }

        [Fact]
        public void GridHasAPointPerCornerAndTwoTrianglesPerCell()
        {
            // Two cells along x and three along z give 3 by 4 corner points, stored with 3 per
            // row, so index 2*3 + 1 = 7 is x = 1, z = 2.
            VertexGrid grid = VertexGrid.CreateGrid(2, 3);
            Assert.Equal(12, grid.Points.Length);
            Assert.Equal(new Vector3(1, 0, 2), grid.Points[2 * 3 + 1]);
            // Six cells of two triangles with three indices each make 36.
            Assert.Equal(36, grid.Indices.Length);
            // A cell with lower corner a gives (a, a+1, a+3) and (a+3, a+1, a+4); the first cell
            // has a = 0, and the last, from index 30, has a = 7.
            Assert.Equal(new[] { 0, 1, 3, 3, 1, 4 }, grid.Indices.Take(6));
            Assert.Equal(new[] { 7, 8, 10, 10, 8, 11 }, grid.Indices.Skip(30));
        }

        [Fact]
        public void HitLowersHitPointsUntilDeath()
        {
            Tank tank = new Tank(new Vector3(1, 2, 3));
            // Hit subtracts its damage with no floor at zero: 100 - 30 = 70, then 70 - 80 - 10 =
            // -10.
            tank.Hit(30);
            Assert.Equal(70, tank.HitPoints);
            tank.Hit(80);
            tank.Hit(10);
            Assert.Equal(-10, tank.HitPoints);
        }
    }
}
