/*
 * Keeps a WinForms tree view in step with a TEngine's scene graph and lets the user edit that
 * graph. SetEngine subscribes to the scene collection's child added, removed and property-changed
 * events, then builds the tree recursively under a fixed root node whose Tag is the engine. From
 * then on the handlers patch single nodes instead of rebuilding. Selecting a node shows its object
 * in the property grid and, for ITransformable objects, a transform editor in the bottom panel.
 * Context-menu commands create, delete, rename or reorder objects through the object model, with
 * selNode naming the node they act on.
 */
using System;
using System.Windows.Forms;
using TurboEngine.Engine.Controls.Forms;
using TurboEngine.Engine.Objects;

namespace TurboEngine.Engine.Controls
{
    public partial class TurboEngineExplorerControl : UserControl
    {
        /// <summary>
        /// Assigned by SetEngine; CreateTree and every create command dereference it, so SetEngine
        /// must run before UpdateNodes or the menu is used.
        /// </summary>
        private TEngine pEngine;
        /// <summary>
        /// Node the menu commands act on; set by AfterSelect and by MouseUp, where a right-click
        /// first moves it to the node under the cursor.
        /// </summary>
        private TreeNode selNode;
        /// <summary>
        /// Transform editor hosted in toolBottomPanel; reused while the panel is visible, otherwise
        /// created anew.
        /// </summary>
        private TransformEditUserControl teUserControl;
        /// <summary>
        /// Raised while a label edit writes the Name, so the property-changed handler does not set
        /// the node's Text while the tree view is still completing the edit.
        /// </summary>
        private bool ignoreObjPropChange = false;

        public TurboEngineExplorerControl()
        {
            InitializeComponent();
        }

