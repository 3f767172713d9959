/*
 * Hosts the engine control and its explorer on one form. The engine is created in OnLoad, not in
 * the constructor, and the explorer is bound to it right after. Menu items call the engine or the
 * control directly. Open refreshes the explorer's nodes only when the load succeeds, and closing
 * stops the animation before the form closes.
 */
using System;
using System.Windows.Forms;
using TurboEngine.Engine.Controls;
using TurboEngine.Engine.Utils;

namespace Examples
{
    /// <summary>
    /// The host of the TurboEngine.Engine engine: its control and its scene explorer on one form, with a menu for
    /// compositions (New, Open, Save), the animation (Play, Stop) and the keyboard mode (Camera, Vehicle).
    /// </summary>
    class EngineExample : Form
    {
        /// <summary>
        /// Both controls are built with the form; the control's Engine is used only after
        /// InitializeEngine runs in OnLoad.
        /// </summary>
        readonly TurboEngineControl engineControl = new TurboEngineControl { Dock = DockStyle.Fill };
        readonly TurboEngineExplorerControl explorer = new TurboEngineExplorerControl { Dock = DockStyle.Left, Width = 340 };

        public EngineExample()
        {
            Text = "TurboEngine";
            ClientSize = new System.Drawing.Size(1000, 640);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("New", null, delegate { engineControl.Engine.NewComposition(); });
            file.DropDownItems.Add("Open...", null, delegate { Open(); });
            file.DropDownItems.Add("Save...", null, delegate { Save(); });
            ToolStripMenuItem animation = new ToolStripMenuItem("Animation");
            animation.DropDownItems.Add("Play", null, delegate { engineControl.AnimationRunning = true; });
            animation.DropDownItems.Add("Stop", null, delegate { engineControl.AnimationRunning = false; });
            ToolStripMenuItem mode = new ToolStripMenuItem("Mode");
            mode.DropDownItems.Add("Camera", null, delegate { engineControl.KeyboardControl = EngineKeyboardControl.Camera; });
            mode.DropDownItems.Add("Vehicle", null, delegate { engineControl.KeyboardControl = EngineKeyboardControl.Vehicle; });
            menu.Items.AddRange(new ToolStripItem[] { file, animation, mode });
            // Controls added later are docked first: the menu takes the top, then the explorer the
            // left, and the engine control fills what is left.
            Controls.Add(engineControl);
            Controls.Add(explorer);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The engine must exist before SetEngine, since the explorer is handed
            // engineControl.Engine.
            engineControl.InitializeEngine();
            explorer.SetEngine(engineControl.Engine);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The animation is switched off before the base closing logic runs.
            engineControl.AnimationRunning = false;
            base.OnFormClosing(e);
        }

        void Open()
        {
            // If LoadComposition returns false, the explorer keeps its old nodes.
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Compositions (*.xml)|*.xml|All files|*.*" })
                if (dialog.ShowDialog(this) == DialogResult.OK && engineControl.Engine.LoadComposition(dialog.FileName))
                    explorer.UpdateNodes();
        }

        void Save()
        {
            // Any result of SaveComposition is ignored.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Compositions (*.xml)|*.xml|All files|*.*" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    engineControl.Engine.SaveComposition(dialog.FileName);
        }
    }
}
