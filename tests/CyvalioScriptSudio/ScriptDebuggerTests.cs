/*
 * Tests the debugger control hosted in a form that each test builds anew, since xUnit creates one
 * instance per test. The constructor shows the form, pumps events so the controls are created, and
 * finds the tab control and the object tree by index: page 0 holds the editor, page 1 the output
 * box and page 2 a split with the tree on the left and a property grid on the right. In the tree,
 * the root's first child lists functions and its second the variables, which Variables returns.
 */
using System.Linq;
using System.Windows.Forms;
using Cyvalio.Script.Controls;
using Cyvalio.Script.Scripting;
using Cyvalio.Script.Sudio.Controls;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace Tests.CyvalioScriptSudio
{
    public class ScriptDebuggerTests
    {
        readonly Form host = new Form();
        readonly ScriptDebugger debugger = new ScriptDebugger();
        readonly XtraTabControl tabs;
        readonly TreeList tree;

        public ScriptDebuggerTests()
        {
            host.Controls.Add(debugger);
            host.Show();
            Application.DoEvents();
            tabs = (XtraTabControl)debugger.Controls[0];
            SplitContainer split = (SplitContainer)tabs.TabPages[2].Controls[0];
            tree = (TreeList)split.Panel1.Controls[0];
        }

        TreeListNode Variables { get { return tree.Nodes[0].Nodes[1]; } }

        [Fact]
        public void ScaledLineNumbersLeaveTheCodeVisible()
        {
            // The editor is found among all descendants; its panel holds the line-number strip at
            // 0 and the text box at 1, and the box must start at or right of the strip's edge.
            ScriptEdit edit = (ScriptEdit)Controls(debugger).First(c => c is ScriptEdit);
            Control strip = edit.Controls[0].Controls[0], box = edit.Controls[0].Controls[1];
            Assert.True(box.Left >= strip.Right, box.Left + " < " + strip.Right);
        }

        /// <summary>
        /// Flattens the tree of controls depth-first, each control before its descendants.
        /// </summary>
        static Control[] Controls(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x))).ToArray(); }

        [Fact]
        public void CompileListsTheScriptObjectsAndRunPrintsToOutput()
        {
            // Compiling the default script shows one message box, whose text is matched as spelt,
            // and fills the tree with its variables a, b and c and functions msgbox and print.
            Assert.Equal(new[] { "Compile succeded!" }, ModalDialogs.CloseWhile(debugger.Compile));
            Assert.Equal(new[] { "a", "b", "c" }, Enumerable.Range(0, 3).Select(i => Variables.Nodes[i].Text));
            TreeListNode functions = tree.Nodes[0].Nodes[0];
            Assert.Equal(new[] { "msgbox", "print" }, Enumerable.Range(0, ((TreeNode)functions).Nodes.Count).Select(i => functions.Nodes[i].Text));

            tabs.SelectedTabPage = (XtraTabPage)tabs.TabPages[2];
            Application.DoEvents();
            // Selecting a variable node must put that VariableElement into the property grid.
            tree.SelectedNode = Variables.Nodes[0];
            PropertyGrid grid = (PropertyGrid)((SplitContainer)tabs.TabPages[2].Controls[0]).Panel2.Controls[0];
            Assert.Equal("a", ((VariableElement)grid.SelectedObject).Name);

            // Running switches to the output page and prints test.
            debugger.Run();
            Assert.Same(tabs.TabPages[1], tabs.SelectedTabPage);
            Assert.Equal("test", ((RichTextBoxEx)tabs.TabPages[1].Controls[0]).Text);
            host.Dispose();
        }

        [Fact]
        public void CompileErrorIsReportedAndLeavesTheListsEmpty()
        {
            // The first compile succeeds and fills the lists; the failing compile must then report
            // the script's error inside the debugger's own heading and empty the variables again.
            ModalDialogs.CloseWhile(debugger.Compile);
            ((ScriptEdit)tabs.TabPages[0].Controls[0]).Text = "var a = 1;\nx = 2;";
            string message = ModalDialogs.CloseWhile(debugger.Compile).Single();
            Assert.StartsWith("Script compile failed!\nScript compilation failed!", message);
            Assert.Contains("Variable [x] not declared!", message);
            Assert.Empty(((TreeNode)Variables).Nodes);
            host.Dispose();
        }
    }
}
