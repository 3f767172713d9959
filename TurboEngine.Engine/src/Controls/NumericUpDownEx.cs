/*
 * Lets the user change the value by holding the middle button over the text box or buttons and
 * dragging up or down. The press stores the screen cursor point and the value and hides the
 * cursor. Each move adds the vertical offset to a running total, returns the cursor to the press
 * point and recomputes the value. A button release, or a move off the child controls, ends the
 * drag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Cyvalio.Script.Utils;

namespace TurboEngine.Engine.Controls
{
    public class NumericUpDownEx : NumericUpDown
    {
        /// <summary>
        /// True from a middle-button press on a child control until a release or a move off the
        /// children.
        /// </summary>
        private bool scrolling = false;
        private Point mouseDownPos;
        private decimal mdValue;
        /// <summary>
        /// Total upward pixel distance since the press, with up counted positive; 200 pixels up
        /// adds 1 to the value.
        /// </summary>
        private int cdiff = 0;

        public NumericUpDownEx()
        {
            // The text box and the buttons keep the mouse while the middle button is held, so
            // their moves are handed on here with the point on this control.
            foreach (Control c in this.Controls)
                c.MouseMove += delegate(object sender, MouseEventArgs e) { OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)sender).Left, e.Y + ((Control)sender).Top, e.Delta)); };
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Middle)
            {
                // A drag starts only when the press lands on a child control, not on the bare
                // border.
                Control cc = this.GetChildAtPoint(e.Location);
                if (cc != null)
                {
                    // Screen coordinates are kept here, unlike e.Location, because the cursor is
                    // moved back to this exact screen point.
                    mouseDownPos = new Point(Cursor.Position.X, Cursor.Position.Y);
                    mdValue = this.Value;
                    cdiff = 0;
                    scrolling = true;
                    Cursor.Hide();
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Control cc = this.GetChildAtPoint(e.Location);
            if (cc != null && scrolling)
            {
                if (e.Button == MouseButtons.Middle)
                {
                    cdiff += mouseDownPos.Y - Cursor.Position.Y;
                    Win32.SetCursorPos(mouseDownPos.X, mouseDownPos.Y);

                    // The value is rebuilt from the start value each time rather than stepped from
                    // the current one, so offsets never compound. The clamp keeps NumericUpDown's
                    // Value setter from throwing when out of range.
                    this.Value = Math.Max(Minimum, Math.Min(Maximum, mdValue + Convert.ToDecimal(cdiff * 0.005f)));
                }
            }
            else if (scrolling)
            {
                scrolling = false;
                Cursor.Show();
            }
        }

        /// <summary>
        /// Leaving the control does not end a drag: the offset is applied and the cursor is put
        /// back on the press point, which is over a child.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (scrolling)
            {
                cdiff += mouseDownPos.Y - Cursor.Position.Y;
                Win32.SetCursorPos(mouseDownPos.X, mouseDownPos.Y);
                this.Value = Math.Max(Minimum, Math.Min(Maximum, mdValue + Convert.ToDecimal(cdiff * 0.005f)));
            }
        }

        /// <summary>
        /// A release of any button ends the drag.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);

            if (scrolling)
            {
                scrolling = false;
                Cursor.Show();
            }
        }
    }
}
