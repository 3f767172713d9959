/*
 * Sets up a script editor window for a PixelJS node. It gives the editor colour patterns for
 * comments, strings and keywords, and adds a message label and OK and Cancel buttons. It places
 * the window from the node's settings, reading them first if they are empty. Each time the window
 * closes, it asks the node to save its settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cyvalio.Script.Controls;
using Cyvalio.Script.Utils;

namespace PixelJS.Forms
{
    /// <summary>
    /// The node's JavaScript editor: OK hands the edited script back to the node, Cancel or closing drops it. The
    /// window's bounds are kept in the node's settings.
    /// </summary>
    public class CodeEditForm : Form
    {
        private readonly global::PixelJS.PixelJS pixelJS;
        internal ScriptEdit scriptEdit;
        internal Label msgLabel;

        public CodeEditForm(global::PixelJS.PixelJS pxJS)
        {
            pixelJS = pxJS;
            Text = "PixelJS";

            scriptEdit = new ScriptEdit();
            scriptEdit.Dock = DockStyle.Fill;
            scriptEdit.Font = new Font("Courier New", 13, GraphicsUnit.Pixel);
            // Colours a line comment, from // up to the end of the line.
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("\\/\\/[^\\n]*", Color.Green));
            // A string runs from one quote to the next quote of the same kind. Single-quoted
            // strings get the same brown on the next line.
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("(\\\"[^\\\"]*\\\")", Color.Brown));
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("(\\'[^\\']*\\')", Color.Brown));
            // The \b anchors match whole words only, so "newer" is not coloured while "new" is.
            scriptEdit.ScriptPatterns.Add(new ScriptPattern("\\b(var|function|new|return|if|else|for|while|this)\\b", Color.Blue));

            msgLabel = new Label();
            msgLabel.Dock = DockStyle.Bottom;
            msgLabel.ForeColor = Color.Maroon;

            Button okButton = new Button();
            okButton.Text = "OK";
            // DialogResult is set before Close so that the caller of ShowDialog sees OK.
            okButton.Click += delegate { DialogResult = DialogResult.OK; Close(); };
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 32;
            // With RightToLeft flow, Cancel sits at the far right and OK is just left of it.
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });

            // Docking lays out the later-added controls first. So the buttons take the very
            // bottom, the label sits above them, and scriptEdit fills the space that is left.
            Controls.AddRange(new Control[] { scriptEdit, msgLabel, buttons });

            // The indexer reads below need the CF_ keys, so the settings are read in if nothing is
            // loaded yet.
            if (pixelJS.settings.Count == 0)
                pixelJS.ReadSettings();
            // Manual start position makes the window use the stored bounds instead of a placement
            // Windows picks.
            StartPosition = FormStartPosition.Manual;
            SetBounds((int)pixelJS.settings["CF_Left"], (int)pixelJS.settings["CF_Top"],
                (int)pixelJS.settings["CF_Width"], (int)pixelJS.settings["CF_Height"]);
            WindowState = (FormWindowState)pixelJS.settings["CF_WS"];
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Runs on every close, whether through OK, Cancel or the window's close box.
            pixelJS.SaveSettings();
            base.OnFormClosing(e);
        }
    }
}