        public void UpdateNodes()
        {
            // Clearing the grid first stops it from showing an object whose node is about to be
            // discarded.
            objPropertyGrid.SelectedObject = null;
            objectsTreeView.Nodes[0].Nodes.Clear();
            CreateTree();
        }
        /// <summary>
        /// Expects the Tag to hold an ObjectBase; only the label changes, and the icon and children
        /// stay as they are.
        /// </summary>
        private void UpdateTreeNode(TreeNode tn)
        {
            ObjectBase obj = (ObjectBase)tn.Tag;
            tn.Text = obj.Name;
        }
        private TreeNode FindTreeNode(TurboEngine.Engine.Objects.ObjectBase obj)
        {
            // Searches the whole tree from the engine root.
            return FindTreeNode(objectsTreeView.Nodes[0], obj);
        }
        /// <summary>
        /// Depth-first search by reference equality on Tag, returning null when nothing matches.
        /// For example, with Engine &gt; SceneA &gt; Box, a search for Box visits Engine, then
        /// SceneA, then Box.
        /// </summary>
        private TreeNode FindTreeNode(TreeNode pNode, TurboEngine.Engine.Objects.ObjectBase obj)
        {
            TreeNode resNode = null;
            // A null object maps to the root, so an added object whose Parent is null is attached
            // under the engine node.
            if (obj == null) return objectsTreeView.Nodes[0];
            if (pNode.Tag == obj)
                return pNode;
            if (pNode.Nodes.Count > 0)
            {
                foreach (TreeNode nd in pNode.Nodes)
                {
                    resNode = FindTreeNode(nd, obj);
                    if (resNode != null)
                        return resNode;
                }
            }
            return resNode;
        }
        /// <summary>
        /// Builds a node for obj and, recursively, its subtree, then attaches it to parentNode and
        /// returns it. Image indexes follow the key order in objectsImageList (1 scene, 2
        /// container, 3 plane, 4 mesh, 5 light, 6 vehicle); other types keep the tree's default
        /// index 0.
        /// </summary>
        private TreeNode CreateTreeNodes(TreeNode parentNode, ObjectBase obj)
        {
            TreeNode tn = new TreeNode(obj.Name);
            tn.Tag = obj;
            if (obj is Scene)
            {
                tn.ImageIndex = 1;
                tn.SelectedImageIndex = 1;
            }
            else if (obj is Vehicle)
            {
                tn.ImageIndex = 6;
                tn.SelectedImageIndex = 6;
            }
            else if (obj is Container)
            {
                tn.ImageIndex = 2;
                tn.SelectedImageIndex = 2;
            }
            else if (obj is FlatPlane)
            {
                tn.ImageIndex = 3;
                tn.SelectedImageIndex = 3;
            }
            else if (obj is Mesh)
            {
                tn.ImageIndex = 4;
                tn.SelectedImageIndex = 4;
            }
            else if (obj is Light)
            {
                tn.ImageIndex = 5;
                tn.SelectedImageIndex = 5;
            }

            parentNode.Nodes.Add(tn);
            // Children are walked only when pChildrenBrowsable is set, so other objects appear as
            // leaves even if they have children.
            if (obj.pChildrenBrowsable)
                if (obj.pChildren.Count > 0)
                {
                    foreach (ObjectBase o in obj.pChildren)
                    {
                        CreateTreeNodes(tn, o);
                    }
                }
            return tn;
        }
        /// <summary>
        /// Gives each scene in pEngine.pScenes its own subtree, in collection order.
        /// </summary>
        private void CreateTree()
        {
            objectsTreeView.Nodes[0].Nodes.Clear();
            foreach (Scene scn in pEngine.pScenes)
            {
                CreateTreeNodes(objectsTreeView.Nodes[0], scn);
            }
        }
        /// <summary>
        /// Requires a non-null engine with a non-null pScenes. The old engine stops raising
        /// parent/child events and loses this control's handlers before the new one is wired up and
        /// the tree is rebuilt.
        /// </summary>
        public void SetEngine(TEngine engine)
        {
            if(pEngine != null)
            {
                pEngine.TriggerParentChildEvents = false;
                // Its handlers are taken off too; a destroyed engine has no scenes left.
                pEngine.OnNewComposition -= new EventHandler(pEngine_OnNewComposition);
                if (pEngine.pScenes != null)
                {
                    pEngine.pScenes.ChildAdded -= new Objects.Events.ObjectBaseEventHandler(pScenes_ChildAdded);
                    pEngine.pScenes.ChildRemoved -= new Objects.Events.ObjectBaseEventHandler(pScenes_ChildRemoved);
                    pEngine.pScenes.ChildPropertyChanged -= new Objects.Events.ObjectBaseEventHandler(pScenes_ChildPropertyChanged);
                }
            }
            pEngine = engine;
            pEngine.TriggerParentChildEvents = true;
            // The root's Tag is what AfterSelect, BeforeLabelEdit and MouseUp test with "is
            // TEngine" to recognise the engine node.
            objectsTreeView.Nodes[0].Tag = engine;
            pEngine.pScenes.ChildAdded += new Objects.Events.ObjectBaseEventHandler(pScenes_ChildAdded);
            pEngine.pScenes.ChildRemoved += new Objects.Events.ObjectBaseEventHandler(pScenes_ChildRemoved);
            pEngine.pScenes.ChildPropertyChanged += new Objects.Events.ObjectBaseEventHandler(pScenes_ChildPropertyChanged);
            pEngine.OnNewComposition += new EventHandler(pEngine_OnNewComposition);
            CreateTree();
            objectsTreeView.Nodes[0].Expand();
        }

        /// <summary>
        /// Only clears the tree; scene nodes come back as ChildAdded fires or when UpdateNodes is
        /// called.
        /// </summary>
        private void pEngine_OnNewComposition(object sender, EventArgs e)
        {
            objectsTreeView.Nodes[0].Nodes.Clear();
            objPropertyGrid.SelectedObject = null;
        }

        /// <summary>
        /// Only the engine root is protected from renaming; every other node can be edited.
        /// </summary>
        private void objectsTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if(e.Node.Tag is TEngine)
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Only the label is refreshed. The handler is skipped while this control is writing a name
        /// from a label edit.
        /// </summary>
        private void pScenes_ChildPropertyChanged(object sender, Objects.Events.ObjectBaseEventArgs e)
        {
            if (ignoreObjPropChange)
                return;
            TreeNode tn = FindTreeNode(e.Object);
            if (tn != null)
                UpdateTreeNode(tn);
        }

