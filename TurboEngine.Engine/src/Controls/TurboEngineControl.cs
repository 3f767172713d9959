/*
 * Hosts a TEngine inside a Windows Forms control and lets the arrow keys drive its default camera.
 * A key press enables a 25 ms timer. On each tick the engine is updated, the seven monitored keys
 * report changes through KeyChanged into boolean flags, and those flags move or turn the camera
 * while KeyboardControl is Camera. Releasing keys stops the timer once no monitored key is down.
 * The engine is created in the constructor but only initialized by InitializeEngine or, when
 * AutoInit is set outside the designer, on control creation. Resizing, painting and colour changes
 * are passed on to it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using TurboEngine.Engine.Objects.Transform;
using TurboEngine.Engine.Utils;



namespace TurboEngine.Engine.Controls
{
    public class TurboEngineControl : UserControl
    {
        Timer pKeybTimer = new Timer();

        /// <summary>
        /// At 25 ms the timer ticks about 40 times a second; it stays off until a key goes down.
        /// </summary>
        public TurboEngineControl()
        {
            //Configure keyb control timer
            pKeybTimer.Interval = 25;
            pKeybTimer.Tick += new EventHandler(pKeybTimer_Tick);

            //Set control styles
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Selectable, true);
            this.UpdateStyles();
            //Initialize engine
            eng = new TEngine();
            base.BackColor = System.Drawing.Color.DarkGray;
            eng.BackgroundColor = Conv.ColorToXnaColor(BackColor);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            pKeybTimer.Dispose();
            if (eng != null)
            {
                eng.Dispose();
                eng = null;
            }
        }

        void pKeybTimer_Tick(object sender, EventArgs e)
        {

            eng.Update();

            // Without Ctrl, Up and Down move forward and back, and Left and Right turn. With Ctrl,
            // Up and Down move vertically and Left and Right strafe. With Ctrl and Shift both
            // held, Up and Down do nothing. Each tick moves 0.25, so holding Up for one second,
            // about 40 ticks, moves the camera 10 units forward.
            if (eng.KeyboardControl == Utils.EngineKeyboardControl.Camera)
            {
                if (leftCtrlDown)
                {
                    if (!leftShiftDown)
                    {
                        if (upDown) eng.defaultCam.MoveUp(0.25f);
                        if (downDown) eng.defaultCam.MoveUp(-0.25f);
                    }
                }
                else
                {
                    if (upDown) eng.defaultCam.MoveForward(0.25f);
                    if (downDown) eng.defaultCam.MoveForward(-0.25f);
                }
                if (leftCtrlDown)
                {
                    if (leftDown) eng.defaultCam.MoveLeft(0.25f);
                    if (rightDown) eng.defaultCam.MoveRight(0.25f);
                }
                else
                {
                    if (leftDown) eng.defaultCam.RotateLeft(2);
                    if (rightDown) eng.defaultCam.RotateRight(2);
                }
                

                eng.OnChangeRender();
            }
        }
        /// <summary>
        /// Set only by pKeyb_KeyChanged and read by the timer tick.
        /// </summary>
        bool upDown = false, downDown = false, leftDown = false, rightDown = false, leftAltDown = false, leftCtrlDown = false, leftShiftDown = false;
        public void AnimationReset()
        {
            eng.AnimationReset();
        }
        
        private void pKeyb_KeyChanged(object sender, Keyboard.TKeybKeyEventArgs e)
        {
            // Each monitored key updates its own flag; a key not matched here is ignored.
            if (e.Key.pKey == Microsoft.Xna.Framework.Input.Keys.Up) upDown = e.Key.pPressed;
            if (e.Key.pKey == Microsoft.Xna.Framework.Input.Keys.Down) downDown = e.Key.pPressed;
            if (e.Key.pKey == Microsoft.Xna.Framework.Input.Keys.Left) leftDown = e.Key.pPressed;
            if (e.Key.pKey == Microsoft.Xna.Framework.Input.Keys.Right) rightDown = e.Key.pPressed;
            if (e.Key.pKey == Microsoft.Xna.Framework.Input.Keys.LeftAlt) leftAltDown = e.Key.pPressed;
            if (e.Key.pKey == Microsoft.Xna.Framework.Input.Keys.LeftControl) leftCtrlDown = e.Key.pPressed;
            if (e.Key.pKey == Microsoft.Xna.Framework.Input.Keys.LeftShift) leftShiftDown = e.Key.pPressed;
   
        }

        /// <summary>
        /// The arrow keys move the camera, so they come to the control rather than moving the focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        /// <summary>
        /// Initializes the TEngine object of the control.
        /// </summary>
        public void InitializeEngine()
        {
            // Registers the keys the tick handler reads. Once added, the collection binds each key
            // to pKeyb, so their state changes raise KeyChanged and reach pKeyb_KeyChanged.
            eng.Initialize(Handle);
            eng.pKeyb.pMonitorKeys.Add(new Keyboard.TKeybKey(Microsoft.Xna.Framework.Input.Keys.Up));
            eng.pKeyb.pMonitorKeys.Add(new Keyboard.TKeybKey(Microsoft.Xna.Framework.Input.Keys.Down));
            eng.pKeyb.pMonitorKeys.Add(new Keyboard.TKeybKey(Microsoft.Xna.Framework.Input.Keys.Left));
            eng.pKeyb.pMonitorKeys.Add(new Keyboard.TKeybKey(Microsoft.Xna.Framework.Input.Keys.Right));
            eng.pKeyb.pMonitorKeys.Add(new Keyboard.TKeybKey(Microsoft.Xna.Framework.Input.Keys.LeftAlt));
            eng.pKeyb.pMonitorKeys.Add(new Keyboard.TKeybKey(Microsoft.Xna.Framework.Input.Keys.LeftControl));
            eng.pKeyb.pMonitorKeys.Add(new Keyboard.TKeybKey(Microsoft.Xna.Framework.Input.Keys.LeftShift));
            eng.pKeyb.KeyChanged += new Keyboard.TKeybKeyEventHandler(pKeyb_KeyChanged);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The backbuffer is kept at the control's size after every resize.
            eng.SetBackbufferSize(this.Size);
            eng.OnChangeRender();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            eng.Update();
            // Any key down starts the timer; this is the only place that enables it.
            pKeybTimer.Enabled = true;
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            eng.Update();
            // Checks only monitored keys, so the timer stops once none of the seven is held; an
            // empty set counts as all unpressed.
            if (eng.pKeyb.AllUnpressed())
            {
                pKeybTimer.Enabled = false;
            }
        }
        
       
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // The non-short-circuit & still evaluates both operands. This path calls Initialize
            // only and adds no monitored keys and no KeyChanged handler, unlike InitializeEngine.
            if (!DesignMode & pAutoInit) eng.Initialize(Handle);

        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            eng.Render();
        }

        [Browsable(false)]
        public EngineKeyboardControl KeyboardControl
        {
            get
            {
                return eng.KeyboardControl;
            }
            set
            {
                eng.KeyboardControl = value;
            }

        }

        bool pAutoInit = false;
        [Category("Behavior")]
        public bool AutoInit
        {
            get { return pAutoInit; }
            set { pAutoInit = value; }
        }

        private TEngine eng;

        public bool AnimationRunning
        {
            get
            {
                return eng.AnimationRunning;
            }
            set
            {
                // Start or stop is called only when the requested state differs from the engine's
                // current one, so setting the same value twice does nothing.
                if (eng.AnimationRunning != value)
                {
                    if (value == true)
                    {
                        eng.AnimationStart();
                    }
                    else
                    {
                        eng.AnimationStop();
                    }
                }
            }
        }

        [Browsable(false)]
        public TEngine Engine
        {
            get
            {
                return eng;
            }
        }

        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                // The engine's background colour is kept in step with the control's.
                eng.BackgroundColor = Conv.ColorToXnaColor(BackColor);
            }
        }
    }
    
}
