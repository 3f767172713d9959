/*
 * Binds three vector editors to one ObjectTransform. Loading copies the transform's translation,
 * rotation and scale into the editors, and each editor's ValueChanged writes its vector back
 * through the matching property. The ignoreCh flag is raised around every load, so editor changes
 * made while loading return early instead of being pushed back into the transform.
 * SetTransformObject points the control at another transform in the same way as the constructor
 * that takes one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TurboEngine.Engine.Objects.Transform;

using Microsoft.Xna.Framework;

namespace TurboEngine.Engine.Controls
{
    public partial class TransformEditUserControl : System.Windows.Forms.UserControl
    {
        private ObjectTransform pTrans;
        /// <summary>
        /// True only while the editors are being filled from pTrans; each handler checks it first.
        /// </summary>
        private bool ignoreCh = false;

        #region Constructors/Deconstructors
        public TransformEditUserControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Add any constructor code after InitializeComponent call
            this.SetStyle(System.Windows.Forms.ControlStyles.FixedWidth, true);
            // Keeps the width and height from being changed when the control is auto-scaled.
            this.SetStyle(System.Windows.Forms.ControlStyles.FixedHeight, true);
            this.UpdateStyles();
        }

        public TransformEditUserControl(ObjectTransform ot)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            pTrans = ot;
            // Add any constructor code after InitializeComponent call
            ignoreCh = true;
            translationVectorEditControl.EditVector = ot.Translation;
            rotationVectorEditControl.EditVector = ot.Rotation;
            scaleVectorEditControl.EditVector = ot.Scale;
            ignoreCh = false;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Object events

        private void translationVectorEditControl_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreCh) return;
            Vector3 vec = translationVectorEditControl.EditVector;
            // Assigning through the Translation setter, not the field, rebuilds the matrix, pushes
            // the result to child objects and raises Changed.
            pTrans.Translation = new Vector3(vec.X, vec.Y, vec.Z);
        }

        private void rotationVectorEditControl_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreCh) return;
            Vector3 vec = rotationVectorEditControl.EditVector;
            // Rotation components are in units of π, so 0.5 entered here means a quarter turn.
            pTrans.Rotation = new Vector3(vec.X, vec.Y, vec.Z);
        }

        private void scaleVectorEditControl_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreCh) return;
            Vector3 vec = scaleVectorEditControl.EditVector;
            pTrans.Scale = new Vector3(vec.X, vec.Y, vec.Z);
        }
        #endregion


        public void SetTransformObject(ObjectTransform otr)
        {
            pTrans = otr;
            ignoreCh = true;
            translationVectorEditControl.EditVector = otr.Translation;
            rotationVectorEditControl.EditVector = otr.Rotation;
            scaleVectorEditControl.EditVector = otr.Scale;
            ignoreCh = false;
        }
    }
}
