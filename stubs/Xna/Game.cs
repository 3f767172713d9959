// Stand-in for the XNA Framework 3.1 game loop: Game.Run opens a WinForms window, calls Initialize (which loads
// content) once, then Update and Draw at a fixed step until Exit or the window closes. Keys and the mouse of that
// window feed Keyboard.GetState and Mouse.GetState. The graphics device is a plain stand-in that draws nothing.
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        internal GameTime(TimeSpan elapsedGameTime) { ElapsedGameTime = ElapsedRealTime = elapsedGameTime; }

        /// <summary>
        /// Only the elapsed times are kept here, and totalRealTime and totalGameTime are dropped.
        /// XNA's GameTime also exposes them as TotalRealTime and TotalGameTime.
        /// </summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            ElapsedRealTime = elapsedRealTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
    }

    public class GameWindow
    {
        internal readonly Form Form = new Form();

        internal GameWindow()
        {
            Form.ClientSize = new System.Drawing.Size(800, 600);
            Form.KeyPreview = true;
            Form.KeyDown += delegate(object s, KeyEventArgs e) { Keyboard.Press((Keys)e.KeyCode, true); };
            Form.KeyUp += delegate(object s, KeyEventArgs e) { Keyboard.Press((Keys)e.KeyCode, false); };
            Form.MouseMove += delegate(object s, MouseEventArgs e) { Mouse.Move(e.X, e.Y); };
            Form.MouseDown += delegate(object s, MouseEventArgs e) { Mouse.Button(e.Button, ButtonState.Pressed); };
            Form.MouseUp += delegate(object s, MouseEventArgs e) { Mouse.Button(e.Button, ButtonState.Released); };
        }

        public IntPtr Handle { get { return Form.Handle; } }

        public Rectangle ClientBounds
        {
            get
            {
                System.Drawing.Rectangle r = Form.RectangleToScreen(Form.ClientRectangle);
                return new Rectangle(r.X, r.Y, r.Width, r.Height);
            }
        }
    }

    public class GraphicsDeviceInformation
    {
        public PresentationParameters PresentationParameters = new PresentationParameters();
        public DeviceType DeviceType { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        internal PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation information) { GraphicsDeviceInformation = information; }

        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }

    public class GraphicsDeviceManager
    {
        private readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.graphicsDeviceManager = this;
        }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;
        public event EventHandler DeviceCreated;
        public event EventHandler DeviceReset;

        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Run sizes the device from the window's client area without raising
        /// PreparingDeviceSettings or DeviceCreated. XNA's manager raises both when Run first
        /// creates the device.
        /// </summary>
        internal void CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice(game.Window.Form.ClientSize.Width, game.Window.Form.ClientSize.Height);
        }

        /// <summary>
        /// Lets the game prepare the device settings, creates the device from them and tells of it.
        /// </summary>
        public void ApplyChanges()
        {
            // Each call builds a new device from the back-buffer sizes the handler sets, or zero
            // if it sets none. XNA starts this information from the manager's preferred sizes and
            // resets the existing device where it can.
            GraphicsDeviceInformation information = new GraphicsDeviceInformation();
            if (PreparingDeviceSettings != null)
                PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(information));
            PresentationParameters p = information.PresentationParameters;
            GraphicsDevice = new GraphicsDevice(p.BackBufferWidth, p.BackBufferHeight);
            GraphicsDevice.reset = delegate { if (DeviceReset != null) DeviceReset(this, EventArgs.Empty); };
            if (DeviceCreated != null)
                DeviceCreated(this, EventArgs.Empty);
        }
    }

    public class GameComponentCollection : System.Collections.ObjectModel.Collection<object> { }
    public class GameServiceContainer { }

    /// <summary>
    /// A component that the game draws; the stand-in game keeps no components, so nothing calls it.
    /// </summary>
    public class DrawableGameComponent
    {
        public DrawableGameComponent(Game game) { Game = game; }

        public Game Game { get; private set; }
        public virtual void Initialize() { }
        public virtual void Draw(GameTime gameTime) { }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsDeviceManager;
        private GameWindow window;
        private Timer timer;

        public Game()
        {
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            Content = new Content.ContentManager();
            Components = new GameComponentCollection();
            Services = new GameServiceContainer();
            // The keyboard state follows the key messages from the start, as XNA's does.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Keyboard).TypeHandle);
        }

        public TimeSpan TargetElapsedTime { get; set; }
        /// <summary>
        /// InactiveSleepTime and IsMouseVisible are only stored here. In XNA a false
        /// IsMouseVisible, which is the default, hides the cursor over the window.
        /// </summary>
        public TimeSpan InactiveSleepTime { get; set; }
        public bool IsMouseVisible { get; set; }
        /// <summary>
        /// IsFixedTimeStep is ignored: Run always ticks on a WinForms timer at TargetElapsedTime.
        /// XNA with this set to false updates once per frame with the measured time.
        /// </summary>
        public bool IsFixedTimeStep { get; set; }
        public Content.ContentManager Content { get; set; }
        public GameComponentCollection Components { get; private set; }
        public GameServiceContainer Services { get; private set; }

        public GameWindow Window
        {
            get
            {
                if (window == null)
                    window = new GameWindow();
                return window;
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; }
        }

        /// <summary>
        /// True while this game runs and its window has the focus.
        /// </summary>
        public bool IsActive
        {
            get { return timer != null && window.Form.ContainsFocus; }
        }

        public void Run()
        {
            Form form = Window.Form;
            Mouse.window = form;
            if (graphicsDeviceManager != null)
                graphicsDeviceManager.CreateDevice();
            form.Show();
            Initialize();
            timer = new Timer();
            timer.Interval = Math.Max(1, (int)TargetElapsedTime.TotalMilliseconds);
            timer.Tick += delegate { Tick(); };
            timer.Start();
            Application.Run(form);
            timer.Dispose();
            timer = null;
            UnloadContent();
        }

        private void Tick()
        {
            // Both elapsed times equal TargetElapsedTime whatever time really passed. XNA measures
            // ElapsedRealTime, and under a fixed step it calls Update several times before one
            // Draw when it falls behind.
            GameTime gameTime = new GameTime(TargetElapsedTime);
            Update(gameTime);
            if (timer != null && !window.Form.IsDisposed)
                Draw(gameTime);
        }

        public void Exit()
        {
            if (window != null)
                window.Form.Close();
        }

        protected virtual void Initialize() { LoadContent(); }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && window != null)
                window.Form.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{

    public struct Viewport
    {
        public int Width, Height;

        public float AspectRatio { get { return Height == 0 ? 0 : (float)Width / Height; } }
    }


}

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }
    public enum Buttons { A = 4096, B = 8192 }

    /// <summary>
    /// XNA key codes; they are the Windows virtual-key codes, as WinForms' Keys are.
    /// </summary>
    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32,
        Left = 37, Up = 38, Right = 39, Down = 40,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftShift = 160, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    public struct KeyboardState
    {
        private readonly Keys[] pressed;

        public KeyboardState(params Keys[] keys) { pressed = (Keys[])keys.Clone(); }

        public Keys[] GetPressedKeys() { return pressed == null ? new Keys[0] : (Keys[])pressed.Clone(); }

        public bool IsKeyDown(Keys key) { return pressed != null && Array.IndexOf(pressed, key) >= 0; }

        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    /// <summary>
    /// The state of the keys as the application's key messages tell it, whichever control has the focus; Ctrl, Shift
    /// and Alt count as their left keys.
    /// </summary>
    public static class Keyboard
    {
        private static readonly System.Collections.Generic.List<Keys> down = new System.Collections.Generic.List<Keys>();

        private class KeyMessages : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == 0x100 || m.Msg == 0x104 || m.Msg == 0x101 || m.Msg == 0x105)
                {
                    System.Windows.Forms.Keys key = (System.Windows.Forms.Keys)((int)m.WParam.ToInt64() & 0xffff);
                    Keys k = key == System.Windows.Forms.Keys.ControlKey ? Keys.LeftControl : key == System.Windows.Forms.Keys.ShiftKey ? Keys.LeftShift
                        : key == System.Windows.Forms.Keys.Menu ? Keys.LeftAlt : (Keys)key;
                    Press(k, m.Msg == 0x100 || m.Msg == 0x104);
                }
                return false;
            }
        }

        static Keyboard() { Application.AddMessageFilter(new KeyMessages()); }

        internal static void Press(Keys key, bool isDown)
        {
            down.Remove(key);
            if (isDown)
                down.Add(key);
        }

        public static KeyboardState GetState() { return new KeyboardState(down.ToArray()); }
    }

    public struct MouseState
    {
        public MouseState(int x, int y, ButtonState leftButton, ButtonState rightButton) : this()
        {
            X = x;
            Y = y;
            LeftButton = leftButton;
            RightButton = rightButton;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState RightButton { get; private set; }
    }

    public static class Mouse
    {
        internal static Form window;
        private static MouseState state;

        internal static void Move(int x, int y) { state = new MouseState(x, y, state.LeftButton, state.RightButton); }

        /// <summary>
        /// Only the left and right buttons are kept. XNA's MouseState also reports the middle and X
        /// buttons and the scroll wheel.
        /// </summary>
        internal static void Button(MouseButtons button, ButtonState s)
        {
            state = new MouseState(state.X, state.Y, button == MouseButtons.Left ? s : state.LeftButton,
                button == MouseButtons.Right ? s : state.RightButton);
        }

        public static MouseState GetState() { return state; }

        public static void SetPosition(int x, int y)
        {
            if (window != null)
                Cursor.Position = window.PointToScreen(new System.Drawing.Point(x, y));
            Move(x, y);
        }
    }
}


