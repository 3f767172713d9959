/*
 * Shows the engine's mesh names in a list dialog and exposes the chosen name through
 * SelectedValue. Every change of selection copies the first selected item's text into
 * SelectedValue, or clears it to "" when nothing is selected. A double-click confirms the choice
 * by clicking OK, and OK closes the dialog with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using TurboEngine.Engine.Properties;

namespace TurboEngine.Engine.Controls.Forms
{
    public partial class PickMeshForm : Form
    {
        private TEngine eng;
        public string SelectedValue = "";

        /// <summary>
        /// This constructor adds no names, so the list stays empty and SelectedValue stays "".
        /// </summary>
        public PickMeshForm()
        {
            InitializeComponent();
        }

        public PickMeshForm(TEngine engine)
        {
            InitializeComponent();

            eng = engine;
            // Each name from the engine becomes one row, in the order the engine holds them.
            foreach(string s in engine.pMeshNames)
            {
                ListViewItem lwi = new ListViewItem(s);
                meshesListView.Items.Add(lwi);
            }

            // The first entry is preselected, so pressing Enter picks it at once when the list is
            // not empty.
            meshesListView.SelectedIndices.Clear();
            if (meshesListView.Items.Count > 0)
                meshesListView.SelectedIndices.Add(0);
        }

        private void meshesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (meshesListView.SelectedItems.Count == 0)
                SelectedValue = "";
            else
                SelectedValue = meshesListView.SelectedItems[0].Text;
        }

        private void meshesListView_DoubleClick(object sender, EventArgs e)
        {
            if (meshesListView.SelectedItems.Count == 0)
                SelectedValue = "";
            else
            {
                SelectedValue = meshesListView.SelectedItems[0].Text;
                // PerformClick closes the dialog through OK's DialogResult, which was set when the
                // form was built.
                okButton.PerformClick();
            }
        }
    }
}
