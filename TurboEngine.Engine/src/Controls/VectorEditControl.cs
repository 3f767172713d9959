/*
 * Shows three number boxes, one each for X, Y and Z, with three decimal places, steps of 0.1 and a
 * range of -100000 to 100000. Arrange places them side by side 88 pixels apart, or stacked 40
 * pixels apart when Vertical is set. The setting flag stops ValueChanged from firing while
 * EditVector writes all three boxes, so setting the value in code raises no event. Changes made by
 * the user in any box do raise it.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;

namespace TurboEngine.Engine.Controls
{
    /// <summary>
    /// Edits a vector in three number boxes, X, Y and Z, stacked when Vertical and side by side otherwise;
    /// ValueChanged tells of each change.
    /// </summary>
    public class VectorEditControl : UserControl
    {
        private readonly NumericUpDownEx[] fields = new NumericUpDownEx[3];
        private readonly Label[] labels = new Label[3];
        private bool vertical = false;
        /// <summary>
        /// True only while the EditVector setter runs.
        /// </summary>
        private bool setting = false;

        public VectorEditControl()
        {
            for (int i = 0; i < 3; i++)
            {
                labels[i] = new Label { Text = "XYZ"[i].ToString(), AutoSize = true };
                fields[i] = new NumericUpDownEx { DecimalPlaces = 3, Increment = 0.1m, Minimum = -100000, Maximum = 100000, Width = 70 };
                fields[i].ValueChanged += new EventHandler(field_ValueChanged);
                Controls.Add(labels[i]);
                Controls.Add(fields[i]);
            }
            // Fits the side-by-side layout: the last box starts at x 192 and is 70 pixels wide, so
            // it ends at 262. Setting Vertical does not change this size.
            Size = new System.Drawing.Size(270, 28);
            Arrange();
        }

        public event EventHandler ValueChanged;

        private void field_ValueChanged(object sender, EventArgs e)
        {
            if (!setting && ValueChanged != null) ValueChanged(this, EventArgs.Empty);
        }

        private void Arrange()
        {
            for (int i = 0; i < 3; i++)
            {
                // For example, when i is 2 the label goes to x 178 and the box to x 192 in a row,
                // or both go to y about 80 in a column.
                labels[i].Location = vertical ? new System.Drawing.Point(2, 6 + i * 40) : new System.Drawing.Point(2 + i * 88, 6);
                fields[i].Location = vertical ? new System.Drawing.Point(16, 2 + i * 40) : new System.Drawing.Point(16 + i * 88, 2);
            }
        }

        public bool Vertical
        {
            get { return vertical; }
            set { vertical = value; Arrange(); }
        }

        public Vector3 EditVector
        {
            get { return new Vector3((float)fields[0].Value, (float)fields[1].Value, (float)fields[2].Value); }
            set
            {
                setting = true;
                // A value outside the boxes' range makes NumericUpDown.Value throw, and a NaN or
                // infinite component cannot be cast to decimal.
                fields[0].Value = (decimal)value.X;
                fields[1].Value = (decimal)value.Y;
                fields[2].Value = (decimal)value.Z;
                setting = false;
            }
        }
    }
}