        /// <summary>
        /// Removing the node drops its whole subtree; an object with no node is ignored.
        /// </summary>
        private void pScenes_ChildRemoved(object sender, Objects.Events.ObjectBaseEventArgs e)
        {
            TreeNode tn = FindTreeNode(e.Object);
            if (tn != null)
                tn.Remove();
        }

        /// <summary>
        /// Builds the new object's subtree under its parent's node and selects it, which fires
        /// AfterSelect and shows the object in the grid.
        /// </summary>
        private void pScenes_ChildAdded(object sender, Objects.Events.ObjectBaseEventArgs e)
        {
            TreeNode tn = FindTreeNode(e.Object.Parent);
            TreeNode tn2 = CreateTreeNodes(tn, e.Object);
            objectsTreeView.SelectedNode = tn2;
        }

        /// <summary>
        /// The engine root and non-transformable objects empty and hide the bottom panel. An
        /// ITransformable object reuses a visible editor by retargeting it, or creates one and
        /// sizes the panel to it.
        /// </summary>
        private void objectsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            selNode = e.Node;
            if (e.Node.Tag is TEngine)
            {
                objPropertyGrid.SelectedObject = pEngine;
                // Each hosted control is removed from the collection before it is disposed, until
                // none remain.
                while (toolBottomPanel.Controls.Count > 0)
                {
                    Control c = toolBottomPanel.Controls[0];
                    toolBottomPanel.Controls.RemoveAt(0);
                    c.Dispose();
                }
                toolBottomPanel.Visible = false;
            }
            else
            {
                ObjectBase obj = (ObjectBase)selNode.Tag;
                objPropertyGrid.SelectedObject = selNode.Tag;
                if (obj is ITransformable)
                {
                    // Panel visibility serves as the marker that teUserControl exists and is
                    // hosted.
                    if (toolBottomPanel.Visible)
                    {
                        teUserControl.SetTransformObject(((ITransformable)obj).Transform);
                    }
                    else
                    {
                        teUserControl = new TransformEditUserControl(((ITransformable)obj).Transform);
                        toolBottomPanel.Controls.Add(teUserControl);
                        // The extra 4 pixels leave a margin around the editor.
                        toolBottomPanel.Height = teUserControl.Height + 4;
                        toolBottomPanel.Visible = true;
                    }
                }
                else
                {
                    while (toolBottomPanel.Controls.Count > 0)
                    {
                        Control c = toolBottomPanel.Controls[0];
                        toolBottomPanel.Controls.RemoveAt(0);
                        c.Dispose();
                    }
                    toolBottomPanel.Visible = false;
                }
            }
        }

