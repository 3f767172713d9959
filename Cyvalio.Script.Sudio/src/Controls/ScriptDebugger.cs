/*
 * Hosts a script editor, an output pane and an objects browser on three tabs, all sharing one
 * Script instance. Compile feeds the editor text to that script, then lists its main-function
 * variables and extern function handlers under two branch nodes of the tree. Focusing a variable
 * node shows it in the property grid, and Run switches to the output tab and executes the script.
 * Load must come before Compile, because the branch nodes are looked up there; if Compile runs
 * first, the null branch throws inside its try and is reported as a failed compile.
 */
#region Imports

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Cyvalio.Script.Scripting;
using Cyvalio.Script.Scripting.Extern;
#endregion

namespace Cyvalio.Script.Sudio.Controls
{
	/// <summary>
	/// Script editing, compiling and running control.
	/// </summary>
	public class ScriptDebugger : System.Windows.Forms.UserControl
	{
		#region Members

		/// <summary>
		/// Set in Load from the three nodes the designer appends; each is null until then.
		/// </summary>
		private TreeListNode rootNode;
		private TreeListNode variablesNode;
		private TreeListNode functionsNode;

		/// <summary>
		/// One instance for the control's lifetime, used by Compile, Run and the output bridge
		/// alike.
		/// </summary>
		Cyvalio.Script.Scripting.Script script = new Cyvalio.Script.Scripting.Script();

		/// <summary>
		/// Ties the script to the output box; kept as a field so the bridge stays referenced after
		/// Load returns.
		/// </summary>
		private ExternOutput extOut;
		private DevExpress.XtraTab.XtraTabControl xtraTabControl;
		private DevExpress.XtraTab.XtraTabPage codeXtraTabPage;
		private DevExpress.XtraTab.XtraTabPage objectsXtraTabPage;
		private DevExpress.XtraTab.XtraTabPage outputXtraTabPage;
		private Cyvalio.Script.Controls.RichTextBoxEx outputRichTextBox;
		private DevExpress.XtraEditors.SplitContainerControl objectsSplitContainerControl;
		private DevExpress.XtraTreeList.TreeList objectsTreeList;
		private DevExpress.XtraTreeList.Columns.TreeListColumn objectTreeListColumn;
		private DevExpress.XtraVerticalGrid.PropertyGridControl objPropertyGridControl;
		/// <summary>
		/// The Text of this editor is the only source Compile reads.
		/// </summary>
		internal Cyvalio.Script.Controls.ScriptEdit codeScriptEdit;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Initialize

		public ScriptDebugger()
		{
			InitializeComponent();
		}

		private void ScriptDebugger_Load(object sender, System.EventArgs e)
		{
			objectsTreeList.ExpandAll();

			// Designer order puts "Functions" at index 0 and "Variables" at index 1 under the
			// "Script" root, so these indices must follow any reordering of those AppendNode
			// calls.
			rootNode = objectsTreeList.Nodes[0];
			variablesNode = rootNode.Nodes[1];
			functionsNode = rootNode.Nodes[0];

			// Output goes to outputRichTextBox through extOut, which exists only after Load; Run
			// called before Load has no such sink.
			extOut = new ExternOutput(script, outputRichTextBox);
		}

		#endregion

		#region Events

