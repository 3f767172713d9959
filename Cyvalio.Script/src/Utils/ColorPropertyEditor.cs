using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using System.Windows.Forms;
using Cyvalio;
using Cyvalio.Script.Forms;
using Cyvalio.Script.Utils;

namespace Cyvalio.Script.Utils {
	/// <summary>
	/// Allows editing a <see cref="Color"/> property
	/// in a modal color edit dialog.
	/// </summary>
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	internal class ColorPropertyEditor : UITypeEditor
	{

		public ColorPropertyEditor()
		{

		}

		public override UITypeEditorEditStyle GetEditStyle(
					ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;            
		}

		public override object EditValue(
				ITypeDescriptorContext context,
				IServiceProvider provider,
				object value) {

			// fail if not valid type
			if (value.GetType() != typeof(System.Drawing.Color)) return value;

			// copy value
			Color col = (Color)value;

			string name = context.PropertyDescriptor.Name;

			// create editor service to host form
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			// create color editor and action on complete
			if (edSvc != null) {

				using (ColorEditForm ceditDlg = new ColorEditForm(col)) {

					ceditDlg.Text = name;

					DialogResult dRes = edSvc.ShowDialog(ceditDlg);

					// Only OK applies the chosen colour; cancel returns the original value.
					if (dRes == DialogResult.OK) {
						col = ceditDlg.SelectedColor;
					}
					else {
						return value;
					}

				}

				return col;
			}

			// return standard value if failed
			return value;
		}
	}
}
