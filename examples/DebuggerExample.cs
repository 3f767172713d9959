/*
 * Shows a script debugger filling the form, with a strip of buttons at the top that call the
 * debugger's Compile and Run.
 */
using System.Drawing;
using System.Windows.Forms;
using Cyvalio.Script.Sudio.Controls;

namespace Examples
{
    /// <summary>
    /// The Cyvalio.Script.Sudio ScriptDebugger with buttons for its public Compile and Run.
    /// </summary>
    class DebuggerExample : Form
    {
        public DebuggerExample()
        {
            Text = "Script Debugger";
            ClientSize = new Size(760, 560);
            ScriptDebugger debugger = new ScriptDebugger();
            debugger.Dock = DockStyle.Fill;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.Height = 32;
            Button compile = new Button();
            compile.Text = "Compile";
            compile.Click += delegate { debugger.Compile(); };
            Button run = new Button();
            run.Text = "Run";
            run.Click += delegate { debugger.Run(); };
            buttons.Controls.AddRange(new Control[] { compile, run });

            // The debugger is added first, so it docks last and fills the space the top strip
            // leaves.
            Controls.AddRange(new Control[] { debugger, buttons });
        }
    }
}
