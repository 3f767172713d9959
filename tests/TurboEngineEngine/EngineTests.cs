/*
 * EngineHost copies materials.xml into a fresh temporary folder and points the engine's root path
 * at it. It shows a form holding the control and initialises the engine with the build output
 * folder as working directory. Dispose closes the form, restores the working directory and deletes
 * the folder. Since xUnit makes a new instance for each test, every test gets its own engine, form
 * and folder. EngineTests then checks saving and loading compositions and materials, material
 * colours reaching the mesh effect, and the back-buffer resize.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using TurboEngine.Engine;
using TurboEngine.Engine.Controls;
using TurboEngine.Engine.Materials;
using TurboEngine.Engine.Objects;
using Xunit;
using Color = Microsoft.Xna.Framework.Graphics.Color;

namespace Tests.TurboEngineEngine
{
    /// <summary>
    /// The engine in its control, as a host form starts it, from the folder that holds its materials and content.
    /// </summary>
    public abstract class EngineHost : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can restore the working directory the constructor changes.
        /// </summary>
        readonly string previousDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// A GUID name keeps each test's folder apart from the others.
        /// </summary>
        readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        protected readonly Form form = new Form();
        protected readonly TurboEngineControl control = new TurboEngineControl { Dock = DockStyle.Fill };
        protected readonly TEngine engine;

        protected EngineHost()
        {
            // The folder of the test assembly, from which materials.xml is copied.
            string output = Path.GetDirectoryName(typeof(EngineHost).Assembly.Location);
            Directory.CreateDirectory(directory);
            System.IO.File.Copy(Path.Combine(output, "materials.xml"), Path.Combine(directory, "materials.xml"));
            // Relative content and effect paths used by the tests resolve from here.
            Environment.CurrentDirectory = output;
            form.Controls.Add(control);
            form.Show();
            engine = control.Engine;
            // Set before InitializeEngine. The materials test reads its edits back from
            // materials.xml in this folder.
            engine.pRootPath = directory;
            control.InitializeEngine();
        }

        public void Dispose()
        {
            // Disposing the form also disposes the control it holds.
            form.Dispose();
            Environment.CurrentDirectory = previousDirectory;
            // The recursive delete also removes the compositions and material files a test saved.
            Directory.Delete(directory, true);
        }

        protected string File(string name) { return Path.Combine(directory, name); }
    }

    public class EngineTests : EngineHost
    {
        [Fact]
        public void NewCompositionIsEmpty()
        {
            // The host starts with exactly one scene; NewComposition leaves none.
            Assert.Single(engine.Scenes);
            engine.NewComposition();
            Assert.Empty(engine.Scenes);
        }

        [Fact]
        public void CompositionIsSavedAndLoadedBack()
        {
            Scene scene = (Scene)engine.Scenes[0];
            scene.Name = "Level";
            scene.Gravity = new Vector3(0, -3, 0);
            scene.GroundPlaneEnabled = false;
            Container container = new Container(engine) { Name = "Group" };
            scene.Children.Add(container);
            container.Translation = new Vector3(1, 2, 3);
            Mesh mesh = new Mesh(engine) { pMeshName = "box" };
            container.Children.Add(mesh);
            mesh.Material = "Red";
            mesh.Rotation = new Vector3(0, 0.5f, 0);
            // The light is given its scene and initialised before it is added. Its name is never
            // set, yet after loading it is found under "Light".
            Light light = new Light(engine) { pScene = scene };
            Assert.True(light.Initialize());
            scene.Children.Add(light);
            light.Position = new Vector3(4, 5, 6);
            FlatPlane plane = new FlatPlane(engine) { Name = "Plane" };
            scene.Children.Add(plane);
            plane.MaterialName = "Red";
            Assert.True(engine.SaveComposition(File("level.xml")));

            // The composition is cleared first, so everything checked below must come from the
            // file.
            engine.NewComposition();
            Assert.True(engine.LoadComposition(File("level.xml")));
            Scene loaded = (Scene)engine.Scenes[0];
            Assert.Equal("Level", loaded.Name);
            Assert.Equal(new Vector3(0, -3, 0), loaded.Gravity);
            Assert.False(loaded.GroundPlaneEnabled);
            Container group = (Container)loaded.Children["Group"];
            Assert.Equal(new Vector3(1, 2, 3), group.Translation);
            Mesh box = (Mesh)group.Children[0];
            Assert.Equal("Red", box.Material);
            Assert.Equal(new Vector3(0, 0.5f, 0), box.Rotation);
            Light lamp = (Light)loaded.Children["Light"];
            Assert.Equal(new Vector3(4, 5, 6), lamp.Position);
            Assert.Same(lamp, loaded.FindLightByName("Light"));
            Assert.Equal("Red", ((FlatPlane)loaded.Children["Plane"]).MaterialName);

            // A deleted light no longer shades.
            engine.Render();
            Assert.Equal(true, loaded.shEffect.eff.Parameters["l1Enabled"].Value);
            loaded.Children.Remove(lamp);
            lamp.Dispose();
            engine.Render();
            Assert.Equal(false, loaded.shEffect.eff.Parameters["l1Enabled"].Value);
        }

        [Fact]
        public void OnlyAnExistingCompositionIsLoaded()
        {
            // The missing file returns false with no CloseWhile around it. The file that exists
            // but holds materials raises one dialog, which CloseWhile closes and whose text it
            // returns.
            Assert.False(engine.LoadComposition(File("missing.xml")));
            engine.SaveMaterials(File("other.xml"));
            Assert.Equal(new[] { "Error loading composition!" }, ModalDialogs.CloseWhile(() => Assert.False(engine.LoadComposition(File("other.xml")))));
            // Failed loads leave the single scene in place.
            Assert.Single(engine.Scenes);
        }

        [Fact]
        public void MaterialsAreSavedAndGiveTheirColoursToTheMeshEffect()
        {
            EngineMaterial red = engine.Materials.FindByName("Red");
            // XNA Color takes red, green, blue and alpha, so this is pure blue.
            red.Diffuse = new Color(0, 0, 255, 255);
            // Each edit rewrites materials.xml beside the program.
            Assert.True(engine.LoadMaterials(File("materials.xml")));
            // Reloading from the temporary folder shows the change was written there; Red is the
            // only material named.
            Assert.Equal(new Color(0, 0, 255, 255), engine.Materials.FindByName("Red").Diffuse);
            Assert.Equal(new[] { "Red" }, engine.Materials.GetSortedNames());

            // The material is named before the mesh is initialized, and lists it once.
            Mesh mesh = new Mesh(engine) { pMeshName = "box", Material = "Red" };
            engine.Scenes[0].Children.Add(mesh);
            // Material is given in the initializer before the mesh joins the scene, yet matObjects
            // holds the mesh only once.
            Assert.Single(mesh.pMaterial.matObjects);
            engine.Render();
            // Colour bytes reach the effect divided by 255, so (0, 0, 255, 255) becomes (0, 0, 1,
            // 1).
            Assert.Equal(new Vector4(0, 0, 1, 1), mesh.pMaterial.pEffect.eff.Parameters["DiffuseColor"].Value);

            // A vertex colour flag set before the effect is initialized reaches it.
            TurboEngine.Engine.Effects.EngineEffect effect = new TurboEngine.Engine.Effects.EngineEffect(engine) { pFilePath = ".\\Effects\\DrawSimple", UseVertexColor = false };
            effect.Initialize();
            Assert.Equal(false, effect.eff.Parameters["UseVertexColor"].Value);
        }

        [Fact]
        public void ResizedBackBufferKeepsTheEngineInitialized()
        {
            // 403 by 301 is asked for, and the viewport is expected at 400 by 300. Rendering
            // afterwards must still set the mesh effect's World parameter.
            engine.SetBackbufferSize(new System.Drawing.Size(403, 301));
            Assert.Equal(400, engine.GraphicsDevice.Viewport.Width);
            Assert.Equal(300, engine.GraphicsDevice.Viewport.Height);
            Mesh mesh = new Mesh(engine) { pMeshName = "box" };
            engine.Scenes[0].Children.Add(mesh);
            mesh.Material = "Red";
            engine.Render();
            Assert.NotNull(mesh.pMaterial.pEffect.eff.Parameters["World"].Value);
        }
    }
}
