// Stand-in for the DevExpress WinForms suite: only the members that Cyvalio.Script.Sudio's ScriptDebugger calls, each
// over the plain WinForms control that does the same work (TreeView, TabControl, SplitContainer, MessageBox,
// PropertyGrid).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; private set; }
    }

    public class TreeListOptionsBehavior { public bool Editable { get; set; } }

    public class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; }
        public bool EnableFooterMenu { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowColumns { get; set; }
        public bool ShowRoot { get; set; }
    }

    /// <summary>
    /// A tree of nodes over a TreeView; nodes are appended under a parent found by its id.
    /// </summary>
    public class TreeList : TreeView, ISupportInitialize
    {
        private readonly Dictionary<int, TreeListNode> nodesById = new Dictionary<int, TreeListNode>();
        private int nextId;

        public TreeList()
        {
            Columns = new List<TreeListColumn>();
            OptionsBehavior = new TreeListOptionsBehavior();
            OptionsMenu = new TreeListOptionsMenu();
            OptionsView = new TreeListOptionsView();
            HideSelection = false;
        }

        /// <summary>
        /// Columns and the three option objects are only kept here; the TreeView draws one text per
        /// node and heeds none of them, whereas the real TreeList lays out these columns and
        /// applies the options.
        /// </summary>
        public List<TreeListColumn> Columns { get; private set; }
        public TreeListOptionsBehavior OptionsBehavior { get; private set; }
        public TreeListOptionsMenu OptionsMenu { get; private set; }
        public TreeListOptionsView OptionsView { get; private set; }

        public new TreeListNodes Nodes { get { return new TreeListNodes(base.Nodes); } }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        /// <summary>
        /// Adds a node whose text is the first value of nodeData under the node with parentNodeId (-1: the top).
        /// </summary>
        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            object[] values = (object[])nodeData;
            // Every value after the first is dropped here, unlike DevExpress, which keeps a value
            // for each column; ids count up from zero in order of appending.
            TreeListNode node = new TreeListNode(nextId++, Convert.ToString(values[0]));
            nodesById[node.Id] = node;
            if (parentNodeId == -1)
                base.Nodes.Add(node);
            else
                ((TreeNode)nodesById[parentNodeId]).Nodes.Add(node);
            return node;
        }

        public void BeginUnboundLoad() { BeginUpdate(); }
        public void EndUnboundLoad() { EndUpdate(); }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (FocusedNodeChanged != null)
                FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(e.Node as TreeListNode));
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes
    {
        private readonly TreeNodeCollection nodes;
        internal TreeListNodes(TreeNodeCollection nodes) { this.nodes = nodes; }
        public TreeListNode this[int index] { get { return (TreeListNode)nodes[index]; } }
        public void Clear() { nodes.Clear(); }
    }

    public class TreeListNode : TreeNode
    {
        internal TreeListNode(int id, string text) : base(text) { Id = id; }
        public int Id { get; private set; }
        public new TreeListNodes Nodes { get { return new TreeListNodes(base.Nodes); } }
        public TreeListNode ParentNode { get { return Parent as TreeListNode; } }
    }
}

namespace DevExpress.XtraTreeList.Data
{
    public enum UnboundColumnType { Object, Integer, Decimal, DateTime, String, Boolean }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; }
        public bool AllowMove { get; set; }
        public bool AllowMoveToCustomizationForm { get; set; }
        public bool AllowSize { get; set; }
        public bool AllowSort { get; set; }
    }

    public class TreeListColumn
    {
        public TreeListColumn() { OptionsColumn = new OptionsColumn(); }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public OptionsColumn OptionsColumn { get; private set; }
        public DevExpress.XtraTreeList.Data.UnboundColumnType UnboundType { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
    }
}

namespace DevExpress.XtraTab
{
    public enum TabHeaderLocation { Top, Bottom, Left, Right }

    public class XtraTabPage : TabPage { }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public TabHeaderLocation HeaderLocation
        {
            get { return (TabHeaderLocation)Alignment; }
            set { Alignment = (TabAlignment)value; }
        }

        public XtraTabPage SelectedTabPage
        {
            get { return (XtraTabPage)SelectedTab; }
            set { SelectedTab = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
}

namespace DevExpress.XtraEditors
{
    public enum SplitFixedPanel { None, Panel1, Panel2 }

    public class SplitContainerControl : SplitContainer
    {
        public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D ? DevExpress.XtraEditors.Controls.BorderStyles.Style3D : DevExpress.XtraEditors.Controls.BorderStyles.NoBorder; }
            // Only Style3D gives a border; every other style is set as none and reads back as
            // NoBorder, while the real control keeps the style it was given.
            set { base.BorderStyle = value == DevExpress.XtraEditors.Controls.BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.None; }
        }

        public new SplitFixedPanel FixedPanel
        {
            get { return (SplitFixedPanel)base.FixedPanel; }
            set { base.FixedPanel = (FixedPanel)value; }
        }

        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set { SplitterDistance = value; }
        }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // The system MessageBox is shown, not the skinned dialog of the real XtraMessageBox.
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }
}

namespace DevExpress.XtraVerticalGrid
{
    public class PropertyGridControl : PropertyGrid, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}
