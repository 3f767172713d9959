/*
 * Edits an XNA Vector3 property in a property grid through a modal VectorEditForm and writes every
 * change into the object while the dialog is open. EditValue records the edited ObjectBase and its
 * property descriptor in fields. veForm_ValueChanged reads those fields to push each new vector
 * through the descriptor. When the dialog closes, the form's last vector is returned as the
 * property value.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using System.ComponentModel;
using System.Drawing.Imaging;

 



using System.ComponentModel.Design;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using TurboEngine.Engine.Objects;
using TurboEngine.Engine.Controls.Forms;

namespace TurboEngine.Engine.Utils.PropertyEditors
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class Vector3PropertyEditor : System.Drawing.Design.UITypeEditor
    {
        private System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;
        /// <summary>
        /// obj, pd and veForm are fields, not locals, because the ValueChanged handler runs outside
        /// EditValue and needs them.
        /// </summary>
        private ObjectBase obj = null;
        private System.ComponentModel.PropertyDescriptor pd = null;
        private VectorEditForm veForm = null;

        public Vector3PropertyEditor()
            : base()
        {
        }

        //indicates whether the UITypeEditor provides a form-based (modal) dialog, 
        //drop down dialog, or no UI dialog box.
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        //edits the value of the specified object using the editor style 
        //indicated by GetEditStyle.
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // obj and pd are assigned only when the instance is an ObjectBase, and the handler
            // writes only while obj is non-null.
            if (context.Instance is ObjectBase)
            {
                obj = (ObjectBase)context.Instance;
                pd = context.PropertyDescriptor;
            }
            if (value.GetType() != typeof(Vector3))
                return value;

            Vector3 v3 = (Vector3)value;

            //Uses the IWindowsFormsEditorService to display a 
            //modal dialog from the Properties window.
            edSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            if (edSvc != null)
            {
                // veForm is disposed when this block ends, and the handler is subscribed only for
                // this dialog session.
                using (veForm = new VectorEditForm(v3))
                {
                    veForm.ValueChanged += new EventHandler(veForm_ValueChanged);
                    if (edSvc.ShowDialog(veForm) == DialogResult.OK)
                    {
                    }
                    // The vector is read from the form whatever the dialog result, so after Cancel
                    // the property keeps the form's last value.
                    v3 = veForm.EditVecor;
                }
                return v3;
            }
            return value;
        }

        void veForm_ValueChanged(object sender, EventArgs e)
        {
            if (obj != null)
            {
                // Each change goes through the property descriptor's SetValue, so the object's
                // setter runs on every intermediate vector.
                pd.SetValue(obj, veForm.EditVecor);
            }
        }
    }
}
