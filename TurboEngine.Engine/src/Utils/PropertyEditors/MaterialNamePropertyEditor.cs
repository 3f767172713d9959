/*
 * Provides a property-grid drop-down for picking a material name from the engine's material list.
 * EditValue reaches the engine through the edited instance, fills a list view with an empty entry
 * plus the sorted material names, and shows it through the editor service. A click closes the
 * drop-down, and the selected item's text becomes the new value. The service is stored in a field
 * between EditValue and the click handler, so OnDropListClick relies on EditValue having set it
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;

namespace TurboEngine.Engine.Utils.PropertyEditors
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class MaterialNamePropertyEditor : UITypeEditor
    {
        /// <summary>
        /// Set on each EditValue call and read by OnDropListClick to close the open drop-down.
        /// </summary>
        private IWindowsFormsEditorService edSvc;

        public MaterialNamePropertyEditor()
        {
            
        }

        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext context)
        {
            // DropDown style makes the property grid show an arrow button that opens the list.
            return UITypeEditorEditStyle.DropDown;
        }

        private void OnDropListClick(object sender, EventArgs e)
        {
            this.edSvc.CloseDropDown();
        }

        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            TurboEngine.Engine.TEngine eng;
            // context.Instance must be an EngineMaterial or an ObjectBase; any other type fails
            // the cast.
            if (context.Instance is Engine.Materials.EngineMaterial)
            {
                Engine.Materials.EngineMaterial ob = (Engine.Materials.EngineMaterial)context.Instance;
                eng = ob.eng;
            }else{
                Objects.ObjectBase ob = (Objects.ObjectBase)context.Instance;
                eng = ob.pEngine;                
            }
            

            // Non-string values are returned unchanged.
            if (value == null || value.GetType() != typeof(string))
                return value;

            string Value = (string)value;

            edSvc = (IWindowsFormsEditorService)
                 provider.GetService(typeof(IWindowsFormsEditorService));

            if (edSvc != null)
            {
                ListView materialList = new ListView();
                materialList.View = View.List;
                materialList.Columns.Add("Effect", 1000);
                materialList.BorderStyle = BorderStyle.None;
                materialList.FullRowSelect = true;
                materialList.MultiSelect = false;
                // DropDownControl blocks until the drop-down closes; a click closes it.
                materialList.Click += new EventHandler(this.OnDropListClick);

                // The empty first entry lets the user clear the name.
                materialList.Items.Add("");
                // The names come from the engine found through the material or object above.
                string[] ss = eng.pMaterials.GetSortedNames();
                foreach (string s in ss)
                {
                    materialList.Items.Add(s);
                }
                edSvc.DropDownControl(materialList);


                // With no selection, for example when the drop-down is dismissed, the previous
                // name is kept.
                if (materialList.SelectedItems.Count > 0)
                {
                    Value = materialList.SelectedItems[0].Text;
                }
                // The list is disposed only after DropDownControl has returned and the selection
                // has been read.
                materialList.Dispose();
                return Value;
            }

            // Without the editor service no list is shown, and the value passes through unchanged.
            return value;
        }
    }
}