		private void objectsTreeList_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			// A null focus, such as from an empty tree, clears the grid instead of keeping a stale
			// object.
			if (e.Node == null) {
				objPropertyGridControl.SelectedObject = null;
			}
			else if (e.Node.ParentNode == variablesNode) {
				// Only children of the Variables branch feed the grid; focusing a function or a
				// branch node leaves the last selection shown.
				objPropertyGridControl.SelectedObject = e.Node.Tag;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Run
		/// </summary>
		public void Run()
		{
			// The tab switches before running so output appears while the script writes to it.
			xtraTabControl.SelectedTabPage = outputXtraTabPage;
			// Run never calls Compile, so it acts on whatever the last Compile left in the script.
			script.Run();
		}

		/// <summary>
		/// Compile
		/// </summary>
		public void Compile()
		{
			// Everything from clearing through filling sits in one try, so a null node, a compile
			// error or a bad cast all end in the same failure box.
			try
			{
				// Old children go first so a failed compile leaves both branches empty rather than
				// showing the previous script's entries.
				variablesNode.Nodes.Clear();
				functionsNode.Nodes.Clear();

				script.Compile(codeScriptEdit.Text);

				// The variables are read by position through Count and GetByIndex; an element that
				// is not a VariableElement makes the cast throw into the catch.
				for (int i = 0; i < script.mainFunction.variables.Count; i++)
				{
					VariableElement ve = (VariableElement)script.mainFunction.variables.GetByIndex(i);

					// Only variables of the main function are listed; each node keeps its
					// VariableElement in Tag for the property grid.
					TreeListNode node = objectsTreeList.AppendNode(new string[]{ve.name}, variablesNode.Id);
					node.Tag = ve;
				}

				// Handler nodes also keep their object in Tag, but the focus handler never sends
				// them to the grid.
				ExternFunctionHandler[] functions = script.GetExternFunctionHandlers();
				foreach (ExternFunctionHandler function in functions)
				{
					TreeListNode node = objectsTreeList.AppendNode(new string[]{function.functionName}, functionsNode.Id);
					node.Tag = function;
				}
			}
			catch (Exception ex)
			{
				// Error on compile
				DevExpress.XtraEditors.XtraMessageBox.Show("Script compile failed!\n" + ex.Message, "Script Compile", MessageBoxButtons.OK , MessageBoxIcon.Error,MessageBoxDefaultButton.Button1);
				// Returning here skips the success message; nodes added before the failure stay in
				// the tree.
				return;
			}

			// Compile OK
			DevExpress.XtraEditors.XtraMessageBox.Show("Compile succeded!", "Script Compile", MessageBoxButtons.OK , MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}

		#endregion

		#region Dispose

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Contained components are disposed only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Cyvalio.Script.Utils.ScriptPattern scriptPattern1 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern2 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern3 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern4 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern5 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern6 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern7 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern8 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern9 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern10 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern11 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern12 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern13 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern14 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern15 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern16 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern17 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern18 = new Cyvalio.Script.Utils.ScriptPattern();
			Cyvalio.Script.Utils.ScriptPattern scriptPattern19 = new Cyvalio.Script.Utils.ScriptPattern();
			this.xtraTabControl = new DevExpress.XtraTab.XtraTabControl();
			this.codeXtraTabPage = new DevExpress.XtraTab.XtraTabPage();
			this.codeScriptEdit = new Cyvalio.Script.Controls.ScriptEdit();
			this.outputXtraTabPage = new DevExpress.XtraTab.XtraTabPage();
			this.outputRichTextBox = new Cyvalio.Script.Controls.RichTextBoxEx();
			this.objectsXtraTabPage = new DevExpress.XtraTab.XtraTabPage();
			this.objectsSplitContainerControl = new DevExpress.XtraEditors.SplitContainerControl();
			this.objectsTreeList = new DevExpress.XtraTreeList.TreeList();
			this.objectTreeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.objPropertyGridControl = new DevExpress.XtraVerticalGrid.PropertyGridControl();
			((System.ComponentModel.ISupportInitialize)(this.xtraTabControl)).BeginInit();
			this.xtraTabControl.SuspendLayout();
			this.codeXtraTabPage.SuspendLayout();
			this.outputXtraTabPage.SuspendLayout();
			this.objectsXtraTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.objectsSplitContainerControl)).BeginInit();
			this.objectsSplitContainerControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.objectsTreeList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.objPropertyGridControl)).BeginInit();
			this.SuspendLayout();
			// 
			// xtraTabControl
			// 
			this.xtraTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xtraTabControl.HeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Bottom;
			this.xtraTabControl.Location = new System.Drawing.Point(2, 2);
			this.xtraTabControl.Name = "xtraTabControl";
			this.xtraTabControl.SelectedTabPage = this.codeXtraTabPage;
			this.xtraTabControl.Size = new System.Drawing.Size(754, 634);
			this.xtraTabControl.TabIndex = 0;
			this.xtraTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
																						   this.codeXtraTabPage,
																						   this.outputXtraTabPage,
																						   this.objectsXtraTabPage});
			// 
			// codeXtraTabPage
			// 
			this.codeXtraTabPage.Controls.Add(this.codeScriptEdit);
			this.codeXtraTabPage.Name = "codeXtraTabPage";
			this.codeXtraTabPage.Padding = new System.Windows.Forms.Padding(2);
			this.codeXtraTabPage.Size = new System.Drawing.Size(745, 604);
			this.codeXtraTabPage.Text = "Code";
			// 
			// codeScriptEdit
			// 
			this.codeScriptEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.codeScriptEdit.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.codeScriptEdit.Location = new System.Drawing.Point(2, 2);
			this.codeScriptEdit.Name = "codeScriptEdit";
			this.codeScriptEdit.Padding = new System.Windows.Forms.Padding(1);
			scriptPattern1.ForeColor = System.Drawing.Color.Blue;
			scriptPattern1.Pattern = "[^\\w]*(var)\\s";
			scriptPattern2.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(64)), ((System.Byte)(0)));
			scriptPattern2.Pattern = "[^\\w]*(function)[\\s|\\(]";
			scriptPattern3.ForeColor = System.Drawing.Color.Maroon;
			scriptPattern3.Pattern = "(\\\"[^\\\"]*\\\")";
			scriptPattern4.ForeColor = System.Drawing.Color.Maroon;
			scriptPattern4.Pattern = "(\\'[^\\']*\\')";
			scriptPattern5.ForeColor = System.Drawing.Color.Blue;
			scriptPattern5.Pattern = "[^\\w](this)\\.";
			scriptPattern6.ForeColor = System.Drawing.Color.Blue;
			scriptPattern6.Pattern = "[^\\w](if)[\\s|\\(]";
			scriptPattern7.ForeColor = System.Drawing.Color.Blue;
			scriptPattern7.Pattern = "[^\\w](else)[\\s^\\{]+";
			scriptPattern8.ForeColor = System.Drawing.Color.Blue;
			scriptPattern8.Pattern = "[^\\w](switch)[\\s|\\(]";
			scriptPattern9.ForeColor = System.Drawing.Color.Blue;
			scriptPattern9.Pattern = "[^\\w](case)\\s";
			scriptPattern10.ForeColor = System.Drawing.Color.Blue;
			scriptPattern10.Pattern = "[^\\w](return)[\\s^\\n^\\;]+";
			scriptPattern11.ForeColor = System.Drawing.Color.Blue;
			scriptPattern11.Pattern = "[^\\w](break)[\\s^\\n^\\;]+";
			scriptPattern12.ForeColor = System.Drawing.Color.Blue;
			scriptPattern12.Pattern = "[^\\w](default)\\s";
			scriptPattern13.ForeColor = System.Drawing.Color.Blue;
			scriptPattern13.Pattern = "[^\\w](for)[\\s^\\(^\\n]+";
			scriptPattern14.ForeColor = System.Drawing.Color.Blue;
			scriptPattern14.Pattern = "[^\\w](do)[\\s^\\(^\\n]+";
			scriptPattern15.ForeColor = System.Drawing.Color.Blue;
			scriptPattern15.Pattern = "[^\\w](while)[\\s^\\(^\\n]+";
			scriptPattern16.ForeColor = System.Drawing.Color.Blue;
			scriptPattern16.Pattern = "[^\\w](loop)[\\s^\\(^\\n]+";
			scriptPattern17.ForeColor = System.Drawing.Color.Green;
			scriptPattern17.Pattern = "\\/\\/[^\\n]*";
			scriptPattern18.ForeColor = System.Drawing.Color.Green;
			scriptPattern18.Pattern = "\\/\\*.*\\*\\/";
			scriptPattern19.ForeColor = System.Drawing.Color.Navy;
			scriptPattern19.Pattern = "[^\\w]*(ext)\\.([^\\(\\b]*)\\(";
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern1);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern2);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern3);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern4);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern5);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern6);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern7);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern8);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern9);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern10);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern11);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern12);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern13);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern14);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern15);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern16);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern17);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern18);
			this.codeScriptEdit.ScriptPatterns.Add(scriptPattern19);
			this.codeScriptEdit.Size = new System.Drawing.Size(741, 600);
			this.codeScriptEdit.TabIndex = 0;
			this.codeScriptEdit.Text = "var a = 10;\nvar b = 20;\nvar c;\n\na = 15;\n\next.print(\'test\');";
			this.codeScriptEdit.TextPadding = new System.Windows.Forms.Padding(2);
			// 
			// outputXtraTabPage
			// 
			this.outputXtraTabPage.Controls.Add(this.outputRichTextBox);
			this.outputXtraTabPage.Name = "outputXtraTabPage";
			this.outputXtraTabPage.Padding = new System.Windows.Forms.Padding(2);
			this.outputXtraTabPage.Size = new System.Drawing.Size(745, 604);
			this.outputXtraTabPage.Text = "Output";
			// 
			// outputRichTextBox
			// 
			this.outputRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.outputRichTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.outputRichTextBox.Location = new System.Drawing.Point(2, 2);
			this.outputRichTextBox.Name = "outputRichTextBox";
			this.outputRichTextBox.ReadOnly = true;
			this.outputRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedBoth;
			this.outputRichTextBox.Size = new System.Drawing.Size(741, 600);
			this.outputRichTextBox.TabIndex = 0;
			this.outputRichTextBox.Text = "";
			// 
			// objectsXtraTabPage
			// 
			this.objectsXtraTabPage.Controls.Add(this.objectsSplitContainerControl);
			this.objectsXtraTabPage.Name = "objectsXtraTabPage";
			this.objectsXtraTabPage.Padding = new System.Windows.Forms.Padding(2);
			this.objectsXtraTabPage.Size = new System.Drawing.Size(745, 604);
			this.objectsXtraTabPage.Text = "Objects";
			// 
			// objectsSplitContainerControl
			// 
			this.objectsSplitContainerControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.objectsSplitContainerControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.objectsSplitContainerControl.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
			this.objectsSplitContainerControl.Location = new System.Drawing.Point(2, 2);
			this.objectsSplitContainerControl.Name = "objectsSplitContainerControl";
			// 
			// objectsSplitContainerControl.Panel1
			// 
			this.objectsSplitContainerControl.Panel1.Controls.Add(this.objectsTreeList);
			this.objectsSplitContainerControl.Panel1.Text = "Panel1";
			// 
			// objectsSplitContainerControl.Panel2
			// 
			this.objectsSplitContainerControl.Panel2.Controls.Add(this.objPropertyGridControl);
			this.objectsSplitContainerControl.Panel2.Text = "Panel2";
			this.objectsSplitContainerControl.Size = new System.Drawing.Size(741, 600);
			this.objectsSplitContainerControl.SplitterPosition = 310;
			this.objectsSplitContainerControl.TabIndex = 0;
			this.objectsSplitContainerControl.Text = "splitContainerControl1";
			// 
			// objectsTreeList
			// 
			this.objectsTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																										   this.objectTreeListColumn});
			this.objectsTreeList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.objectsTreeList.Location = new System.Drawing.Point(0, 0);
			this.objectsTreeList.Name = "objectsTreeList";
			this.objectsTreeList.BeginUnboundLoad();
			this.objectsTreeList.AppendNode(new object[] {
															 "Script"}, -1);
			this.objectsTreeList.AppendNode(new object[] {
															 "Functions"}, 0);
			this.objectsTreeList.AppendNode(new object[] {
															 "Variables"}, 0);
			this.objectsTreeList.EndUnboundLoad();
			this.objectsTreeList.OptionsBehavior.Editable = false;
			this.objectsTreeList.OptionsMenu.EnableColumnMenu = false;
			this.objectsTreeList.OptionsMenu.EnableFooterMenu = false;
			this.objectsTreeList.OptionsView.ShowColumns = false;
			this.objectsTreeList.OptionsView.ShowRoot = false;
			this.objectsTreeList.Size = new System.Drawing.Size(310, 596);
			this.objectsTreeList.TabIndex = 0;
			this.objectsTreeList.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.objectsTreeList_FocusedNodeChanged);
			// 
			// objectTreeListColumn
			// 
			this.objectTreeListColumn.Caption = "Objects";
			this.objectTreeListColumn.FieldName = "Objects";
			this.objectTreeListColumn.Name = "objectTreeListColumn";
			this.objectTreeListColumn.OptionsColumn.AllowEdit = false;
			this.objectTreeListColumn.OptionsColumn.AllowMove = false;
			this.objectTreeListColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.objectTreeListColumn.OptionsColumn.AllowSize = false;
			this.objectTreeListColumn.OptionsColumn.AllowSort = false;
			this.objectTreeListColumn.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
			this.objectTreeListColumn.Visible = true;
			this.objectTreeListColumn.VisibleIndex = 0;
			// 
			// objPropertyGridControl
			// 
			this.objPropertyGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.objPropertyGridControl.Location = new System.Drawing.Point(0, 0);
			this.objPropertyGridControl.Name = "objPropertyGridControl";
			this.objPropertyGridControl.Size = new System.Drawing.Size(421, 596);
			this.objPropertyGridControl.TabIndex = 0;
			// 
			// ScriptDebugger
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xtraTabControl);
			this.Name = "ScriptDebugger";
			this.Padding = new System.Windows.Forms.Padding(2);
			this.Size = new System.Drawing.Size(758, 638);
			this.Load += new System.EventHandler(this.ScriptDebugger_Load);
			((System.ComponentModel.ISupportInitialize)(this.xtraTabControl)).EndInit();
			this.xtraTabControl.ResumeLayout(false);
			this.codeXtraTabPage.ResumeLayout(false);
			this.outputXtraTabPage.ResumeLayout(false);
			this.objectsXtraTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.objectsSplitContainerControl)).EndInit();
			this.objectsSplitContainerControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.objectsTreeList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.objPropertyGridControl)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
