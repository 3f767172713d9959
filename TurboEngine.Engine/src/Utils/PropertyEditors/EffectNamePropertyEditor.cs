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
    public class EffectNamePropertyEditor : UITypeEditor
    {
        /// <summary>
        /// Kept as a field so that OnDropListClick can close the drop-down that EditValue opened.
        /// </summary>
        IWindowsFormsEditorService edSvc;

        public EffectNamePropertyEditor()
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
            ObjectBase o;
            TEngine eng;

            // If it is dealing with an EngineMaterial, then it gets the reference
            // variable from the EngineMaterial class's eng property.
            //
            // Otherwise it gets the reference variable from the ObjectBase class's
            // pEngine property;
            if (context.Instance is EngineMaterial)
            {
                EngineMaterial eng_mat = (EngineMaterial)context.Instance;
                eng = eng_mat.eng;
            }
            else
            {
                // Any instance that is neither an EngineMaterial nor an ObjectBase makes this cast
                // throw, and that happens before the value check below.
                o = (ObjectBase)context.Instance;
                eng = o.pEngine;
            }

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
                lvwDropList.Columns.Add("Effect", 1000);
                lvwDropList.BorderStyle = BorderStyle.None;
                lvwDropList.FullRowSelect = true;
                lvwDropList.MultiSelect = false;
                lvwDropList.Click += new EventHandler(OnDropListClick);

                // Always add the same name.
                lvwDropList.Items.Add("BasicEffect");

                // Load from the effect name pool.
                string[] defined_effects = eng.pEffectNames;
                // Pool names follow BasicEffect, so a pool entry also named BasicEffect is listed
                // twice.
                foreach (string el in defined_effects)
                {
                    lvwDropList.Items.Add(el);
                }

                // Drop down our ListView and wait for a selection.
                edSvc.DropDownControl(lvwDropList);
                // DropDownControl returns once the Click handler closes the list; with nothing
                // selected, s keeps the value passed in.
                if (lvwDropList.SelectedItems.Count > 0)
                    s  = lvwDropList.SelectedItems[0].Text;

                // Disposed only after the selected text has been read.
                lvwDropList.Dispose();

                return s;
            }

            // Without the editor service the value is returned unchanged.
            return value;
        }
    }
}
