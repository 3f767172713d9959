using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;  // for IWindowsFormsEditorService.
using System.Security.Permissions;

using TurboEngine.Engine.Materials;
using TurboEngine.Engine.Objects;

namespace TurboEngine.Engine.Utils.PropertyEditors
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class LightNamePropertyEditor : UITypeEditor
    {
        /// <summary>
        /// Kept as a field so that OnDropListClick can close the drop-down that EditValue opened.
        /// </summary>
        IWindowsFormsEditorService edSvc;

        public LightNamePropertyEditor()
        {
        }

        // Indicates that the UITypeEditor edits the property's value
        // through a drop-down list.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        private void OnDropListClick(object sender, EventArgs e)
        {
            // Close the DropDown control.
            edSvc.CloseDropDown();
        }

        // Displays a drop-down list in which to pick the value of a property.
        public override object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider, object value)
        {
            // The instance must be an ObjectBase, because this cast runs before the value check
            // and throws for any other type, even when the value is null.
            ObjectBase o = (ObjectBase)context.Instance;
            TEngine eng = o.pEngine;

            // Exit if the value is not a string.
            if (value == null || value.GetType() != typeof(string))
                return value;

            string s = (string)value;

            edSvc = (IWindowsFormsEditorService)provider.
                GetService(typeof(IWindowsFormsEditorService));

            if (edSvc != null)
            {
                // Provide a ListView control for the drop-down.
                ListView lvwDropList = new ListView();
                lvwDropList.View = View.List;

                // Size shouldn't be less than 1000, which will clip the view.
                lvwDropList.Columns.Add("Light", 1000);
                lvwDropList.BorderStyle = BorderStyle.None;
                lvwDropList.FullRowSelect = true;
                lvwDropList.MultiSelect = false;
                lvwDropList.Click += new EventHandler(OnDropListClick);

                // A light can be set to none too.
                lvwDropList.Items.Add("");

                // Load from the light pool.
                foreach (Light l in o.GetScene().pLights)
                {
                    // Scene light names follow the empty entry, and picking that entry stores an
                    // empty name for no light.
                    lvwDropList.Items.Add(l.Name);
                }

                // Drop down our ListView and wait for a selection.
                edSvc.DropDownControl(lvwDropList);
                // With nothing selected, s keeps the value passed in.
                if (lvwDropList.SelectedItems.Count > 0)
                    s = lvwDropList.SelectedItems[0].Text;

                // Disposed only after the selected text has been read.
                lvwDropList.Dispose();

                return s;
            }

            return value;
        }
    }
}
