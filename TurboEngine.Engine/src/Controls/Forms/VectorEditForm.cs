/*
 * Wraps a VectorEditControl in a fixed dialog and passes on each of its ValueChanged events as the
 * form's own, with the form as sender. The buttons close the dialog through their DialogResult.
 * EditVecor returns whatever the control holds at the moment it is read, even after Cancel, so
 * callers must check the dialog result.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;

namespace TurboEngine.Engine.Controls.Forms
{
    /// <summary>
    /// A dialog that edits a vector; ValueChanged tells of each change while it is open.
    /// </summary>
    public class VectorEditForm : Form
    {
        private readonly VectorEditControl vectorEditControl = new VectorEditControl();

        public VectorEditForm(Vector3 vector)
        {
            Text = "Vector";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(280, 70);
            vectorEditControl.Location = new System.Drawing.Point(4, 4);
            // The control raises no ValueChanged while EditVector is being set, so the starting
            // value fires no event.
            vectorEditControl.EditVector = vector;
            vectorEditControl.ValueChanged += delegate { if (ValueChanged != null) ValueChanged(this, EventArgs.Empty); };
            // A button's DialogResult closes a modal form with that result, so no click handler is
            // needed.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(112, 40) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(196, 40) };
            Controls.AddRange(new Control[] { vectorEditControl, ok, cancel });
            // Enter presses OK, and Escape presses Cancel on the next line.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public event EventHandler ValueChanged;

        public Vector3 EditVecor
        {
            get { return vectorEditControl.EditVector; }
        }
    }
}
