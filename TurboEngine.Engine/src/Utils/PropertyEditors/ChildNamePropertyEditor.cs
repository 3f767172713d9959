/*
 * Edits a string property of an ObjectBase through a drop-down list. The list holds an empty entry
 * followed by the names of the object's Mesh children, in child order. A click on the list closes
 * the drop-down, and the selected text becomes the new value. Any other outcome returns the value
 * it was given.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;

using TurboEngine.Engine.Objects;

namespace TurboEngine.Engine.Utils.PropertyEditors
{
    /// <summary>
    /// A drop-down of the names of the object's child meshes, and an empty name for none.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class ChildNamePropertyEditor : UITypeEditor
    {
        /// <summary>
        /// Held in a field so that the click handler can close the drop-down that EditValue opened.
        /// </summary>
        IWindowsFormsEditorService edSvc;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        private void OnDropListClick(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The edited object must be an ObjectBase, or this cast throws.
            ObjectBase o = (ObjectBase)context.Instance;
            // A null or non-string value is handed back without showing the list.
            if (value == null || value.GetType() != typeof(string))
                return value;
            string s = (string)value;
            edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc != null)
            {
                ListView lvwDropList = new ListView();
                lvwDropList.View = View.List;
                lvwDropList.Columns.Add("Child", 1000);
                lvwDropList.BorderStyle = BorderStyle.None;
                lvwDropList.FullRowSelect = true;
                lvwDropList.MultiSelect = false;
                lvwDropList.Click += new EventHandler(OnDropListClick);
                // The empty first entry lets the user choose no child.
                lvwDropList.Items.Add("");
                foreach (ObjectBase child in o.Children)
                {
                    if (child is Mesh) lvwDropList.Items.Add(child.Name);
                }
                // This call blocks until the drop-down closes.
                edSvc.DropDownControl(lvwDropList);
                // If nothing was selected, s keeps the incoming text.
                if (lvwDropList.SelectedItems.Count > 0)
                    s = lvwDropList.SelectedItems[0].Text;
                lvwDropList.Dispose();
                return s;
            }
            // Without the editor service, the value is returned unchanged.
            return value;
        }
    }
}
