/*
 * Builds a form with a highlighted script editor, a read-only output box and Run and Colour
 * buttons. Each Run uses a new Script with an ExternOutput tied to the output box. It compiles the
 * editor's text and runs it, and any exception's message goes to the box instead. The editor
 * colours its text with the regular expressions it is given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cyvalio.Script.Controls;
using Cyvalio.Script.Forms;
using Cyvalio.Script.Scripting;
using Cyvalio.Script.Scripting.Extern;
using Cyvalio.Script.Utils;

namespace Examples
{
    /// <summary>
    /// The Cyvalio.Script library: a ScriptEdit holding a script, Run compiles and runs it with ExternOutput into the
    /// box below, Colour opens ColorEditForm and writes the chosen colour there.
    /// </summary>
    class ScriptExample : Form
    {
        ScriptEdit scriptEdit = new ScriptEdit();
        RichTextBoxEx output = new RichTextBoxEx();

        public ScriptExample()
        {
            Text = "Cyvalio Script";
            ClientSize = new Size(520, 400);
            scriptEdit.Dock = DockStyle.Fill;
            // The patterns mark the keyword var, single-quoted strings, the ext. prefix and whole
            // numbers.
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("\\b(var)\\b", Color.Blue));
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("'[^']*'", Color.Brown));
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("\\b(ext)\\.", Color.Purple));
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("\\b(\\d+)\\b", Color.Red));
            // The sample sets a = 6 × 7 = 42 and passes the string and then 42 to ext.print.
            scriptEdit.Text = "var a = 6;\nvar b = 7;\nvar s = 'a * b: ';\na = a * b;\next.print(s);\next.print(a);\n";
            output.Dock = DockStyle.Bottom;
            output.Height = 120;
            output.ReadOnly = true;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.Height = 32;
            Button run = new Button();
            run.Text = "Run";
            run.Click += delegate { RunScript(); };
            Button colour = new Button();
            colour.Text = "Colour";
            colour.Click += delegate { PickColour(); };
            buttons.Controls.AddRange(new Control[] { run, colour });

            // scriptEdit is added first, so it fills what the bottom output box and the top
            // buttons leave.
            Controls.AddRange(new Control[] { scriptEdit, output, buttons });
        }

        void RunScript()
        {
            Script script = new Script();
            // The ExternOutput is not held in a variable; its constructor is given the script and
            // the box.
            new ExternOutput(script, output);
            try
            {
                script.Compile(scriptEdit.Text);
                script.Run();
                // A line break after each successful run keeps the output of separate runs apart.
                output.AppendText(ScriptPattern.newLine);
            }
            catch (Exception e)
            {
                // A compile or run error only appends its message, and the form stays usable.
                output.AppendText(e.Message + ScriptPattern.newLine);
            }
        }

        void PickColour()
        {
            // The colour dialog opens on SteelBlue and is disposed when it closes.
            using (ColorEditForm form = new ColorEditForm(Color.SteelBlue))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    output.AppendText("Colour: " + form.SelectedColor + ScriptPattern.newLine);
            }
        }
    }
}
