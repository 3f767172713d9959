/*
 * Wraps a PhysX core and scene as a vvvv node that steps the simulation each frame and passes
 * itself to dependent nodes through its Scene output. PhInit builds the engine scene when the
 * output pin is connected, and PhRelease tears it down. A gravity or ground-plane change rebuilds
 * the engine scene and asks the registered convex mesh, poly mesh, cloth and fluid nodes to
 * re-create their objects. After each step, convex meshes and fluids get OnSimulateDone so they
 * can read results. ContactReport receives the engine's contact callbacks and raises events on
 * registered actor pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using SlimDX;
using GalreNia.PhysX;
using VVVV.Core.Logging;
using VVVV.PhysX.Utils;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;

namespace VVVV.PhysX.Nodes
{
    /// <summary>
    /// Pairs an engine actor with the Scene node that owns it and the convex mesh it came from.
    /// </summary>
    public class PhActor
    {
        internal GalreNia.PhysX.Actor pActor;
        internal Scene pScene;
        internal ConvexMesh convexMesh;

        public PhActor(Scene scene, GalreNia.PhysX.Actor phActor, ConvexMesh cMesh)
        {
            pScene = scene;
            pActor = phActor;
            convexMesh = cMesh;
        }

        public Scene Scene { get { return pScene; } }
        public GalreNia.PhysX.Actor Actor { get { return pActor; } }
    }

    /// <summary>
    /// An actor pair whose OnContact event fires when the engine reports contact between the two
    /// actors, in either order.
    /// </summary>
    public class ContactReportPair
    {
        internal Contact Contact = null;

        public ContactReportPair(Actor a, Actor b)
        {
            ActorA = a;
            ActorB = b;
        }

        public Actor ActorA { get; private set; }
        public Actor ActorB { get; private set; }

        public event EventHandler OnContact;
        internal void RaiseOnContact()
        {
            if (OnContact != null)
            {
                OnContact(this, EventArgs.Empty);
            }
        }
    }

    public class ContactReport : UserContactReport
    {
        Actor act1;
        Actor act2;
        List<ContactReportPair> _contactPairs;

        public ContactReport()
            : base()
        {
            _contactPairs = new List<ContactReportPair>();
        }

        public System.Collections.Generic.List<ContactReportPair> ContactPairs { get { return _contactPairs; } }

        /// <summary>
        /// Scans every registered pair and raises each one that matches the two actors in either
        /// order; continue moves on to the next pair, so duplicate registrations all fire.
        /// </summary>
        public override void OnContactNotify(ContactPair contactInformation, ContactPairFlag events)
        {
            Actor a1 = contactInformation.ActorA;
            Actor a2 = contactInformation.ActorB;

            foreach (ContactReportPair item in _contactPairs)
            {
                if (item.ActorA == a1 && item.ActorB == a2)
                {
                    item.RaiseOnContact();
                    continue;
                }
                if (item.ActorB == a1 && item.ActorA == a2)
                {
                    item.RaiseOnContact();
                    continue;
                }
            }
        }
    }


    [PluginInfo(Name = "Scene", Category = "PhysX", Shortcut = "", Author = "Example Studio", Help = "", AutoEvaluate = true)]
    public class Scene : IPluginEvaluate, IDisposable, IPluginConnections
    {
        IPluginHost2 host;

        /// <summary>
        /// Engine core, created once by PhInit and kept across releases, so rebuilds reuse it.
        /// </summary>
        internal GalreNia.PhysX.Core phCore;
        internal GalreNia.PhysX.Scene phScene;
        internal ContactReport contactReport;
        internal TriggerReport triggerReport;

        /// <summary>
        /// True between a completed PhInit and the next PhRelease; Evaluate steps and rebuilds only
        /// while it is set, and Fluid nodes wait on it.
        /// </summary>
        bool isInit = false;

        [Input("Play", IsSingle = true, DefaultValue = 1)]
        Pin<bool> inPlay;
        [Input("Reset", IsSingle = true, IsBang = true)]
        Pin<bool> inReset;
        [Input("Gravity", DefaultValues=new double[]{0, -9, 0}, BinSize=3)]
        Pin<Vector3> inGravity;
        [Input("GroundPlane", DefaultValue=1, IsSingle=true)]
        Pin<bool> inGroundPlane;
        /// <summary>
        /// Nodes that registered themselves with this scene; Evaluate resets, steps and rebuilds
        /// them.
        /// </summary>
        internal System.Collections.Generic.IList<ConvexMesh> ConvexMeshes = new System.Collections.Generic.List<ConvexMesh>();
        internal System.Collections.Generic.IList<PolyMesh> PolyMeshes = new System.Collections.Generic.List<PolyMesh>();
        internal System.Collections.Generic.IList<Cloth> Cloths = new System.Collections.Generic.List<Cloth>();
        internal System.Collections.Generic.IList<Fluid> Fluids = new System.Collections.Generic.List<Fluid>();

        [Output("Scene", IsSingle=true)]
        Pin<Scene> outScene;
        [Import]
        protected ILogger Logger { get; set; }

        [ImportingConstructor()]
        public Scene(IPluginHost2 pluginHost)
        {
            host = pluginHost;
        }

        public void Dispose()
        {
            PhRelease();
        }

        public void Log(LogType logType, string message)
        {
            Logger.Log(logType, message);
            System.Diagnostics.Debug.WriteLine(logType.ToString() + ": " + message);
        }

        /// <summary>
        /// -1 marks that no time has been read yet, so the first evaluate reads the clock twice and
        /// steps with a frame delta of about 0.
        /// </summary>
        float prevTime = -1.0f;
        bool pPlay = true;
        bool pGroundPlane = true;
        /// <summary>
        /// Last applied gravity; it starts equal to the pin default, so a first evaluate with
        /// default input does not trigger a rebuild.
        /// </summary>
        Vector3 gravity = new Vector3(0, -9, 0);
        public void Evaluate(int SpreadMax)
        {
            double _time;
            if (prevTime == -1.0f)
            {
                host.GetCurrentTime(out _time);
                prevTime = (float)_time;
            }
            host.GetCurrentTime(out _time);
            // Time since the previous evaluate, passed straight to Simulate as the step length.
            float frameDelta = (float)_time - prevTime;
            prevTime = (float)_time;
            if (isInit)
            {
                // A reset bang re-creates the objects of convex meshes, cloths and fluids; fluids
                // get scene first because CreateFluid reads its engine scene.
                if (inReset[0])
                {
                    foreach (ConvexMesh item in ConvexMeshes)
                        item.Reset();
                    foreach (Cloth item in Cloths)
                        item.Reset();
                    foreach (Fluid item in Fluids)
                    {
                        item.scene = this;
                        item.Reset();
                    }
                    // When paused, one step still runs so the outputs show the reset state; when
                    // playing, the step below does it.
                    if (!inPlay[0])
                    {
                        phScene.Simulate(frameDelta);
                        phScene.FetchResults(SimulationStatus.AllFinished, true);
                        foreach (ConvexMesh item in ConvexMeshes)
                            item.OnSimulateDone();
                        foreach (Fluid item in Fluids)
                            item.OnSimulateDone();
                    }
                }

                if (inPlay[0])
                {
                    phScene.Simulate(frameDelta);
                    phScene.FetchResults(SimulationStatus.AllFinished, true);
                    foreach (ConvexMesh item in ConvexMeshes)
                        item.OnSimulateDone();
                    foreach (Fluid item in Fluids)
                        item.OnSimulateDone();
                }

                // Gravity and the ground plane are only applied when the scene is built, so a change
                // rebuilds the engine scene and re-creates every object in it.
                if (inGravity[0] != gravity || pGroundPlane != inGroundPlane[0])
                {
                    gravity = inGravity[0];
                    pGroundPlane = inGroundPlane[0];
                    // Keeps the contact and trigger reports, so PhInit reattaches the same ones
                    // and their registered pairs carry over.
                    PhRelease(false);
                    PhInit();
                    // Meshes re-create actors only if they already have a shape description, so
                    // nodes without geometry yet are skipped.
                    foreach (ConvexMesh item in ConvexMeshes)
                    {
                        item.scene = this;
                        if (item.convexShapeDesc != null)
                            item.CreateActors();
                    }
                    foreach (PolyMesh item in PolyMeshes)
                    {
                        item.scene = this;
                        if (item.triMeshShapeDesc != null)
                            item.CreateActors();
                    }
                    foreach (Cloth item in Cloths)
                    {
                        item.scene = this;
                        item.Reset();
                    }
                    foreach (Fluid item in Fluids)
                    {
                        item.scene = this;
                        item.Reset();
                    }
                }
            }
            // Before the scene is built, a ground plane change builds it with the new setting.
            if (pGroundPlane != inGroundPlane[0])
            {
                pGroundPlane = inGroundPlane[0];
                PhRelease();
                PhInit();
            }
        }

        /// <summary>
        /// Returns at once when already built; otherwise disposes any stale engine scene, builds
        /// one with the current gravity and ground-plane setting, sets core parameters, attaches
        /// the contact and trigger reports, and then sets isInit.
        /// </summary>
        void PhInit()
        {
            if (isInit)
                return;

            if (phScene != null)
            {
                PhRelease();
            }

            CoreDescription coreDesc = new CoreDescription();
            UserOutputStream outStream = new LogOutput(this);
            if (phCore == null)
                phCore = new GalreNia.PhysX.Core(coreDesc, outStream);

            GalreNia.PhysX.MathPrimitives.Vector3 v = Conv.SlimDxToPhysXVector3(inGravity[0]);

            // A zero gravity input is replaced by (0,-9,0), so the engine scene never gets zero
            // gravity from the pin.
            if (v.X == 0f && v.Y == 0f && v.Z == 0f)
            {
                v = new GalreNia.PhysX.MathPrimitives.Vector3(0.0f, -9.0f, 0.0f);
            }

            SceneDescription sceneDesc = new SceneDescription() { Gravity = v, GroundPlaneEnabled = pGroundPlane };
            phScene = phCore.CreateScene(sceneDesc);

            HardwareVersion hwType = phCore.HardwareVersion;
            SimulationType simType = SimulationType.Hardware;
            Log(LogType.Message, "PhysX Hardware: " + hwType.ToString());
            Log(LogType.Message, "PhysX Sim. Type: " + simType.ToString());

            phCore.SetParameter(PhysicsParameter.SkinWidth, 0.0f);
            phCore.SetParameter(PhysicsParameter.ContinuousCollisionDetection, true);
            phCore.Foundation.RemoteDebugger.Connect("localhost");
            // Reports are created only when missing, so after PhRelease(false) the existing ones
            // are reattached.
            if (contactReport == null)
                contactReport = new ContactReport();
            phScene.UserContactReport = contactReport;
            if (triggerReport == null)
                triggerReport = new TriggerReport();
            phScene.UserTriggerReport = triggerReport;

            isInit = true;
            Log(LogType.Message, "PhysX Created");
        }

        void PhRelease()
        {
            PhRelease(true);
        }

        /// <summary>
        /// Clears isInit first so Evaluate and Fluid nodes stop using the scene, then disposes the
        /// engine scene; the core is kept.
        /// </summary>
        void PhRelease(bool relContTrig)
        {
            isInit = false;

            if (phScene != null)
            {
                phScene.Dispose();
                phScene = null;
                Log(LogType.Message, "PhysX Released");
            }
            // A full release also drops the reports; PhInit then creates fresh ones. A rebuild
            // keeps them for the new scene.
            if (relContTrig && contactReport != null)
            {
                contactReport.Dispose();
                contactReport = null;
            }
            if (relContTrig && triggerReport != null)
            {
                triggerReport.Dispose();
                triggerReport = null;
            }
        }

        /// <summary>
        /// Connecting the Scene output publishes this node and builds the engine scene, so nothing
        /// is simulated until a consumer is connected.
        /// </summary>
        public void ConnectPin(IPluginIO pin)
        {
            if (pin != null)
            {
                if (pin.Name == "Scene")
                {
                    outScene[0] = this;
                    PhInit();
                }
            }
        }

        public void DisconnectPin(IPluginIO pin)
        {
        }

        public bool IsInit { get { return isInit; } }
    }
}