        /// <summary>
        /// Handled on MouseUp of the menu item. Scenes are removed from the engine's scene list and
        /// other objects from their parent's Children. ChildRemoved then drops the node, and
        /// reselecting the root clears the transform editor.
        /// </summary>
        private void deleteToolStripMenuItem_MouseUp(object sender, MouseEventArgs e)
        {
            if (MessageBox.Show("Are you shure you want to delete selected object?", "TurboEngine Editor",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ObjectBase obj = (ObjectBase)selNode.Tag;
                if (obj is Scene)
                {
                    pEngine.pScenes.Remove(obj);
                    obj.Dispose();
                    obj = null;
                }
                else
                {
                    obj.pParent.Children.Remove(obj);
                    obj.Dispose();
                    obj = null;
                }
                objectsTreeView.SelectedNode = objectsTreeView.Nodes[0];
            }
        }

        /// <summary>
        /// A left-click only records the selection. A right-click selects the node under the cursor
        /// and sets the create items by its type: engine allows only Scene, Scene or Container
        /// allow everything but Scene, Vehicle allows only Mesh, and any other type allows none.
        /// </summary>
        private void objectsTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            selNode = objectsTreeView.SelectedNode;
            if (e.Button == MouseButtons.Right)
            {
                TreeNode tn = objectsTreeView.GetNodeAt(e.X, e.Y);
                if (tn != null)
                {
                    objectsTreeView.SelectedNode = tn;
                    selNode = tn;
                    deleteToolStripMenuItem.Enabled = false;
                    // Nodes with no Tag get no menu.
                    if (selNode.Tag != null)
                    {
                        if (selNode.Tag is TEngine)
                        {
                            createMeshToolStripMenuItem.Enabled = false;
                            createLightToolStripMenuItem.Enabled = false;
                            createContainerToolStripMenuItem.Enabled = false;
                            createVehicleToolStripMenuItem.Enabled = false;
                            createFlatPlaneToolStripMenuItem.Enabled = false;
                            createSceneToolStripMenuItem.Enabled = true;
                        }
                        else
                        {
                            if (selNode.Tag is Scene || selNode.Tag is Container)
                            {
                                createMeshToolStripMenuItem.Enabled = true;
                                createLightToolStripMenuItem.Enabled = true;
                                createContainerToolStripMenuItem.Enabled = true;
                                createVehicleToolStripMenuItem.Enabled = true;
                                createFlatPlaneToolStripMenuItem.Enabled = true;
                                createSceneToolStripMenuItem.Enabled = false;
                            }
                            else if (selNode.Tag is Vehicle)
                            {
                                createMeshToolStripMenuItem.Enabled = true;
                                createLightToolStripMenuItem.Enabled = false;
                                createContainerToolStripMenuItem.Enabled = false;
                                createVehicleToolStripMenuItem.Enabled = false;
                                createFlatPlaneToolStripMenuItem.Enabled = false;
                                createSceneToolStripMenuItem.Enabled = false;
                            }
                            else
                            {
                                createMeshToolStripMenuItem.Enabled = false;
                                createLightToolStripMenuItem.Enabled = false;
                                createContainerToolStripMenuItem.Enabled = false;
                                createVehicleToolStripMenuItem.Enabled = false;
                                createFlatPlaneToolStripMenuItem.Enabled = false;
                                createSceneToolStripMenuItem.Enabled = false;
                            }
                            if (selNode.Tag is ObjectBase)
                            {
                                // Delete is enabled only for ObjectBase tags, and the engine
                                // branch above never reaches this point.
                                deleteToolStripMenuItem.Enabled = true;
                            }
                        }

                        // Showing the menu raises Opening, which sets Move Up and Move Down for
                        // selNode.
                        objContextMenuStrip.Show(Cursor.Position);
                    }
                }
            }
        }

