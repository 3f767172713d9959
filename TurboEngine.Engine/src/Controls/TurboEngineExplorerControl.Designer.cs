namespace TurboEngine.Engine.Controls
{
    partial class TurboEngineExplorerControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Engine");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TurboEngineExplorerControl));
            this.objectTreePanel = new System.Windows.Forms.Panel();
            this.objectsTreeView = new System.Windows.Forms.TreeView();
            this.objectsImageList = new System.Windows.Forms.ImageList(this.components);
            this.toolsPanel = new System.Windows.Forms.Panel();
            this.toolsTopPanel = new System.Windows.Forms.Panel();
            this.objPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.toolBottomPanel = new System.Windows.Forms.Panel();
            this.toolsSplitter = new System.Windows.Forms.Splitter();
            this.objContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createSceneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createContainerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createFlatPlaneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createMeshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createLightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createVehicleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.objectTreePanel.SuspendLayout();
            this.toolsPanel.SuspendLayout();
            this.toolsTopPanel.SuspendLayout();
            this.objContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // objectTreePanel
            // 
            this.objectTreePanel.Controls.Add(this.objectsTreeView);
            this.objectTreePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.objectTreePanel.Location = new System.Drawing.Point(0, 0);
            this.objectTreePanel.Name = "objectTreePanel";
            this.objectTreePanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.objectTreePanel.Size = new System.Drawing.Size(250, 233);
            this.objectTreePanel.TabIndex = 0;
            // 
            // objectsTreeView
            // 
            this.objectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectsTreeView.ImageIndex = 0;
            this.objectsTreeView.ImageList = this.objectsImageList;
            this.objectsTreeView.LabelEdit = true;
            this.objectsTreeView.Location = new System.Drawing.Point(0, 0);
            this.objectsTreeView.Name = "objectsTreeView";
            treeNode1.Name = "Engine";
            treeNode1.Text = "Engine";
            this.objectsTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.objectsTreeView.SelectedImageIndex = 0;
            this.objectsTreeView.ShowRootLines = false;
            this.objectsTreeView.Size = new System.Drawing.Size(250, 231);
            this.objectsTreeView.TabIndex = 0;
            this.objectsTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.objectsTreeView_AfterLabelEdit);
            this.objectsTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.objectsTreeView_MouseUp);
            this.objectsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.objectsTreeView_AfterSelect);
            this.objectsTreeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.objectsTreeView_BeforeLabelEdit);
            // 
            // objectsImageList
            // 
            this.objectsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("objectsImageList.ImageStream")));
            this.objectsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.objectsImageList.Images.SetKeyName(0, "engine3.png");
            this.objectsImageList.Images.SetKeyName(1, "scene2.png");
            this.objectsImageList.Images.SetKeyName(2, "container.png");
            this.objectsImageList.Images.SetKeyName(3, "plane.png");
            this.objectsImageList.Images.SetKeyName(4, "mesh.png");
            this.objectsImageList.Images.SetKeyName(5, "light.png");
            this.objectsImageList.Images.SetKeyName(6, "vehicle1.png");
            // 
            // toolsPanel
            // 
            this.toolsPanel.Controls.Add(this.toolsTopPanel);
            this.toolsPanel.Controls.Add(this.toolBottomPanel);
            this.toolsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolsPanel.Location = new System.Drawing.Point(0, 238);
            this.toolsPanel.Name = "toolsPanel";
            this.toolsPanel.Size = new System.Drawing.Size(250, 242);
            this.toolsPanel.TabIndex = 1;
            // 
            // toolsTopPanel
            // 
            this.toolsTopPanel.Controls.Add(this.objPropertyGrid);
            this.toolsTopPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolsTopPanel.Location = new System.Drawing.Point(0, 0);
            this.toolsTopPanel.Name = "toolsTopPanel";
            this.toolsTopPanel.Padding = new System.Windows.Forms.Padding(1, 2, 1, 1);
            this.toolsTopPanel.Size = new System.Drawing.Size(250, 196);
            this.toolsTopPanel.TabIndex = 1;
            // 
            // objPropertyGrid
            // 
            this.objPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objPropertyGrid.HelpVisible = false;
            this.objPropertyGrid.Location = new System.Drawing.Point(1, 2);
            this.objPropertyGrid.Name = "objPropertyGrid";
            this.objPropertyGrid.Size = new System.Drawing.Size(248, 193);
            this.objPropertyGrid.TabIndex = 0;
            this.objPropertyGrid.ToolbarVisible = false;
            // 
            // toolBottomPanel
            // 
            this.toolBottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolBottomPanel.Location = new System.Drawing.Point(0, 196);
            this.toolBottomPanel.Name = "toolBottomPanel";
            this.toolBottomPanel.Size = new System.Drawing.Size(250, 46);
            this.toolBottomPanel.TabIndex = 0;
            this.toolBottomPanel.Visible = false;
            // 
            // toolsSplitter
            // 
            this.toolsSplitter.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolsSplitter.Location = new System.Drawing.Point(0, 233);
            this.toolsSplitter.Name = "toolsSplitter";
            this.toolsSplitter.Size = new System.Drawing.Size(250, 5);
            this.toolsSplitter.TabIndex = 2;
            this.toolsSplitter.TabStop = false;
            // 
            // objContextMenuStrip
            // 
            this.objContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createToolStripMenuItem,
            this.toolStripSeparator2,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator1,
            this.moveUpToolStripMenuItem,
            this.moveDownToolStripMenuItem});
            this.objContextMenuStrip.Name = "objContextMenuStrip";
            this.objContextMenuStrip.Size = new System.Drawing.Size(139, 104);
            this.objContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.objContextMenuStrip_Opening);
            // 
            // createToolStripMenuItem
            // 
            this.createToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createSceneToolStripMenuItem,
            this.createContainerToolStripMenuItem,
            this.createFlatPlaneToolStripMenuItem,
            this.createMeshToolStripMenuItem,
            this.createLightToolStripMenuItem,
            this.createVehicleToolStripMenuItem});
            this.createToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.create;
            this.createToolStripMenuItem.Name = "createToolStripMenuItem";
            this.createToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.createToolStripMenuItem.Text = "Create";
            // 
            // createSceneToolStripMenuItem
            // 
            this.createSceneToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("createSceneToolStripMenuItem.Image")));
            this.createSceneToolStripMenuItem.Name = "createSceneToolStripMenuItem";
            this.createSceneToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.createSceneToolStripMenuItem.Text = "Scene";
            this.createSceneToolStripMenuItem.Click += new System.EventHandler(this.createSceneToolStripMenuItem_Click);
            // 
            // createContainerToolStripMenuItem
            // 
            this.createContainerToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.container;
            this.createContainerToolStripMenuItem.Name = "createContainerToolStripMenuItem";
            this.createContainerToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.createContainerToolStripMenuItem.Text = "Container";
            this.createContainerToolStripMenuItem.Click += new System.EventHandler(this.createContainerToolStripMenuItem_Click);
            // 
            // createFlatPlaneToolStripMenuItem
            // 
            this.createFlatPlaneToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.plane;
            this.createFlatPlaneToolStripMenuItem.Name = "createFlatPlaneToolStripMenuItem";
            this.createFlatPlaneToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.createFlatPlaneToolStripMenuItem.Text = "Flat Plane";
            this.createFlatPlaneToolStripMenuItem.Click += new System.EventHandler(this.createFlatPlaneToolStripMenuItem_Click);
            // 
            // createMeshToolStripMenuItem
            // 
            this.createMeshToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.mesh;
            this.createMeshToolStripMenuItem.Name = "createMeshToolStripMenuItem";
            this.createMeshToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.createMeshToolStripMenuItem.Text = "Mesh";
            this.createMeshToolStripMenuItem.Click += new System.EventHandler(this.createMeshToolStripMenuItem_Click);
            // 
            // createLightToolStripMenuItem
            // 
            this.createLightToolStripMenuItem.Enabled = false;
            this.createLightToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.light;
            this.createLightToolStripMenuItem.Name = "createLightToolStripMenuItem";
            this.createLightToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.createLightToolStripMenuItem.Text = "Light";
            this.createLightToolStripMenuItem.Click += new System.EventHandler(this.createLightToolStripMenuItem_Click);
            // 
            // createVehicleToolStripMenuItem
            // 
            this.createVehicleToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.vehicle1;
            this.createVehicleToolStripMenuItem.Name = "createVehicleToolStripMenuItem";
            this.createVehicleToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.createVehicleToolStripMenuItem.Text = "Vehicle";
            this.createVehicleToolStripMenuItem.Click += new System.EventHandler(this.createVehicleToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(135, 6);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Enabled = false;
            this.deleteToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.delete;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.MouseUp += new System.Windows.Forms.MouseEventHandler(this.deleteToolStripMenuItem_MouseUp);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(135, 6);
            // 
            // moveUpToolStripMenuItem
            // 
            this.moveUpToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.move_up;
            this.moveUpToolStripMenuItem.Name = "moveUpToolStripMenuItem";
            this.moveUpToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.moveUpToolStripMenuItem.Text = "Move Up";
            this.moveUpToolStripMenuItem.Click += new System.EventHandler(this.moveUpToolStripMenuItem_Click);
            // 
            // moveDownToolStripMenuItem
            // 
            this.moveDownToolStripMenuItem.Image = global::TurboEngine.Engine.Properties.Resources.move_down;
            this.moveDownToolStripMenuItem.Name = "moveDownToolStripMenuItem";
            this.moveDownToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.moveDownToolStripMenuItem.Text = "Move Down";
            this.moveDownToolStripMenuItem.Click += new System.EventHandler(this.moveDownToolStripMenuItem_Click);
            // 
            // TurboEngineExplorerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolsPanel);
            this.Controls.Add(this.toolsSplitter);
            this.Controls.Add(this.objectTreePanel);
            this.Name = "TurboEngineExplorerControl";
            this.Size = new System.Drawing.Size(250, 480);
            this.objectTreePanel.ResumeLayout(false);
            this.toolsPanel.ResumeLayout(false);
            this.toolsTopPanel.ResumeLayout(false);
            this.objContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel objectTreePanel;
        private System.Windows.Forms.Panel toolsPanel;
        private System.Windows.Forms.Splitter toolsSplitter;
        private System.Windows.Forms.TreeView objectsTreeView;
        private System.Windows.Forms.ImageList objectsImageList;
        private System.Windows.Forms.Panel toolsTopPanel;
        private System.Windows.Forms.PropertyGrid objPropertyGrid;
        private System.Windows.Forms.Panel toolBottomPanel;
        private System.Windows.Forms.ContextMenuStrip objContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem createToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createSceneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createMeshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createContainerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createFlatPlaneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createLightToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem moveUpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createVehicleToolStripMenuItem;
    }
}
