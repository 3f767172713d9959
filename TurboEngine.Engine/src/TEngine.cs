namespace TurboEngine.Engine
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using TurboEngine.Engine.Objects;
    using System.Windows.Forms;
    using TurboEngine.Engine.Effects;
    using TurboEngine.Engine.Keyboard;
    using System.Collections.Generic;
    using System.Drawing;
    using TurboEngine.Engine.Utils;
    using TurboEngine.Engine.Materials;
    using Color = Microsoft.Xna.Framework.Graphics.Color;

    /// <summary>
    /// This is engine main class.
    /// </summary>
    public class TEngine : Game, IDisposable
    {
        /// <summary>
        /// Application root path.
        /// </summary>
        internal string pRootPath;
        /// <summary>
        /// XNA graphics device manager.
        /// </summary>
        private GraphicsDeviceManager graphics;
        /// <summary>
        /// XNA sprite batch - used when drawing flat images.
        /// </summary>
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Scene collection.
        /// </summary>
        protected internal ObjectBaseCollection pScenes;
        /// <summary>
        /// Last error.
        /// </summary>
        private string pLastErrMsg = "";
        /// <summary>
        /// Is engine initialized?
        /// </summary>
        private bool pInitialized = false;
        /// <summary>
        /// Graphics device handle where to render data.
        /// </summary>
        private IntPtr pRenderHandle = IntPtr.Zero;		
        /// <summary>
        /// Collection containing loaded effects.
        /// </summary>		
        internal EngineEffectCollection pEffects;
		/// <summary>
		/// Background color.
		/// </summary>
		private Color pBackColor = Color.DarkGray;
		/// <summary>
		/// Default camera.
		/// </summary>
		internal Camera defaultCam;
		/// <summary>
		/// Currently active camera.
		/// </summary>
		internal Camera activeCam;		
		/// <summary>
		/// Trigger parent child events?
		/// </summary>
		internal bool pTriggerParentChildEvents = false;
		/// <summary>
		/// Loading?
		/// </summary>
		internal bool pLoading = false;
        /// <summary>
        /// View matrix when doind flat drawing.
        /// </summary>
        internal Matrix flatViewMatrix = Matrix.CreateLookAt(new Vector3(0f, 0f, -5f), Vector3.Zero, new Vector3(0f, 1f, 0f));
        /// <summary>
        /// Projection matrix when doind flat drawing.
        /// </summary>
        internal Matrix flatProjMatrix = Matrix.CreateOrthographicOffCenter(1f, -1f, -1f, 1f, 0f, 100f);
        /// <summary>
        /// Render only when something changes?
        /// </summary>
        internal bool pRenderOnChange = true;
        /// <summary>
        /// Back buffer size.
        /// </summary>
        private Size pbbSize = new Size(1024, 768);
        /// <summary>
        /// List of file names in Content\Meshes.
        /// </summary>
        internal string[] pMeshNames;
        /// <summary>
        /// List of file names in Content\Effects.
        /// </summary>
        internal string[] pEffectNames;
        /// <summary>
        /// List of file names in Content\Textures.
        /// </summary>
        internal string[] pTexNames;
        /// <summary>
        /// Animation running?
        /// </summary>
        internal bool pAnimationRunning = false;
        /// <summary>
        /// Currently rendering?
        /// </summary>
        private bool pRendering = false;
        /// <summary>
        /// Materials collection.
        /// </summary>
        internal EngineMaterialCollection pMaterials;
        /// <summary>
        /// Keyboard class.
        /// </summary>
        internal TKeyboard pKeyb;
        /// <summary>
        /// Default material.
        /// </summary>
        internal EngineMaterial defaultMaterial;
        /// <summary>
        /// High performance timer used by HPTimer class.
        /// </summary>
        private HiPerfTimer hpTimer = new HiPerfTimer();
        /// <summary>
        /// Engine PhysX core.
        /// </summary>
        internal GalreNia.PhysX.Core phCore;
        /// <summary>
        /// Total time elapsed till last rendering.
        /// </summary>
        private double totTime = 0.0;
        /// <summary>
        /// Xna presentation parameters.
        /// </summary>
        private PresentationParameters ppars;
        /// <summary>
        /// Control vehicle (if null, ignored).
        /// </summary>
        internal Vehicle controlVehicle;
        /// <summary>
        /// Key of accelerate vehicle.
        /// </summary>
        private TKeybKey keyUp;
        /// <summary>
        /// Key of braking vehicle.
        /// </summary>
        private TKeybKey keyDown;
        /// <summary>
        /// Key of steering vehicle left.
        /// </summary>
        private TKeybKey keyLeft;
        /// <summary>
        /// Key of steering vehicle right.
        /// </summary>
        private TKeybKey keyRight;
        /// <summary>
        /// What to control by keyboard?
        /// </summary>
        private EngineKeyboardControl pEngKeybCont = EngineKeyboardControl.Camera;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TEngine()
		{			
			pRootPath = Misc.FileNameLeavePath(Application.ExecutablePath);
            // The scene collection is created here rather than in Initialize, so Destroy can
            // dispose it even if Initialize was never called.
            pScenes = new ObjectBaseCollection(null, this);  

            // load content from ./Content directory
            Content.RootDirectory = "Content";
		}

		/// <summary>
		/// Releases engine resources.
		/// </summary>
		public void Dispose()
		{
			Destroy();		
			base.Dispose();
		}
        /// <summary>
        /// Materials collection ChangedEvent handler.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void pMaterials_Changed(object sender, EventArgs e)
        {
            // Every change to the materials collection rewrites materials.xml in the executable
            // directory.
            string fileName = System.IO.Path.Combine(pRootPath, "materials.xml");
            SaveMaterials(fileName);
        }
		/// <summary>
		/// XNA device initialization handler
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments.</param>
		private void graphics_DeviceCreated(Object sender, EventArgs e)
		{
			GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
			GraphicsDevice.RenderState.DepthBufferEnable = true;
			GraphicsDevice.RenderState.AlphaBlendEnable = false;
			GraphicsDevice.RenderState.AlphaTestEnable = false;										
			defaultCam.Initialize();
			foreach(EngineEffect effect in pEffects)
			{			
				effect.Initialize();
			} // foreach
			pInitialized = true;
		}
		/// <summary>
		/// XNA device preparation handler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
		{			
			e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = false;
			e.GraphicsDeviceInformation.PresentationParameters.DeviceWindowHandle = pRenderHandle;
			e.GraphicsDeviceInformation.PresentationParameters.AutoDepthStencilFormat = DepthFormat.Depth24;
			e.GraphicsDeviceInformation.PresentationParameters.EnableAutoDepthStencil = true;
			e.GraphicsDeviceInformation.PresentationParameters.PresentationInterval = PresentInterval.Default;
			e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = SurfaceFormat.Color;			
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = pbbSize.Width;
			e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = pbbSize.Height;
            e.GraphicsDeviceInformation.DeviceType = DeviceType.Hardware;
            // A copy of the parameters is kept so SetBackbufferSize can reset the device with only
            // the back buffer size changed. It is filled before DeviceCreated sets pInitialized,
            // so SetBackbufferSize never uses it unset.
            ppars = e.GraphicsDeviceInformation.PresentationParameters.Clone();
		}
        /// <summary>
        /// Keys status update handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        private void pKeyb_KeyChanged(object sender, TKeybKeyEventArgs e)
        {			
		}

		/// <summary>
		/// OnNewComposition event.
		/// </summary>
		public event EventHandler OnNewComposition;
		/// <summary>
		/// Raises OnNewComposition event.
		/// </summary>
		private void RaiseNewComposition()
		{
			if (OnNewComposition != null)
				OnNewComposition(this, EventArgs.Empty);
		}
				
		/// <summary>
		/// Animation reset.
		/// </summary>
		public void AnimationReset()
		{
			foreach(Scene scene in pScenes)
			{
				scene.AnimationReset();
			} // foreach
			
			OnChangeRender();
		}
		/// <summary>
		/// Starts animation.
		/// </summary>
		public void AnimationStart()
		{
			if (pAnimationRunning) return;
			AnimationReset();
			pAnimationRunning = true;
			// This call blocks until AnimationStop clears the flag, which can only happen from an
			// event processed by DoEvents. A second AnimationStart during the loop returns at once
			// because of the check above.
			while(pAnimationRunning)
			{
				// The pRendering guard in Render keeps a Render triggered from inside DoEvents
				// from drawing again while this one is still drawing.
				Render();
				Application.DoEvents();				
			} // while			
		}
		/// <summary>
		/// Prevents animation.
		/// </summary>
		public void AnimationStop()
		{
			pAnimationRunning = false;
		}
		/// <summary>
		/// Graphics device reset handler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		private void OnGraphicsDeviceReset(object sender, EventArgs e)
		{
			// This undoes the flags that SetBackbufferSize set before calling
			// GraphicsDevice.Reset, so rendering resumes after the reset.
			pRendering = false;
			pInitialized = true;
		}
        /// <summary>
        /// Sets backbuffer size.
        /// </summary>
        /// <param name="bbSize">Backbuffer size.</param>
        public void SetBackbufferSize(Size bbSize)
        {
            if ((bbSize.Width < 32) || (bbSize.Height < 32)) return;
            pbbSize = bbSize;
            // Both sides are rounded down to a multiple of 4, e.g. 1023x770 becomes 1020x768.
            // Sizes under 32 on either side were rejected above and leave the previous size in
            // place.
            pbbSize.Width = bbSize.Width - (bbSize.Width % 4);
            pbbSize.Height = bbSize.Height - (bbSize.Height % 4);
            // Before the device exists, only the size is stored. graphics_PreparingDeviceSettings
            // then applies it when the device is first created.
            if (!pInitialized) return;
            // These two flags make Render return at once while the device resets.
            // OnGraphicsDeviceReset restores both of them when the reset completes.
            pRendering = true;
            pInitialized = false;
            ppars.BackBufferWidth = pbbSize.Width;
            ppars.BackBufferHeight = pbbSize.Height;
            GraphicsDevice.Reset(ppars);            
        }
        /// <summary>
        /// Saves materials to file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public bool SaveMaterials(string fileName)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // create xml start header
            System.Xml.XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.AppendChild(xmldecl);
            // create element
            System.Xml.XmlElement te_data_node = doc.CreateElement("data");
            doc.AppendChild(te_data_node);
            // engine info
            System.Xml.XmlElement pinfo_node = doc.CreateElement("info");
            te_data_node.AppendChild(pinfo_node);
            System.Xml.XmlElement composition_type_node = doc.CreateElement("type");
            composition_type_node.InnerText = "materials";
            pinfo_node.AppendChild(composition_type_node);
            System.Xml.XmlElement engine_version_node = doc.CreateElement("version");
            engine_version_node.InnerText = "1.0";
            pinfo_node.AppendChild(engine_version_node);
            System.Xml.XmlElement materials_node = doc.CreateElement("materials");
            te_data_node.AppendChild(materials_node);
            // materials
            pMaterials.Save(doc, materials_node);
            // save to file
            if (System.IO.File.Exists(fileName)) System.IO.File.Delete(fileName);
            doc.Save(fileName);
            return true;
        }
        /// <summary>
        /// Loads materials.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public bool LoadMaterials(string fileName)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(fileName);
            // load data node
            System.Xml.XmlNode dataNode = doc["data"];
            // load info
            System.Xml.XmlNode infoNode = dataNode["info"];
            string type = Null.XmlElementTextFromNull(infoNode["type"]);
            string version = Null.XmlElementTextFromNull(infoNode["version"]);
            // The collection is cleared and reloaded only when the type is "materials". Otherwise
            // it is left untouched, and the reason is stored in pLastErrMsg.
            if (type == "materials")
            {
                System.Xml.XmlNode materialsNode = dataNode["materials"];
                pMaterials.Clear();
                pMaterials.Load(materialsNode);
            }
            else
            {
                pLastErrMsg = "Not materials file!";
                return false;
            } // else
            return true;
        }
		/// <summary>
		/// Loads effect and stores it to pEffects collection.
		/// </summary>
		/// <param name="effectName">Effect name (must be without extension).</param>
        public EngineEffect LoadEffect(string effectName)
		{			
			// Effects are cached by name, so loading the same name again returns the existing
			// instance.
			EngineEffect ef = pEffects.FindByName(effectName);
			if (ef == null)
			{
				string fileName = ".\\Effects\\" + effectName;
				ef = new EngineEffect(this);
				ef.pName = effectName;
				ef.pFilePath = fileName;
				pEffects.Add(ef);
				// If the device does not exist yet, the effect is initialized later in
				// graphics_DeviceCreated, which initializes every effect in pEffects.
				if (pInitialized) ef.Initialize();
			} // if
			return ef;
		}
		/// <summary>
		/// Call it to call Render method of this object.
		/// </summary>
		public void OnChangeRender()
		{			
			// When pRenderOnChange is false, property changes do not redraw the view.
			if (pRenderOnChange) Render();
		}
		/// <summary>
		/// Updates keyboard.
		/// </summary>
		public void Update()
		{
			pKeyb.Update();
		}                   
        /// <summary>
        /// Updates control vehicle.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        private void UpdateControlVehicle(GameTime gameTime)
        {
            // With no control vehicle set, or outside Vehicle mode, keyboard input does not drive a vehicle.
            if (controlVehicle == null || pEngKeybCont != EngineKeyboardControl.Vehicle) return;
            // The elapsed time since the last render is passed on in milliseconds, e.g. 0.016 s
            // becomes 16 ms.
            float ms = (float)gameTime.ElapsedRealTime.TotalMilliseconds;
            // Key states are refreshed here, so keyUp and keyDown are current without a separate
            // Update call.
            pKeyb.Update();
            if (keyUp.pPressed)
            {                
                controlVehicle.Accelerate(ms);
            }
            else
            {                
                controlVehicle.Accelerate(-ms);
            } // else
            if (keyDown.pPressed)
            {                                
                controlVehicle.Break(ms);
            }
            else
            {                
                controlVehicle.Break(-ms);
            } // else           
            float steer = keyLeft.pPressed ? 1 : keyRight.pPressed ? -1 : 0;
            if (controlVehicle.Steer != steer) controlVehicle.Steer = steer;
        }
		/// <summary>
		/// Renders the scene.
		/// </summary>
		public void Render()
		{
			if (!pInitialized) return;
			// This blocks re-entry during a draw and while the device is being reset.
			if (pRendering) return;
			// recompute time
			hpTimer.Stop();
			double deltaTime = hpTimer.Duration;
			totTime += deltaTime;
			hpTimer.Start();
			pRendering = true;
			// Duration is taken as seconds here. The same spans are given as both game time and
			// real time.
			TimeSpan totTimeSpan = TimeSpan.FromSeconds(totTime);
			TimeSpan elapsedTimeSpan = TimeSpan.FromSeconds(deltaTime);
			// UpdateControlVehicle reads ElapsedRealTime from this GameTime, so the vehicle step
			// matches the time between two renders.
			GameTime gameTime = new GameTime(totTimeSpan, elapsedTimeSpan, totTimeSpan, elapsedTimeSpan);
            UpdateControlVehicle(gameTime);
			Draw(gameTime);			
			pRendering = false;
		}
        /// <summary>
        /// Deletes all scenes.
        /// </summary>
        private void ClearNodes()
        {
            while (pScenes.Count > 0)
            {
                // The scene is always taken from index 0 and removed before it is disposed. This
                // way the collection never holds a disposed scene, and removal does not disturb
                // the loop.
                Scene scene = (Scene)pScenes[0];
                pScenes.RemoveAt(0);
                scene.Dispose();
                scene = null;
            } // while
        }
		/// <summary>
		/// Clears whole scene.
		/// </summary>
		public void NewComposition()
		{
			// pLoading stays true only while the scenes are being removed.
			pLoading = true;
			ClearNodes();			
			pLoading = false;
			// The event is raised after the scenes are cleared and pLoading is reset.
			RaiseNewComposition();
		}
		/// <summary>
		/// Updates pMeshNames.
		/// </summary>
		private void UpdateMeshFiltNames()
		{
			// These paths are relative to the current directory, not to pRootPath.
			string[] files = System.IO.Directory.GetFiles(System.IO.Path.Combine("Content", "Meshes"));
			pMeshNames = new string[files.Length];
			for(int i = 0; i < pMeshNames.Length; i++)
			{
				pMeshNames[i] = Misc.FileNameRemovePathAndExtension(files[i]);
			} // for
            files = System.IO.Directory.GetFiles(System.IO.Path.Combine("Content", "Effects"));
            pEffectNames = new string[files.Length];
            for (int i = 0; i < pEffectNames.Length; i++)
            {
                pEffectNames[i] = Misc.FileNameRemovePathAndExtension(files[i]);
            } // for
            files = System.IO.Directory.GetFiles(System.IO.Path.Combine("Content", "Textures"));
            pTexNames = new string[files.Length];
            for (int i = 0; i < pTexNames.Length; i++)
            {
                pTexNames[i] = Misc.FileNameRemovePathAndExtension(files[i]);
            } // for	
		}
        /// <summary>
        /// Initializes the engine.
        /// </summary>		
		/// <param name="renderHandle">Handle of winform container where to render objects.</param>
        /// <returns>Returns true on success.</returns>
        public bool Initialize(IntPtr renderHandle)
        {
            // pInitialized becomes true only in graphics_DeviceCreated, so a second call after the
            // device exists does nothing.
            if (pInitialized) return true;
            defaultMaterial = new EngineMaterial(this);
            defaultMaterial.Effect = "BasicEffect";
            pMaterials = new EngineMaterialCollection(this);
            // The Changed handler is attached only after this load, so filling the collection here
            // does not write materials.xml straight back.
            LoadMaterials(System.IO.Path.Combine(pRootPath, "materials.xml"));            
            pMaterials.Changed += new EventHandler(pMaterials_Changed);
            UpdateMeshFiltNames();
            // The camera and the effects collection must exist before ApplyChanges below, because
            // graphics_DeviceCreated initializes both of them.
            defaultCam = new Camera(this);
            activeCam = defaultCam;
			pEffects = new EngineEffectCollection();
			EngineEffect ef = new EngineEffect(this);
			pEffects.Add(ef);
            // The handle must be set before ApplyChanges, which raises PreparingDeviceSettings,
            // and that handler takes the window handle from here.
            pRenderHandle = renderHandle;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);            
            graphics.DeviceCreated +=new EventHandler(graphics_DeviceCreated);
			graphics.DeviceReset += new EventHandler(OnGraphicsDeviceReset);
            // This creates the device. PreparingDeviceSettings runs first and then DeviceCreated,
            // which sets pInitialized.
            graphics.ApplyChanges();
            pKeyb = new TKeyboard(this);
            pKeyb.KeyChanged += new TKeybKeyEventHandler(pKeyb_KeyChanged);
            GalreNia.PhysX.CoreDescription coreDesc = new GalreNia.PhysX.CoreDescription();
            TurboEngine.Engine.PhysX.UserOutput coreOut = new TurboEngine.Engine.PhysX.UserOutput();
            phCore = new GalreNia.PhysX.Core(coreDesc, coreOut);
            Scene scene = new Scene(this);
            pScenes.Add(scene);
            // new scene added, now add vehicle control keys
            keyUp = pKeyb.pMonitorKeys[pKeyb.pMonitorKeys.Add(new TKeybKey(Microsoft.Xna.Framework.Input.Keys.Up))];
            keyDown = pKeyb.pMonitorKeys[pKeyb.pMonitorKeys.Add(new TKeybKey(Microsoft.Xna.Framework.Input.Keys.Down))];
            keyLeft = pKeyb.pMonitorKeys[pKeyb.pMonitorKeys.Add(new TKeybKey(Microsoft.Xna.Framework.Input.Keys.Left))];
            keyRight = pKeyb.pMonitorKeys[pKeyb.pMonitorKeys.Add(new TKeybKey(Microsoft.Xna.Framework.Input.Keys.Right))];
            return true;
        }
        /// <summary>
        /// Sets engine instance to zero state.
        /// </summary>
        public void Destroy()
        {
            // pInitialized is cleared first so Render returns immediately while scenes and the
            // PhysX core are disposed. AnimationStop ends a running animation loop at its next
            // check.
            pInitialized = false;
            AnimationStop();
            // The null checks let Destroy run more than once, and also before Initialize has
            // created the PhysX core.
            if (pScenes != null)
            {
                pScenes.Dispose();
                pScenes = null;
            } // if
            if (phCore != null)
            {
                phCore.Dispose();
                phCore = null;
            } // if
        }
        /// <summary>
        /// Saves composition to xml file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public bool SaveComposition(string fileName)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // create xml start header
            System.Xml.XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            doc.AppendChild(xmldecl);
            // create element
            System.Xml.XmlElement te_data_node = doc.CreateElement("te_data");
            doc.AppendChild(te_data_node);
            // engine default camera
            System.Xml.XmlElement defaultcam_node = doc.CreateElement("default_camera");
            te_data_node.AppendChild(defaultcam_node);
            System.Xml.XmlElement defaultcam_position = Conv.Vector3ToXmlVectorElement(doc, "position", this.defaultCam.pPosition);
            defaultcam_node.AppendChild(defaultcam_position);
            System.Xml.XmlElement defaultcam_target = Conv.Vector3ToXmlVectorElement(doc, "target", this.defaultCam.pTarget);
            defaultcam_node.AppendChild(defaultcam_target);
            // engine info
            System.Xml.XmlElement pinfo_node = doc.CreateElement("info");
            te_data_node.AppendChild(pinfo_node);
            System.Xml.XmlElement composition_type_node = doc.CreateElement("type");
            composition_type_node.InnerText = "composition";
            pinfo_node.AppendChild(composition_type_node);
            System.Xml.XmlElement engine_version_node = doc.CreateElement("version");
            engine_version_node.InnerText = "1.0";
            pinfo_node.AppendChild(engine_version_node);          
            // This is a second "default_camera" element. LoadComposition reads only the first one,
            // so this one must not be written before it.
            System.Xml.XmlElement defaultcam2_node = doc.CreateElement("default_camera");
            te_data_node.AppendChild(defaultcam2_node);            
            this.defaultCam.Save(doc, defaultcam2_node);
            // scenes            
            System.Xml.XmlElement scenes_node = doc.CreateElement("scenes");
            te_data_node.AppendChild(scenes_node);
            foreach(Scene scene in pScenes)
            {
                System.Xml.XmlElement scene_node = doc.CreateElement("scene");
                scenes_node.AppendChild(scene_node);
                scene.Save(doc, scene_node);
            } // foreach
            // save to file
            doc.Save(fileName);
            return true;
        }
        /// <summary>
        /// Updates all vehicles in all scenes (PhysX).
        /// </summary>
        public void UpdateVehiclesPhysX()
        {
            foreach (Scene scene in pScenes)
            {
                IList<ObjectBase> vehicles = scene.FindObjectsOfType(typeof(Vehicle));
                foreach (ObjectBase obj in vehicles)
                {
                    Vehicle vehicle = (Vehicle)obj;
                    vehicle.UpdatePhysX();
                } // foreach obj
            } // foreach scene
        }
        /// <summary>
        /// Loads composition from file (scene).
        /// </summary>
        /// <param name="fileName">Xml file with composition.</param>
        public bool LoadComposition(string fileName)
        {
			// A missing file returns false with no message. A file with the wrong root or type
			// shows an error, resets pLoading and returns false.
			if(!System.IO.File.Exists(fileName)) return false;
			pLoading = true;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
			doc.Load(fileName);
			System.Xml.XmlElement data_element = doc["te_data"];
			if (data_element == null) {MessageBox.Show("Error loading composition!", "TurboEngine", MessageBoxButtons.OK, MessageBoxIcon.Error); pLoading = false; return false; }
			// load info node
			System.Xml.XmlElement pinfo_element = data_element["info"];
			// The existing scenes are deleted only after the file has passed both checks, so a
			// rejected file leaves the current composition intact.
			if (Null.XmlElementTextFromNull(pinfo_element["type"]) != "composition") {MessageBox.Show("Error loading composition!", "TurboEngine", MessageBoxButtons.OK, MessageBoxIcon.Error); pLoading = false; return false; }
			// delete all scenes
			ClearNodes();
			// default camera
			System.Xml.XmlElement defaultcam_node = data_element["default_camera"];
			// The indexer returns the first "default_camera" element, which is the one holding
			// position and target. That element must stay first in SaveComposition.
			defaultCam.Position = Conv.XmlVectorElementToVector(defaultcam_node["position"]);
			defaultCam.Target = Conv.XmlVectorElementToVector(defaultcam_node["target"]);
			// engine scenes
			System.Xml.XmlElement scenes_node = data_element["scenes"];
			foreach(System.Xml.XmlElement scene_node in scenes_node.ChildNodes)
			{
                Scene scene = new Scene(this);
				// A scene whose Initialize returns false is neither loaded nor added.
				if (scene.Initialize()) {scene.Load(doc, scene_node); pScenes.Add(scene);}
			} // foreach
            // Vehicles are updated for PhysX only after every scene has been loaded.
            UpdateVehiclesPhysX();
            pLoading = false;
            return true;
        }
        /// <summary>
        /// XNA update inherited method.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        protected override void Update(GameTime gameTime)
        {        
            base.Update(gameTime);
        }
        /// <summary>
        /// XNA draw inherited method.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        protected override void Draw(GameTime gameTime)
        {
            // render lights first
            foreach (Scene scene in pScenes)
            {
                // The depth map of every light in every scene is rendered before the back buffer
                // is cleared and before any scene is drawn.
                foreach (Light lite in scene.pLights)
                {
                    lite.RenderDepthMap();                   
                } // foreach
            } // foreach
            // clear the window to background color.
            GraphicsDevice.Clear(pBackColor);
            // render composition                                    
            foreach (Scene scene in pScenes)
            {
                scene.Render(gameTime);
            } // foreach
            base.Draw(gameTime);
            // Draw is called from Render, outside XNA's BeginDraw/EndDraw, so the frame is
            // presented explicitly here.
            GraphicsDevice.Present();                                                      
        }
        /// <summary>
        /// XNA load content inherited method.
        /// </summary>
        protected override void LoadContent()        
        {            
        }        
        /// <summary>
        /// XNA unload content inherited method.
        /// </summary>
        protected override void UnloadContent()
        {            
        }        			        
        /// <summary>
        /// What to control by keyboard?
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public EngineKeyboardControl KeyboardControl
        {
            get { return pEngKeybCont; }
            set { pEngKeybCont = value; }
        }
        /// <summary>
        /// Animation running?
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool AnimationRunning
        {
            get { return pAnimationRunning; }            
        }
		/// <summary>
		/// Default camera position.
		/// </summary>
		[System.ComponentModel.Category("DefaultCamera")]
		public Vector3 DefaultCameraPosition
		{
			get { return defaultCam.pPosition; }
			// Setting the position through this property also redraws the view, subject to
			// pRenderOnChange.
			set { defaultCam.Position = value; OnChangeRender(); }
		}
		/// <summary>
		/// Default camera target.
		/// </summary>
		[System.ComponentModel.Category("DefaultCamera")]
		public Vector3 DefaultCameraTargaet
		{
			get { return defaultCam.pTarget; }
			set { defaultCam.Target = value; OnChangeRender(); }
		}
        /// <summary>
        /// All materials.
        /// </summary>
        public EngineMaterialCollection Materials 
        {
            get { return pMaterials; }            
        }
        /// <summary>
        /// Inherited - GameWindow.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public GameWindow Window
        {
            get { return base.Window; }
            
        }
        /// <summary>
        /// Inherited - TargetElapsedTime
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TimeSpan TargetElapsedTime
        {
            get { return base.TargetElapsedTime; }
            set { base.TargetElapsedTime = value; }
        }
        /// <summary>
        /// Inherited - GameServices.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public GameServiceContainer Services
        {
            get { return base.Services; }
        }            
        /// <summary>
        /// Inherited - IsMouseVisible.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsMouseVisible
        {
            get { return base.IsMouseVisible; }
            set { base.IsMouseVisible = value; }
        }
        /// <summary>
        /// Inherited - IsFixedTimeStep.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsFixedTimeStep
        {
            get { return base.IsFixedTimeStep; }
            set { base.IsFixedTimeStep = value; }
        }
        /// <summary>
        /// Inherited - IsActive.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsActive
        {
            get { return base.IsActive; }
        }
        /// <summary>
        /// Inherited - InactiveSleepTime.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TimeSpan InactiveSleepTime
        {
            get { return base.InactiveSleepTime; }
            set { base.InactiveSleepTime = value; }
        }
        /// <summary>
        /// XNA - GraphicsDevice.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public GraphicsDevice GraphicsDevice
        {
            get { return base.GraphicsDevice; }            
        }
        /// <summary>
        /// Inherited - Content.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Microsoft.Xna.Framework.Content.ContentManager Content
        {
            get { return base.Content; }
            set { base.Content = value; }
        }
        /// <summary>
        /// Inherited - Components.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public GameComponentCollection Components
        {
            get { return base.Components; }            
        }
        /// <summary>
        /// Background color.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Color BackgroundColor 
        {
            get { return pBackColor; }
            set { pBackColor = value; }
        }
        /// <summary>
        /// Scenes collection.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ObjectBaseCollection Scenes
        {
            get { return pScenes; }
        }
        /// <summary>
        /// Trigger parent child events?
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool TriggerParentChildEvents
        {
            get { return pTriggerParentChildEvents; }
            set { pTriggerParentChildEvents = value; }
        }
    } // TEngine
} // TurboEngine.Engine
