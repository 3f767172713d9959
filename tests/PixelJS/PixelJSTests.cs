/*
 * Tests the scripting node through a vvvv NodeHost: pins declared by the script, saving and
 * loading its file, reporting errors in the code editor, applying edits and calling external
 * libraries. Each test instance makes its own temporary directory and makes it the working
 * directory, so the relative file names used here land in it. Dispose closes any editor forms left
 * open, restores the directory and deletes the temporary one. Node writes the script file and
 * opens node 7 of demo.v4p in that directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cyvalio.Script.Controls;
using PixelJS.Forms;
using VVVV.Hosting;
using VVVV.PluginInterfaces.V2;
using Xunit;

namespace Tests.PixelJS
{
    public class PixelJSTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can restore the process-wide working directory that the constructor
        /// changes.
        /// </summary>
        readonly string previousDirectory = Environment.CurrentDirectory;
        readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public PixelJSTests()
        {
            Directory.CreateDirectory(directory);
            Environment.CurrentDirectory = directory;
        }

        public void Dispose()
        {
            // Editor forms opened by a test are disposed here, so a later test's Single lookup
            // finds only its own form.
            foreach (Form form in Application.OpenForms.OfType<CodeEditForm>().Where(f => !f.IsDisposed).ToList())
                form.Dispose();
            Environment.CurrentDirectory = previousDirectory;
            // Deleted recursively, together with the files the node wrote.
            Directory.Delete(directory, true);
        }

        // A node of the patch demo.v4p whose script file holds script, as vvvv keeps it.
        static NodeHost Node(string script)
        {
            // Written before the host is created, so the node finds its script in the file.
            File.WriteAllText("demo_JS_7.xml", script);
            // The patch path is absolute, which lets the Save test change the working directory
            // and still find the file beside the patch.
            return new NodeHost(typeof(global::PixelJS.PixelJS), Path.Combine(Environment.CurrentDirectory, "demo.v4p"), 7);
        }

        /// <summary>
        /// Declares an input and an output number pin; OnInit hooks Double to input changes and
        /// logs ready, and Double writes each input value times two.
        /// </summary>
        const string Doubler =
            "var input = new PinIn(\"Input\", \"number\");\n" +
            "var output = new PinOut('Output', 'number');\n" +
            "function Double() {\n" +
            "  var values = [];\n" +
            "  for (var i = 0; i < input.values.length; i++) values.push(input.values[i] * 2);\n" +
            "  output.SetValues(values);\n" +
            "}\n" +
            "function OnInit() {\n" +
            "  input.OnChange.Add(Double);\n" +
            "  PixelJS.Log('ready');\n" +
            "}\n";

        [Fact]
        public void ScriptPinsRunInTheHost()
        {
            NodeHost host = Node(Doubler);
            // The first Evaluate runs the script and its OnInit, which logs ready.
            host.Evaluate();
            Assert.Contains("Message: ready", host.Logger.Lines);

            // Setting Input, banging Run and evaluating makes Double write 1*2 = 2 and 2.5*2 = 5.
            host.Pin<ValuePin>("Input").Values = new[] { 1, 2.5 };
            host.Bang("Run");
            host.Evaluate();
            Assert.Equal(new[] { 2, 5.0 }, host.Pin<ValuePin>("Output").Values);
            // RunState reads OK after a clean run, and the Script pin holds the file's text
            // unchanged.
            Assert.Equal("OK", host.Pin<Pin<string>>("RunState")[0]);
            Assert.Equal(Doubler, host.Pin<Pin<string>>("Script")[0]);
        }

        [Fact]
        public void SaveAndLoadKeepTheScriptInTheNodesFile()
        {
            NodeHost host = Node(Doubler);
            // The file is removed, so Save must write it anew.
            File.Delete("demo_JS_7.xml");
            // The file is kept beside the patch whatever the working directory is.
            Environment.CurrentDirectory = previousDirectory;
            host.Bang("Save");
            host.Evaluate();
            Environment.CurrentDirectory = directory;
            Assert.Equal(Doubler, File.ReadAllText("demo_JS_7.xml"));

            // Loading a script that declares only Input drops the Output pin of the earlier
            // script.
            File.WriteAllText("demo_JS_7.xml", "var input = new PinIn('Input', 'number');");
            host.Bang("Load");
            host.Evaluate();
            Assert.Equal("var input = new PinIn('Input', 'number');", host.Pin<Pin<string>>("Script")[0]);
            Assert.True(host.HasPin("Input"));
            Assert.False(host.HasPin("Output"));
        }

        [Fact]
        public void BlocksOutsideFunctionsRunAndAnUnclosedBraceEndsTheScan()
        {
            // The for block's braces lie outside any function yet it runs, giving [0, 1]; the {
            // left open in the closing comment does not stop the script.
            NodeHost host = Node("var output = new PinOut('Output', 'number');\nvar v = [];\nfor (var i = 0; i < 2; i++) { v.push(i); }\noutput.SetValues(v);\n// {");
            Assert.Equal("OK", RunState(host));
            Assert.Equal(new double[] { 0, 1 }, host.Pin<ValuePin>("Output").Values);
        }

        [Fact]
        public void ScriptErrorOpensTheEditorAtItsLine()
        {
            // The call on the third line, line index 2, fails.
            NodeHost host = Node("var output = new PinOut('Output', 'number');\nvar a = 1;\nnotDefined();");
            Assert.StartsWith("Error: notDefined", RunState(host));
            CodeEditForm form = Application.OpenForms.OfType<CodeEditForm>().Single(f => !f.IsDisposed);
            Assert.Equal("notDefined is not defined", form.Controls.OfType<Label>().Single().Text);
            // The text box is reached through the editor's control tree: its first child, then
            // that child's second.
            RichTextBox box = (RichTextBox)form.Controls.OfType<ScriptEdit>().Single().Controls[0].Controls[1];
            box.Select(box.GetFirstCharIndexFromLine(2), 1);
            Assert.Equal(System.Drawing.Color.Maroon.ToArgb(), box.SelectionBackColor.ToArgb());
        }

        /// <summary>
        /// Bangs Run and evaluates, then returns the RunState text.
        /// </summary>
        static string RunState(NodeHost host)
        {
            host.Bang("Run");
            host.Evaluate();
            return host.Pin<Pin<string>>("RunState")[0];
        }

        [Fact]
        public void EditCodeOpensTheEditorAndOkAppliesTheScript()
        {
            NodeHost host = Node(Doubler);
            // Banging Edit Code and evaluating opens the editor with the current script.
            host.Bang("Edit Code");
            host.Evaluate();
            CodeEditForm form = Application.OpenForms.OfType<CodeEditForm>().Single(f => !f.IsDisposed);
            ScriptEdit edit = form.Controls.OfType<ScriptEdit>().Single();
            Assert.Equal(Doubler, edit.Text);

            edit.Text = "var sum = new PinOut('Sum', 'number');\nsum.SetValues([1 + 2]);";
            // Clicking OK and pumping messages closes the form and applies the edit: the Sum pin
            // shows 1 + 2 = 3, Output is gone and the file holds the new text.
            form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            Application.DoEvents();
            Assert.True(form.IsDisposed);
            Assert.Equal(edit.Text, host.Pin<Pin<string>>("Script")[0]);
            Assert.Equal(new double[] { 3 }, host.Pin<ValuePin>("Sum").Values);
            Assert.False(host.HasPin("Output"));
            Assert.Equal(edit.Text, File.ReadAllText("demo_JS_7.xml"));
        }

        [Fact]
        public void ExternalLibraryShowsItsMessageBox()
        {
            NodeHost host = Node(
                "var input = new PinIn('Input', 'number');\n" +
                "function Greet() { Ext.Base.MessageBox('hi'); }\n" +
                "function OnInit() { input.OnChange.Add(Greet); PixelJS.LoadExternalLib('ExternalPxLib.dll'); }\n");
            // The first Evaluate runs OnInit, which loads the library.
            host.Evaluate();
            host.Pin<ValuePin>("Input").Values = new double[] { 1 };
            host.Evaluate();
            // The message box opens during this Evaluate, run inside CloseWhile so the modal box
            // is closed and its text "hi" returned.
            Assert.Equal(new[] { "hi" }, ModalDialogs.CloseWhile(host.Evaluate));
        }

        [Fact]
        public void CallToAnUnknownModuleIsSkipped()
        {
            NodeHost host = Node("AddExternalCall('Nowhere', 'Log', ['x']); PixelJS.Log('after');");
            // The call naming an unknown module is skipped, and the script goes on to log after.
            host.Evaluate();
            Assert.Equal(new[] { "Message: after" }, host.Logger.Lines);
            // A second Evaluate adds no line, so the script ran only once.
            host.Evaluate();
            Assert.Single(host.Logger.Lines);
        }
    }
}
