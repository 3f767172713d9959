/*
 * Edits an XNA Color property in a property grid through a modal ColorEditForm. EditValue first
 * takes the engine from the edited instance, which is cast to ObjectBase whenever it is not an
 * EngineMaterial. A value that is not an XNA Color comes back unchanged. Otherwise the color is
 * turned into a System.Drawing color for the form and turned back into an XNA color once the user
 * confirms.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Cyvalio.Script.Forms;
using TurboEngine.Engine.Materials;
using TurboEngine.Engine.Objects;

namespace TurboEngine.Engine.Utils.PropertyEditors
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class ColorPropertyEditor : System.Drawing.Design.UITypeEditor
    {
        private System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;

        public ColorPropertyEditor()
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
            TEngine eng;
            // Any instance that is not an EngineMaterial is cast to ObjectBase, and the cast
            // throws if it is neither.
            if (context.Instance is EngineMaterial)
            {
                EngineMaterial em = (EngineMaterial)context.Instance;
                eng = em.eng;
            }
            else
            {
                ObjectBase ObjectBase = (ObjectBase)context.Instance;
                eng = ObjectBase.pEngine;
            }
            // This is an exact type test, so only a value whose runtime type is the XNA Color is
            // edited.
            if (value.GetType() != typeof(Microsoft.Xna.Framework.Graphics.Color))
                return value;

            Microsoft.Xna.Framework.Graphics.Color c = (Microsoft.Xna.Framework.Graphics.Color)value;

            //Uses the IWindowsFormsEditorService to display a 
            //modal dialog from the Properties window.
            edSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            // Without an editor service no dialog can be shown, so the original value is returned.
            if (edSvc != null)
            {
                using (ColorEditForm ecf = new ColorEditForm(Conv.XnaColorToColor(c)))
                {
                    // If the user cancels, c keeps the incoming color, so the property is set back
                    // to the value it already had.
                    if (edSvc.ShowDialog(ecf) == DialogResult.OK)
                    {
                        c = Conv.ColorToXnaColor(ecf.SelectedColor);
                    }
                }
                return c;
            }
            return value;
        }
    }
}