        /// <summary>
        /// The node is not added here; ChildAdded inserts and selects it.
        /// </summary>
        private void createSceneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Scene s = new Scene(pEngine);
            pEngine.Scenes.Add(s);
        }

        /// <summary>
        /// A null label means the edit ended without a new value. Blank or whitespace-only labels
        /// are rejected, and the tree keeps the old text.
        /// </summary>
        private void objectsTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label == null)
            {
                e.CancelEdit = true;
                return;
            }
            
            if (e.Label.Trim().Length == 0)
            {
                e.CancelEdit = true;
                return;
            }
            ignoreObjPropChange = true;
            ObjectBase obj = (ObjectBase)selNode.Tag;
            obj.Name = e.Label;
            ignoreObjPropChange = false;
            // The grid is reassigned and refreshed so it shows the new name.
            objPropertyGrid.SelectedObject = obj;
            objPropertyGrid.Refresh();
        }

        /// <summary>
        /// The container becomes a child of the selected object, and ChildAdded creates its node.
        /// </summary>
        private void createContainerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectBase obj = (ObjectBase)selNode.Tag;
            Container container = new Container(pEngine);
            obj.Children.Add(container);
        }

        /// <summary>
        /// The plane's node is also created by ChildAdded, not here.
        /// </summary>
        private void createFlatPlaneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectBase obj = (ObjectBase)selNode.Tag;
            FlatPlane flatPlane = new FlatPlane(pEngine);
            obj.Children.Add(flatPlane);
        }

        /// <summary>
        /// The dialog picks a mesh name, and an empty selection adds nothing. The using block
        /// disposes the form whether or not OK was chosen.
        /// </summary>
        private void createMeshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (PickMeshForm pmf = new PickMeshForm(pEngine))
            {
                if (pmf.ShowDialog(ParentForm) == DialogResult.OK)
                {
                    string meshName = pmf.SelectedValue;
                    if (meshName.Length > 0)
                    {
                        Mesh mesh = new Mesh(pEngine);
                        mesh.pMeshName = meshName;
                        ObjectBase obj = (ObjectBase)selNode.Tag;
                        obj.Children.Add(mesh);
                    }
                }
            }
        }

        /// <summary>
        /// The light is given its scene before Initialize. A light that fails to initialize is
        /// disposed and never added, so no node appears.
        /// </summary>
        private void createLightToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Light light = new Light(pEngine);
            ObjectBase obj = (ObjectBase)selNode.Tag;
            light.pScene = obj.GetScene();
            if (light.Initialize())
            {
                obj.Children.Add(light);
            }
            else
                light.Dispose();
        }

        /// <summary>
        /// Swaps the object with its previous sibling in the model, then moves the node by hand,
        /// relying on node order matching Children order. With children [A,B,C] and C selected
        /// (index 2), the model becomes [A,C,B] and C's node is reinserted at index 1.
        /// </summary>
        private void moveUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectBase child = (ObjectBase)selNode.Tag;
            int index = child.Parent.Children.IndexOf(child);
            if (index > 0)
            {
                TreeNode node = FindTreeNode(child);
                child.Parent.SwapChildren(child.Parent.Children[index - 1], child);
                TreeNode parentNode = node.Parent;
                node.Remove();
                parentNode.Nodes.Insert(index - 1, node);
                // Removing the node cleared its selection; reselecting restores the grid and
                // editor for it.
                objectsTreeView.SelectedNode = node;
            }
        }

        /// <summary>
        /// Move Up and Move Down are enabled only for objects whose Parent is a Container or Scene,
        /// and only when not first or last. With three children, index 0 gets Move Down only and
        /// index 2 gets Move Up only.
        /// </summary>
        private void objContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (selNode != null)
            {
                if (selNode.Tag is ObjectBase)
                {
                    ObjectBase obj = (ObjectBase)selNode.Tag;
                    if (obj.Parent is Container || obj.Parent is Scene)
                    {
                        int index = obj.Parent.Children.IndexOf(obj);
                        if (index > 0)
                        {
                            moveUpToolStripMenuItem.Enabled = true;
                        }
                        else
                        {
                            moveUpToolStripMenuItem.Enabled = false;
                        }
                        if (index < obj.Parent.Children.Count - 1)
                        {
                            moveDownToolStripMenuItem.Enabled = true;
                        }
                        else
                        {
                            moveDownToolStripMenuItem.Enabled = false;
                        }
                    }
                    else
                    {
                        moveUpToolStripMenuItem.Enabled = false;
                        moveDownToolStripMenuItem.Enabled = false;
                    }
                }
                else
                {
                    moveUpToolStripMenuItem.Enabled = false;
                    moveDownToolStripMenuItem.Enabled = false;
                }
            }
            else
            {
                moveUpToolStripMenuItem.Enabled = false;
                moveDownToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Mirrors Move Up. With [A,B,C] and A selected (index 0), A and B are swapped in the model
        /// to give [B,A,C], and A's node is reinserted at index 1.
        /// </summary>
        private void moveDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectBase child = (ObjectBase)selNode.Tag;
            int index = child.Parent.Children.IndexOf(child);
            if (index < child.Parent.Children.Count - 1)
            {
                TreeNode node = FindTreeNode(child);
                child.Parent.SwapChildren(child, child.Parent.Children[index + 1]);
                TreeNode parentNode = node.Parent;
                node.Remove();
                parentNode.Nodes.Insert(index + 1, node);
                objectsTreeView.SelectedNode = node;
            }
        }

        /// <summary>
        /// The vehicle is added under the selected object, and ChildAdded creates its node.
        /// </summary>
        private void createVehicleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ObjectBase obj = (ObjectBase)selNode.Tag;
            Vehicle vehicle = new Vehicle(pEngine);
            obj.Children.Add(vehicle);
        }


    }
}
