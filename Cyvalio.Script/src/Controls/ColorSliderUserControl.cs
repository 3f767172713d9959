using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Cyvalio.Script.Utils;


namespace Cyvalio.Script.Controls
{
    /// <summary>
    /// Vertical hue column running red, magenta, blue, cyan, green, yellow and back to red, with a
    /// draggable horizontal marker. The colour under the marker is exposed as SelectedColor.
    /// </summary>
    public class ColorSliderUserControl : System.Windows.Forms.UserControl
    {
        #region Designer Required Stuff
        /// <remarks>
        /// Required designer variable.
        /// </remarks>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ColorSliderUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ColorSliderUserControl";
            this.Size = new System.Drawing.Size(40, 295);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The pens and bitmaps are created in field initialisers, so they exist for every
            // instance and are released here.
            if (disposing)
            {
                slPen.Dispose();
                slPenO.Dispose();
                pTrBitmapL.Dispose();
                pTrBitmapR.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        public ColorSliderUserControl()
        {
            // Size must be known before UpdateGeom runs. clRect and cblSize stay zero until the
            // first resize or geometry update.
            InitializeComponent();

            // Setting our styles
            //  AllPaintingInWMPaint => No Flicker (I hope)
            //  UserPaint            => We'll do our painting thank you
            //  ResizeRedraw         => Repaint on resize
            //  OptimizedDoubleBuffer=> Use Buffer
            this.SetStyle(
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.OptimizedDoubleBuffer, true);
            // Calls the needed method to force to redraw
            UpdateStyles();
            // Calculates the needed color slider geometry
            UpdateGeom();
        }


        #region Properties
        /// <summary>
        /// Gets or sets the border style of the color slider
        /// </summary>
        [Category("Appearance"), DefaultValue(Border3DStyle.Flat)]
        public Border3DStyle Border3DStyle
        {
            get { return pBorder3DStyle; }
            set
            {
                pBorder3DStyle = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the border style of the color slider
        /// </summary>
        [Category("Appearance"), DefaultValue(BorderStyle.None)]
        public BorderStyle BorderStyle
        {
            get { return pBorderStyle; }
            set
            {
                pBorderStyle = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the border style of the colors panel
        /// </summary>
        [Category("Appearance"), DefaultValue(Border3DStyle.Flat)]
        public Border3DStyle InnerBorder3DStyle
        {
            get { return pInnerBorder3DStyle; }
            set
            {
                pInnerBorder3DStyle = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the border style of the colors panel
        /// </summary>
        [Category("Appearance"), DefaultValue(BorderStyle.None)]
        public BorderStyle InnerBorderStyle
        {
            get { return pInnerBorderStyle; }
            set
            {
                pInnerBorderStyle = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the slider box margin
        /// </summary>
        [Category("Appearance"), DefaultValue(2)]
        public int SliderPadding
        {
            get { return pPadding; }
            set
            {
                // The padding must stay below half the colour area's width and height, checked
                // against the current clRect. Values out of range are ignored without error.
                if ((value >= 0) && (value < (clRect.Width / 2.0f)) && (value < (clRect.Height / 2.0f)))
                {
                    pPadding = value;
                    UpdateGeom();
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the slider box in a [0, 1] range
        /// </summary>
        [Category("Behavior"), DefaultValue(0)]
        public float SliderPosition
        {
            //Inverted to respect other ColorPorcessor class
            get { return (1 - pSliderPos); }
            // The getter and setter both invert, so pSliderPos holds 1 - SliderPosition. A stored
            // 0 is the top of the column, and SliderPosition 1 maps there.
            set
            {
                // Inverted to respect other ColorPorcessor class
                float newSP = ColorTrans.Clamp1(1 - value);
                // Checking limits
                if (newSP >= 0 && newSP <= 1)
                {
                    // Are we modyfing the graph?
                    if (newSP != pSliderPos)
                    {
                        // Old slider rect for invalidation purposes
                        Rectangle oldRect = Rectangle.Truncate(slRect);
                        // Set new Position
                        pSliderPos = newSP;
                        // Recalculate geometry
                        UpdateGeom(true);
                        // Calculating invalidation rectangle
                        // From/To in clRect coordinates
                        if (slRect.Y < oldRect.Y)
                        {
                            // Moving up: the invalidation rectangle is stretched upward to the new
                            // top, so it covers both the old and new marker.
                            int diff = oldRect.Y - (int)slRect.Y;
                            oldRect.Y = (int)slRect.Y;
                            oldRect.Height += diff;
                        }
                        else
                            if (slRect.Y > oldRect.Y)
                            {
                                // Moving down: the old rectangle is stretched to the new bottom,
                                // covering both marker positions.
                                int diff = (int)slRect.Bottom - oldRect.Bottom;
                                oldRect.Height += diff;
                            }
                        // Adding small margin to top and bottom for painting
                        oldRect.Y -= 5;
                        // The triangles and marker line are drawn up to about 8 pixels around
                        // slRect.Y, so 5 pixels are added above and below to repaint them fully.
                        oldRect.Height += 10;
                        // Invalidating
                        Invalidate(oldRect);
                        // New color, taken on the marker line, pPadding below the slider's top
                        pSelectedColor =
                           GetColorFromPoint(Point.Truncate(new PointF(slRect.X, slRect.Y + pPadding)));
                        // Raising Event
                        RaiseColorChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Selected Color calculated by the slider
        /// </summary>
        public Color SelectedColor
        {
            // Starts as Red and changes only when SliderPosition actually moves. Red matches the
            // colour at the top of the column.
            get { return pSelectedColor; }
        }
        #endregion Properties

        #region Overriden Methods
        /// <summary>
        /// Resolves and Calculate Geom
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // Geometry is rebuilt on every resize. Painting and hit tests read clRect and slRect
            // without recomputing them.
            UpdateGeom();
            base.OnResize(e);
        }

        /// <summary>
        /// Resolves and Calculate Geom
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            UpdateGeom();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Paints the background
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            base.OnPaintBackground(pe);
        }

        /// <summary>
        /// Calculates the color area and the slider geometry
        /// </summary>
        private void UpdateGeom()
        {
            // Full update: the colour area, the band height and the marker rectangle.
            UpdateGeom(false);
        }

        /// <summary>
        /// Calculates the color area and the slider geometry,
        /// or only the slider geometry
        /// </summary>
        /// <param name="onlySlider"></param>
        private void UpdateGeom(bool onlySlider)
        {
            if (!onlySlider)
            {
                // Color area inside the padding
                clRect = new RectangleF(ClientRectangle.X + pPadding, ClientRectangle.Y + pPadding,
                    ClientRectangle.Width - pPadding * 2, ClientRectangle.Height - pPadding * 2);
                // Height of each of the 6 color intervals
                cblSize = clRect.Height / 6f;
                // The marker band is 2 * padding tall, centred on the position line. Example: a
                // 40x295 control with padding 2 gives clRect (2, 2, 36, 291) and cblSize 48.5.
                // Position 0 puts slRect at Y = 2 + 0 - 2 = 0, height 4.
                slRect = new RectangleF(ClientRectangle.X,
                    clRect.Y + (clRect.Height - 1) * pSliderPos - pPadding,
                    ClientRectangle.Width, pPadding * 2);
            }
            else
            {
                // Marker-only update for moves. It reuses the last clRect, so the control size
                // must not have changed since the last full update.
                slRect = new RectangleF(ClientRectangle.X,
                    clRect.Y + (clRect.Height - 1) * pSliderPos - pPadding,
                    ClientRectangle.Width - 1, pPadding * 2);
            }
        }

        /// <summary>
        /// Draws colors
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Cleaning
            e.Graphics.Clear(BackColor);
            #region Borders
            // Drawing Borders
            if (pBorderStyle == BorderStyle.Fixed3D)
            {
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, pBorder3DStyle);
            }
            else if (pBorderStyle == BorderStyle.FixedSingle)
            {
                e.Graphics.DrawRectangle(Pens.Black, ClientRectangle.X, ClientRectangle.Y,
                    ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            }
            #endregion

            Color c = Color.Black;
            // Brush
            Pen bPen = new Pen(c);
            // Drawing only what's in the clipping rectangle
            int first = 0;
            // By default every row of the colour area is drawn. A partial clip narrows the range
            // to the invalidated rows.
            int last = (int)clRect.Height;
            if (!e.ClipRectangle.Equals(ClientRectangle))
            {
                // first is in clRect coordinates, while last is the clip bottom in client
                // coordinates. Both are clamped to [0, clRect.Height] below.
                first = e.ClipRectangle.Y - (int)clRect.Y;
                last = e.ClipRectangle.Bottom;
            }
            if (last > clRect.Height)
                last = (int)clRect.Height;
            if (first < 0)
                first = 0;
            // For each Y pixel in the control
            // Calculates:
            //   the interval
            //   the position in the interval
            // Calculates the color 
            // Draws a line in the clRect control sub-client area

            for (int y = first; y < last; y++)
            {
                // Interval for the YLocation
                int interval =
                    (int)Math.Floor(y / (cblSize));
                // Y position within interval 
                int pos = (y - Convert.ToInt32(interval * cblSize));
                // Relative position in the interval
                float dPos = pos / cblSize;
                // Value to be set in the appropriate color variable
                int value = Convert.ToInt32(255 * dPos);
                // Rounding at a band edge can give a value just outside 0 to 255, so it is clamped
                // before building the colour.
                if (value < 0) value = 0;
                if (value > 255) value = 255;
                //c and interval compare
                // It's very simple
                // It starts from the "ending color"
                // and to the "starting color" adding the well-known 6 colors only 
                switch (interval)
                {
                    // Each band ramps one channel over cblSize rows. Example: with cblSize 48.5,
                    // row 97 is band 2, offset 0, value 0, giving (0, 0, 255) blue. Row 121 is
                    // offset 24, value 126, giving (0, 126, 255).
                    case 0: c = Color.FromArgb(255, 0, value);
                        break;
                    case 1: c = Color.FromArgb(255 - value, 0, 255);
                        break;
                    case 2: c = Color.FromArgb(0, value, 255);
                        break;
                    case 3: c = Color.FromArgb(0, 255, 255 - value);
                        break;
                    case 4: c = Color.FromArgb(value, 255, 0);
                        break;
                    case 5: c = Color.FromArgb(255, 255 - value, 0);
                        break;
                }
                // One pen is reused for every row and only its colour changes, so only one pen is
                // created per paint.
                bPen.Color = c;
                // drawing......!!
                e.Graphics.DrawLine(bPen,
                    clRect.X, clRect.Y + y,
                    clRect.Right, clRect.Y + y);
            }
            // cleaning
            bPen.Dispose();

            // Drawing Border for palette area
            if (pInnerBorderStyle == BorderStyle.Fixed3D)
            {
                ControlPaint.DrawBorder3D(e.Graphics, (int)clRect.X - 1, (int)clRect.Y - 1,
                    (int)clRect.Width + 2, (int)clRect.Height + 2, pInnerBorder3DStyle);
            }
            // Drawing Slider
            PointF slLeft = new PointF(clRect.X - 1, slRect.Y - 9 + pPadding + 1);
            // The right triangle is placed so that its own width plus 2 pixels ends at the area's
            // right edge.
            PointF slRight = new PointF(clRect.Right - pTrBitmapR.Width + 2, slLeft.Y);
            // Line above the slider
            e.Graphics.DrawRectangle(slPenO, clRect.X + 6, slLeft.Y + 7,
                clRect.Width - 8, 2f);

            // With padding 2, slLeft.Y is the marker line minus 8, so slLeft.Y + 8 lies exactly on
            // the line at clRect.Y + (Height - 1) * position.
            e.Graphics.DrawLine(slPen, clRect.X + 6, slLeft.Y + 8,
                clRect.Right - 8, slLeft.Y + 8);
            // Priting triangles
            e.Graphics.SetClip(clRect);
            // Clipping to clRect keeps the triangle bitmaps from painting over the border and
            // padding.
            e.Graphics.DrawImage(pTrBitmapL, slLeft);
            e.Graphics.DrawImage(pTrBitmapR, slRight);
            e.Graphics.ResetClip();
        }

        #endregion Overriden Methods

        #region Public Methods
        /// <summary>
        /// Returns a color from a point in the gradient column
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public Color GetColorFromPoint(Point pos)
        {
            // Points at or beyond the bottom of the area give band 6 or more, which no case
            // matches, so Color.Empty is returned there.
            Color c = Color.Empty;
            // the height of our color area is 6 * cblSize
            // We want a 0 based point value here to find it quickly
            int YLocation = Convert.ToInt32(pos.Y - clRect.Y);
            // Points above the area are treated as the first row, which gives red.
            if (YLocation < 0)
            {
                // If we're out of the control, forcing 0
                YLocation = 0;
            }
            // Up to the maximum,
            // We have to stop at the last pixel (clRect.Height)
            // calculating what interval to be used
            int interval =
                (int)Math.Floor(YLocation / (cblSize));
            // position in that interval
            int pos2 = (YLocation - Convert.ToInt32(interval * cblSize));
            // relative position in the interval
            float dPos = pos2 / cblSize;
            // getting the value for the appropriate color
            int value = Convert.ToInt32(255 * dPos);
            // Same clamp as in OnPaint, so the returned colour matches the painted row.
            if (value < 0) value = 0;
            if (value > 255) value = 255;
            //c and interval compare
            // Very Very Simple
            // Starting from the "ending color"
            // To the "starting color" adding the well-known 6 colors only 
            switch (interval)
            {
                case 0: c = Color.FromArgb(255, 0, value);
                    break;
                case 1: c = Color.FromArgb(255 - value, 0, 255);
                    break;
                case 2: c = Color.FromArgb(0, value, 255);
                    break;
                case 3: c = Color.FromArgb(0, 255, 255 - value);
                    break;
                case 4: c = Color.FromArgb(value, 255, 0);
                    break;
                case 5: c = Color.FromArgb(255, 255 - value, 0);
                    break;
            }
            return c;
        }
        #endregion Public Methods

        #region Mouse Events
        /// <summary>
        /// Drags the slider or updates the cursor
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Dragging follows the pointer's client Y directly, not the offset from where the drag
            // started.
            base.OnMouseMove(e);
            #region MouseDown:LEFT
            // Check for Left button
            if (e.Button == MouseButtons.Left)
            {
                #region Variables for MouseDown and Movement
                // Current cursor position
                Point movePos = new Point(Cursor.Position.X - mouseDownPos.X,
                    Cursor.Position.Y - mouseDownPos.Y);
                // Percentual displacement
                float dif = movePos.Y / clRect.Height;
                float res = mouseDownSlPos + dif;
                #endregion Variables for MouseDown and Movement
                // Retrieving new position
                Point movedMousePos = PointToClient(Cursor.Position);
                // check for X and Y limits of the color area (clRect)
                // Left Limit
                if (movedMousePos.X < 0)
                {
                    movedMousePos.X = 0;
                }
                else
                    // Right Limit
                    if (movedMousePos.X > (clRect.Right - clRect.X))
                    {
                        // X is clamped only for consistency of the point. Only Y decides the new
                        // position.
                        movedMousePos.X = (int)(clRect.Right - clRect.X);
                    }
                if (movedMousePos.Y < 0)
                {
                    movedMousePos.Y = 0;
                }
                else
                    if (movedMousePos.Y > (clRect.Bottom - clRect.Y))
                    {
                        // Y is clamped to 0 through the area's height, so the fraction passed on
                        // stays within [0, 1].
                        movedMousePos.Y = (int)(clRect.Bottom - clRect.Y);
                    }
                // Using property so all the logic for
                // calculating new color slider position holds
                // SliderPosition Property is NOT simmetric:
                // if you Read it, the value is limited to 0 - 1
                // if you Write it, the value is limited to 1 - 0
                // Even though I could use "res" variable here,
                // The cursor position read directly
                // is more user-friendly
                float relativePosClRect =
                    1 - ColorTrans.Clamp1(movedMousePos.Y / clRect.Height);
                // Writing the property inverts again, so pSliderPos becomes movedMousePos.Y /
                // clRect.Height. The property also repaints and raises ColorChanged when the value
                // changes.
                SliderPosition = relativePosClRect;
            }
            #endregion MouseDown:LEFT
            else
            {
                // TEST to see if we are over the slider
                // to  return proper Cursor
                // (e.Location is in client coords for the control)
                if (slRect.Contains(e.Location))
                {
                    // The cursor is changed only on enter and leave transitions, not on every
                    // move.
                    if (!slOver)
                    {
                        slOver = true;
                        Cursor = Cursors.SizeNS;
                    }
                }
                else
                {
                    if (slOver)
                    {
                        slOver = false;
                        Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the default cursor when not over the slider
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // If we are not over the slider
            // it is necessary to return to default cursor
            // because maybe the user has stopped dragging it
            if (!slOver)
            {
                // After a drag ends away from the marker, the SizeNS cursor set during the drag
                // would otherwise remain.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Starts dragging or moves the slider to the clicked position
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (slOver)
            {
                // If we are over the sldier
                // and pressed the Left Button
                // we have to save the current mouse cursor position
                // and the slider position for "dragging proccess"
                if (e.Button == MouseButtons.Left)
                {
                    // The press position and marker position are saved as the starting point of a
                    // drag.
                    mouseDownPos = Cursor.Position;
                    mouseDownSlPos = pSliderPos;
                }
            }
            else
            {
                // We NOT over the slider and the click was with the LEFT button
                // It is necessary to move the slider:
                // It is easier to do this even over the color area
                if (e.Button == MouseButtons.Left)
                {
                    mouseDownPos = Cursor.Position;
                    mouseDownSlPos = pSliderPos;
                    // Click over the Color Area?
                    if (clRect.Contains(e.Location))
                    {
                        // Value of the click
                        float posClRect = e.Y / clRect.Height;
                        // e.Y is in client coordinates while clRect starts at the padding, so the
                        // fraction can slightly exceed 1 near the bottom. It is clamped here.
                        if (posClRect < 0) posClRect = 0;
                        if (posClRect > 1) posClRect = 1;
                        // assignment used for the limitation code
                        // Inverted to respect other ColorPorcessor class
                        SliderPosition = 1 - posClRect;

                        // SInce the click was on the Slider Area
                        // Again it is necessary to test if
                        // the mouse is over the slider and..
                        if (slRect.Contains(e.Location))
                        {
                            // The marker has just moved under the pointer, so the hover state is
                            // updated without waiting for a mouse move.
                            if (!slOver)
                            {
                                // ..still over the slider.
                                slOver = true;
                                Cursor = Cursors.SizeNS;
                            }
                        }
                        else
                        {
                            if (slOver)
                            {
                                // ..no longer over the slider.
                                slOver = false;
                                Cursor = Cursors.Default;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// It is necessary that the control "finish" dragging the slider
        /// when the mouse gets out of the control
        /// </summary>
        /// <param name="e"></param>
       protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Check if we're over the slider
            if (slOver)
            {
                // Only a leave while over the marker moves it. The final pointer position is
                // clamped to the colour area in client coordinates, unlike the 0-based clamp in
                // OnMouseMove.
                slOver = false;
                // Getting the current mouse position
                Point movePos = new Point(Cursor.Position.X - mouseDownPos.X,
                    Cursor.Position.Y - mouseDownPos.Y);
                // Calculating the percentual displacement
                float dif = movePos.Y / clRect.Height;
                float res = mouseDownSlPos + dif;
                // Calculating the new position
                Point movedMousePos = PointToClient(Cursor.Position);
                // This time using the RGB GradientArea as the limits
                // instead of the no aligned control area
                // as done in "OnMouseMove" event
                if (movedMousePos.X < clRect.X)
                {
                    movedMousePos.X = (int)clRect.X;
                }
                else
                    if (movedMousePos.X > clRect.Right)
                    {
                        movedMousePos.X = (int)clRect.Right;
                    }
                if (movedMousePos.Y < clRect.Y)
                {
                    movedMousePos.Y = (int)clRect.Y;
                }
                else
                    if (movedMousePos.Y > clRect.Bottom)
                    {
                        movedMousePos.Y = (int)clRect.Bottom;
                    }

                // Inverted to respect other ColorPorcessor class
                float relativePosClRect =
                    1 - ColorTrans.Clamp1(movedMousePos.Y / clRect.Height);
                // Leaving with the button up also passes through here and may move the marker to
                // the clamped pointer row.
                SliderPosition = relativePosClRect;
                Cursor = Cursors.Default;
            }
        }

        #endregion Mouse Events

        #region PrivateVariables
        private RectangleF clRect;
        private float cblSize;
        private RectangleF slRect;
        /// <summary>
        /// Kept in step with pSliderPos only through the SliderPosition setter.
        /// </summary>
        Color pSelectedColor = Color.Red;
        #endregion Variables

        #region PublicProperties
        // Private Members
        private float pSliderPos = 0.0f;
        private int pPadding = 2;
        private Border3DStyle pBorder3DStyle = Border3DStyle.Flat;
        private Border3DStyle pInnerBorder3DStyle = Border3DStyle.Flat;
        private BorderStyle pBorderStyle = BorderStyle.None;
        private BorderStyle pInnerBorderStyle = BorderStyle.None;

        /// <summary>
        /// Each access to the Resources property loads a new bitmap, so these instances belong to
        /// this control and are disposed with it.
        /// </summary>
        private Bitmap pTrBitmapL = Properties.Resources.sl2_l;
        private Bitmap pTrBitmapR = Properties.Resources.sl2_r;
        #endregion Properties

        #region PrivateVariables
        // Pen to paint over color area to trace the slider zone
        private Pen slPen = new Pen(Color.FromArgb(100, 57, 45, 39));
        /// <summary>
        /// Alpha 60 and 100 keep the marker lines translucent over the gradient.
        /// </summary>
        private Pen slPenO = new Pen(Color.FromArgb(60, Color.DarkOrange));

        // forcing cursor to be Default when exting from a dragging action
        private bool slOver = false;
        // Mouse position when clicking over the control
        private Point mouseDownPos = new Point(0, 0);
        // Slider Position wne clicking over the control
        private float mouseDownSlPos = 0.0f;
        #endregion PrivateVariables

        #region Event Management

        // The event
        private EventHandler colorChangedHandler = null;

        /// <summary>
        /// Declaration of event when a color changes
        /// </summary>
        public event EventHandler ColorChanged
        {
            add
            {
                // Because we are using System.EventHandler, there is no need
                // of an "EventArgs-inherited" class here

                // Thread-safe AddHandler
                EventHandler temp;
                // Add and remove retry until no other thread has replaced the field between the
                // read and the exchange, so concurrent subscriptions are not lost.
                EventHandler temp2;
                do
                {
                    // Store temporarily what's in the handler variable
                    temp = colorChangedHandler;
                    // Combine with the new handler
                    temp2 =
                            (EventHandler)System.Delegate.Combine(temp, value);
                    // If the handler was changed in another thread
                    // loop again until an assignation is possible
                }
                while (temp != System.Threading.Interlocked.CompareExchange(
                    ref colorChangedHandler, temp2, temp));
            }
            remove
            {
                // Thread-safe RemoveHandler
                EventHandler temp;
                Delegate temp2;
                do
                {
                    //Store temporarily what's in the handler variable
                    temp = colorChangedHandler;
                    // Remove the handler
                    temp2 =
                             System.Delegate.Remove(temp, value);
                    // If the handler was changed in another thread
                    // loop again until an assignation is possible
                }
                while (temp !=
                    System.Threading.Interlocked.CompareExchange(ref colorChangedHandler,
                        (EventHandler)temp2, temp));
            }
        }

        /// <summary>
        /// It's the method that fires teh event
        /// When raising the Color, The instace of our class
        /// is pressented to the listener in the event ("sender" parameter)
        /// and no additional info is neccessary, so using
        /// EventArgs.Empty properties will suffice
        /// </summary>
        private void RaiseColorChanged()
        {
            // Raised only from the SliderPosition setter, on the thread that set it.
            if (colorChangedHandler != null)
            {
                // Using System.EventArgs
                colorChangedHandler(this, EventArgs.Empty);
            }
        }
        #endregion Event Management          
        }
}
