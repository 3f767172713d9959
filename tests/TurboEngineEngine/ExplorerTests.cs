/*
 * Drives the scene explorer through its private handlers. It is docked beside the engine control
 * in the host form and bound to the engine. Each test selects a tree node by the object in its Tag
 * and invokes a menu or edit handler by reflection, as a click would. The assertions compare the
 * engine's object tree with the TreeView nodes, the property grid and the transform editor. Mouse
 * drags go as raw window messages to the editor's numeric fields, and a small class plays the
 * property grid's editor service so the name editors run without a grid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Xna.Framework;
using TurboEngine.Engine.Controls;
using TurboEngine.Engine.Controls.Forms;
using TurboEngine.Engine.Objects;
using TurboEngine.Engine.Utils.PropertyEditors;
using Xunit;
using Container = TurboEngine.Engine.Objects.Container;

namespace Tests.TurboEngineEngine
{
    /// <summary>
    /// The scene explorer beside the engine, driven through its own tree and menu handlers.
    /// </summary>
    public class ExplorerTests : EngineHost
    {
        /// <summary>
        /// Docked left, while the engine control fills the rest of the form.
        /// </summary>
        readonly TurboEngineExplorerControl explorer = new TurboEngineExplorerControl { Dock = DockStyle.Left };
        readonly TreeView tree;
        readonly Scene scene;

        public ExplorerTests()
        {
            form.Controls.Add(explorer);
            explorer.SetEngine(engine);
            // objectsTreeView and the other controls read here are private fields, fetched by name
            // through Field.
            tree = (TreeView)Field("objectsTreeView");
            scene = (Scene)engine.Scenes[0];
        }

        object Field(string name) { return typeof(TurboEngineExplorerControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(explorer); }

        /// <summary>
        /// Searches every level of the tree and compares tags by reference; First throws if no node
        /// carries the object.
        /// </summary>
        TreeNode Node(object tag) { return Nodes(tree.Nodes).First(n => n.Tag == tag); }

        /// <summary>
        /// Flattens a node collection depth first, each node before its children.
        /// </summary>
        static TreeNode[] Nodes(TreeNodeCollection nodes) { return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes))).ToArray(); }

        // Selects the node of tag, then runs the menu item's handler, as a click on it does.
        void Menu(object tag, string handler)
        {
            tree.SelectedNode = Node(tag);
            MethodInfo method = typeof(TurboEngineExplorerControl).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
            // MouseUp handlers take MouseEventArgs, so they get a single left click at (0, 0);
            // Click handlers get EventArgs.Empty. The sender is null in both cases.
            object args = method.GetParameters()[1].ParameterType == typeof(MouseEventArgs) ? new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) : EventArgs.Empty;
            method.Invoke(explorer, new[] { null, args });
        }

        [Fact]
        public void CreateItemsAddObjectsAndTheirNodes()
        {
            // Issued from the engine's node, this adds a second scene beside the host's one.
            Menu(engine, "createSceneToolStripMenuItem_Click");
            Assert.Equal(2, engine.Scenes.Count);
            Menu(scene, "createContainerToolStripMenuItem_Click");
            // Children[0] is the container just made, so the flat plane lands inside it.
            Menu(scene.Children[0], "createFlatPlaneToolStripMenuItem_Click");
            Menu(scene, "createLightToolStripMenuItem_Click");
            Menu(scene, "createVehicleToolStripMenuItem_Click");
            // The mesh handler opens a dialog, which CloseWhile answers with OK; the mesh gets the
            // "box" model.
            ModalDialogs.CloseWhile(() => Menu(scene, "createMeshToolStripMenuItem_Click"), DialogResult.OK);

            // Children keep creation order, and the scene's node lists the same order with each
            // type's name as text.
            Assert.Equal(new[] { typeof(Container), typeof(Light), typeof(Vehicle), typeof(Mesh) }, scene.Children.Cast<ObjectBase>().Select(o => o.GetType()));
            Assert.IsType<FlatPlane>(scene.Children[0].Children[0]);
            Assert.Equal("box", ((Mesh)scene.Children[3]).pMeshName);
            Assert.Same(scene.Children[1], scene.FindLightByName("Light"));
            Assert.Equal(new[] { "Container", "Light", "Vehicle", "Mesh" }, Node(scene).Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Same(scene.Children[0].Children[0], Node(scene.Children[0]).Nodes[0].Tag);
        }

        [Fact]
        public void DeleteRemovesTheObjectAndItsNode()
        {
            Menu(scene, "createContainerToolStripMenuItem_Click");
            ObjectBase container = scene.Children[0];
            // The delete handler asks for confirmation. Exactly one dialog appears and is answered
            // Yes, after which the object and its node are gone.
            Assert.Single(ModalDialogs.CloseWhile(() => Menu(container, "deleteToolStripMenuItem_MouseUp"), DialogResult.Yes));
            Assert.Empty(scene.Children);
            Assert.Empty(Node(scene).Nodes);
        }

        [Fact]
        public void MoveUpAndDownSwapObjectsAndNodes()
        {
            Menu(scene, "createContainerToolStripMenuItem_Click");
            Menu(scene, "createVehicleToolStripMenuItem_Click");
            ObjectBase vehicle = scene.Children[1];
            // Moving up swaps the vehicle with the container in both the children and the tree,
            // and keeps the vehicle selected.
            Menu(vehicle, "moveUpToolStripMenuItem_Click");
            Assert.Same(vehicle, scene.Children[0]);
            Assert.Equal(new[] { "Vehicle", "Container" }, Node(scene).Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Same(vehicle, tree.SelectedNode.Tag);

            Menu(vehicle, "moveDownToolStripMenuItem_Click");
            Assert.Same(vehicle, scene.Children[1]);
            Assert.Equal(new[] { "Container", "Vehicle" }, Node(scene).Nodes.Cast<TreeNode>().Select(n => n.Text));
        }

        [Fact]
        public void LabelEditRenamesTheObject()
        {
            tree.SelectedNode = Node(scene);
            // The scene's node is selected and also passed in the event args, as a real label edit
            // would have it.
            typeof(TurboEngineExplorerControl).GetMethod("objectsTreeView_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(explorer, new object[] { tree, new NodeLabelEditEventArgs(Node(scene), "Level") });
            Assert.Equal("Level", scene.Name);
        }

        [Fact]
        public void TransformEditorMovesTheSelectedObject()
        {
            Menu(scene, "createContainerToolStripMenuItem_Click");
            Container container = (Container)scene.Children[0];
            tree.SelectedNode = Node(container);
            // Selecting a node shows its object in the property grid.
            Assert.Same(container, ((PropertyGrid)Field("objPropertyGrid")).SelectedObject);
            TransformEditUserControl editor = (TransformEditUserControl)Field("teUserControl");
            Control translation = (Control)typeof(TransformEditUserControl).GetField("translationVectorEditControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            // The second NumericUpDown found depth first in the translation editor drives Y. A
            // value of 2.5 typed there becomes M42 of the container's transform matrix.
            Controls(translation).OfType<NumericUpDown>().ElementAt(1).Value = 2.5m;
            Assert.Equal(2.5f, container.Transform.pTransformMatrix.M42);
        }

        [Fact]
        public void MiddleDragOnATransformFieldChangesItUntilTheRelease()
        {
            Menu(scene, "createContainerToolStripMenuItem_Click");
            Container container = (Container)scene.Children[0];
            tree.SelectedNode = Node(container);
            Control translation = (Control)typeof(TransformEditUserControl).GetField("translationVectorEditControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Field("teUserControl"));
            NumericUpDown y = Controls(translation).OfType<NumericUpDown>().ElementAt(1);
            // Mono sends the press, the moves and the release to the text box, which keeps the mouse.
            Control text = y.Controls.OfType<TextBox>().Single();
            // The press point is 4 pixels in and halfway down the text box, in screen coordinates.
            System.Drawing.Point press = text.PointToScreen(new System.Drawing.Point(4, text.Height / 2));
            // 0x207 is the standard Windows middle-button-down message, and wParam 0x10 is the
            // middle-button flag.
            Send(text, press, 0x207, 0x10);
            // Each 0x200 move reports the pointer 5 pixels above the press, and the cursor is
            // expected back at the press point after each one. The 28 moves make 140 pixels,
            // expected to give 0.7, which is 0.005 per pixel.
            for (int i = 0; i < 28; i++)
            {
                Send(text, new System.Drawing.Point(press.X, press.Y - 5), 0x200, 0x10);
                Assert.Equal(press, Cursor.Position);
            }
            Assert.Equal(0.7f, container.Transform.pTransformMatrix.M42, 3);
            // 0x208 releases the middle button 300 pixels up, then 0x2A3, the mouse-leave message,
            // goes to the NumericUpDown 350 up. Neither may change the value the drag left.
            Send(text, new System.Drawing.Point(press.X, press.Y - 300), 0x208, 0);
            Send(y, new System.Drawing.Point(press.X, press.Y - 350), 0x2A3, 0);
            Assert.Equal(0.7f, container.Transform.pTransformMatrix.M42, 3);

            // A drag past the field's maximum stops at it.
            y.Maximum = 1;
            Send(text, press, 0x207, 0x10);
            for (int i = 0; i < 28; i++)
                Send(text, new System.Drawing.Point(press.X, press.Y - 5), 0x200, 0x10);
            Send(text, press, 0x208, 0);
            Assert.Equal(1f, container.Transform.pTransformMatrix.M42, 3);
        }

        // The pointer goes to the screen point, and the control gets the mouse message there.
        static void Send(Control c, System.Drawing.Point screen, int msg, int buttons)
        {
            // The cursor is placed first, so Cursor.Position agrees with the point in the message.
            Cursor.Position = screen;
            System.Drawing.Point p = c.PointToClient(screen);
            // WndProc is protected on Control, so it is invoked by reflection. lParam packs client
            // Y in the high 16 bits and X in the low 16, each masked so negative values wrap; (4,
            // 10) becomes 0x000A0004.
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { Message.Create(c.Handle, msg, new IntPtr(buttons), new IntPtr(((p.Y & 0xffff) << 16) | (p.X & 0xffff))) });
        }

        /// <summary>
        /// Every nested control, depth first, each parent before its children.
        /// </summary>
        static Control[] Controls(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x))).ToArray(); }

        [Fact]
        public void VectorEditFormGivesTheEditedVector()
        {
            using (VectorEditForm dialog = new VectorEditForm(new Vector3(1, 2, 3)))
            {
                int changes = 0;
                dialog.ValueChanged += delegate { changes++; };
                // The last NumericUpDown edits Z. Setting it to 7 must give (1, 2, 7) and raise
                // ValueChanged exactly once.
                Controls(dialog).OfType<NumericUpDown>().Last().Value = 7;
                Assert.Equal(new Vector3(1, 2, 7), dialog.EditVecor);
                Assert.Equal(1, changes);
            }
        }

        /// <summary>
        /// The property grid's side of a drop-down editor: it keeps the names offered and picks one.
        /// </summary>
        class DropDown : IWindowsFormsEditorService, IServiceProvider, ITypeDescriptorContext
        {
            /// <summary>
            /// Filled with the item texts of the list the editor drops down.
            /// </summary>
            public string[] Offered;
            /// <summary>
            /// The text to select; First throws if the list does not offer it.
            /// </summary>
            public string Pick;
            /// <summary>
            /// The object being edited, which the editors get through ITypeDescriptorContext.
            /// </summary>
            public object Instance { get; set; }

            public void DropDownControl(Control control)
            {
                // The editor hands over a ListView, which is created before its items are read.
                // The item named Pick is then selected, and the editor is expected to return that
                // text.
                ListView list = (ListView)control;
                list.CreateControl();
                Offered = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                list.Items.Cast<ListViewItem>().First(i => i.Text == Pick).Selected = true;
            }

            public void CloseDropDown() { }
            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }
            /// <summary>
            /// Answers every service request with this object, so the editor finds its
            /// IWindowsFormsEditorService here.
            /// </summary>
            public object GetService(Type serviceType) { return this; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
        }

        [Fact]
        public void NameEditorsOfferWhatTheSceneHolds()
        {
            Menu(scene, "createVehicleToolStripMenuItem_Click");
            Vehicle vehicle = (Vehicle)scene.Children[0];
            Mesh body = new Mesh(engine) { pMeshName = "box", Name = "Body" };
            vehicle.Children.Add(body);
            vehicle.Children.Add(new Light(engine));
            DropDown dropDown = new DropDown { Instance = vehicle, Pick = "Body" };
            // The vehicle holds a mesh and a light. The child editor offers only an empty entry
            // and Body, leaving the light out.
            Assert.Equal("Body", new ChildNamePropertyEditor().EditValue(dropDown, dropDown, ""));
            Assert.Equal(new[] { "", "Body" }, dropDown.Offered);

            dropDown.Pick = "Light";
            // The light editor offers the light under the name Light, which the test never set.
            Assert.Equal("Light", new LightNamePropertyEditor().EditValue(dropDown, dropDown, ""));
            Assert.Equal(new[] { "", "Light" }, dropDown.Offered);
            // Given null, the material editor gives null back.
            Assert.Null(new MaterialNamePropertyEditor().EditValue(dropDown, dropDown, null));
        }
    }
}
