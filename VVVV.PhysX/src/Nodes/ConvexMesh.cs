/*
 * Builds a Direct3D 9 mesh from per-vertex input spreads, and from the same positions cooks a
 * PhysX convex hull that is placed into the scene as one rigid actor per input transform. The base
 * class calls CreateMesh with a device. CreateDXMesh then fills the buffers, CreatePh cooks the
 * hull, and CreateActors spawns the actors. Evaluate watches the vertex, collision, fixed, reset
 * and transform-count inputs, and rebuilds or resets actors when they change. OnSimulateDone
 * copies simulated poses to the Transform output. The node adopts a scene on the Scene pin's first
 * non-null update and, on disconnect, leaves it and disposes its actors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using VVVV.Core;
using VVVV.Utils.VColor;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces;
using VVVV.Utils;
using VVVV.Core.Logging;
using VVVV.PluginInterfaces.V2.EX9;

using VVVV.PhysX.Utils;

using System.ComponentModel.Composition;
using SlimDX.Direct3D9;
using GalreNia.PhysX;

namespace VVVV.PhysX.Nodes
{
    #region PluginInfo
    [PluginInfo(Name = "ConvexMesh", Category = "PhysX", Shortcut = "", Author = "Sample Studio", Help = "", AutoEvaluate = true)]
    #endregion PluginInfo
    public class ConvexMesh : DXMeshOutPluginBase, IPluginEvaluate
    {
        /// <summary>
        /// Byte sizes of two, three and four 32-bit floats, used to advance the vertex-declaration
        /// offset for each element.
        /// </summary>
        public const int V2Len = 8;
        public const int V3Len = 12;
        public const int V4Len = 16;        

        IPluginHost2 host;
        internal Scene scene = null;

        /// <summary>
        /// Actors are kept in Transform slice order, so index i here, in outActors and in
        /// outTransform refers to the same instance.
        /// </summary>
        internal IList<Actor> phActors = new List<Actor>();
        private Mesh mesh;
        private VertexElement[] meshVertDec;
        /// <summary>
        /// One shape description is shared by every actor. It is non-null only after CreatePh has
        /// cooked a hull, and Evaluate treats that as the sign that actors can be rebuilt.
        /// </summary>
        internal ConvexShapeDescription convexShapeDesc;

        private Pin<Scene> inScene;
        [Input("Mesh Position", BinSize=1, Order=1)]
        protected internal DiffPin<SlimDX.Vector3> inVertices;
        [Input("Mesh Normal", AllowDefault = false, Order = 2)]
        protected internal Pin<SlimDX.Vector3> inNormals;
        [Input("Mesh Tangent", AllowDefault = false, Order = 3)]
        protected internal Pin<SlimDX.Vector3> inTangents;
        [Input("Mesh Binormal", AllowDefault = false, Order = 4)]
        protected internal Pin<SlimDX.Vector3> inBinorms;
        [Input("Mesh UV", AllowDefault = false, Order = 5)]
        protected internal Pin<SlimDX.Vector2> inTexCoords;
        [Input("Mesh Diffuse", Order = 6, Name="Mesh Diffuse")]
        protected internal Pin<RGBAColor> inVertCols;
        [Input("Mesh Indices", AllowDefault = false, AsInt = true, Order = 7)]
        protected internal Pin<int> inIndices;

        private Pin<SlimDX.Matrix> inTransform;
        [Input("Mass", IsSingle = true, MinValue = 0, MaxValue = 10000, DefaultValue = 10)]
        private Pin<float> inMass;
        [Input("Fixed", IsSingle = true)]
        private Pin<bool> inFixed;
        [Input("CollisionEnabled", IsSingle = true, DefaultValue = 1)]
        private Pin<bool> inCollisionEnabled;

        private Pin<Force> inForce;

        [Input("Reset", IsSingle = true, IsBang = true)]
        private Pin<bool> inReset;

        [Output("Transform")]
        private Pin<SlimDX.Matrix> outTransform;
        [Output("Actors")]
        private ISpread<PhActor> outActors;
        [Output("Velocity")]
        private Pin<SlimDX.Vector3> outVelocity;

        /// <summary>
        /// Copy of the last Transform input seen by outTransform_Updated, compared slice by slice
        /// to tell a real change from a re-evaluation with the same matrices.
        /// </summary>
        private IList<SlimDX.Matrix> inTransformMats = new List<SlimDX.Matrix>();
        private bool isFixed = false;
        /// <summary>
        /// Transform slice count at the last Evaluate; a difference means the actor count no longer
        /// matches.
        /// </summary>
        private int pInTransCount = 0;
        private bool collEnabled = true;

        [ImportingConstructor]
        public ConvexMesh(IPluginHost2 pluginHost,
                    [Input("Scene", IsSingle = true)] Pin<Scene> pinScene,
                    [Input("Transform")] Pin<SlimDX.Matrix> pinTransorm,
                    [Input("Force")] Pin<Force> pinForce)
            : base(pluginHost)
        {
            host = pluginHost;

            inScene = pinScene;
            inScene.Connected += new PinConnectionEventHandler(OnInSceneConnected);
            inScene.Disconnected += new PinConnectionEventHandler(inScene_Disconnected);
            inScene.Updated += new PinUpdatedEventHandler(inScene_Updated);

            inTransform = pinTransorm;
            inTransform.Updated += new PinUpdatedEventHandler(outTransform_Updated);

            inForce = pinForce;
            inForce.Updated += new PinUpdatedEventHandler(inForce_Updated);
            inForce.Connected += new PinConnectionEventHandler(inForce_Connected);
        }

        private void inForce_Connected(object sender, PinConnectionEventArgs args)
        {
        }

        void inForce_Updated(object sender, EventArgs args)
        {
            // Only the first slice of the Force spread is linked back to this node.
            if (inForce[0] != null)
            {
                inForce[0].ConvexMesh = this;
            }
        }

        /// <summary>
        /// Public entry point that puts every actor back on its input transform and stops it.
        /// </summary>
        public void Reset()
        {
            ResetActorsTransform();
        }

        /// <summary>
        /// Writes each actor's global pose into outTransform at the actor's index, converted to a
        /// SlimDX matrix. It does not resize the output; outTransform_Updated sizes it to the
        /// transform count.
        /// </summary>
        internal void OnSimulateDone()
        {
            int i = 0;
            foreach (Actor a in phActors)
            {
                outTransform[i] = Conv.PhysXToSlimDxMatrix4x4(a.GlobalPose);
                i += 1;
            }
        }

        /// <summary>
        /// Moves each actor to the Transform slice with the same index and zeroes its linear and
        /// angular velocity and momentum, so the body restarts from rest at that pose.
        /// </summary>
        private void ResetActorsTransform()
        {
            int i = 0;
            foreach (Actor a in phActors)
            {
                phActors[i].GlobalPose = Conv.SlimDxToPhysXMatrix4x4(inTransform[i]);
                phActors[i].LinearVelocity = new GalreNia.PhysX.MathPrimitives.Vector3(0f, 0f, 0f);
                phActors[i].LinearMomentum = new GalreNia.PhysX.MathPrimitives.Vector3(0f, 0f, 0f);
                phActors[i].AngularVelocity = new GalreNia.PhysX.MathPrimitives.Vector3(0f, 0f, 0f);
                phActors[i].AngularMomentum = new GalreNia.PhysX.MathPrimitives.Vector3(0f, 0f, 0f);
                i += 1;
            }
        }

        /// <summary>
        /// Rebuilds the actor set: every existing actor is disposed, then one actor is created per
        /// Transform slice, all sharing convexShapeDesc. Callers must make sure scene and
        /// convexShapeDesc are not null, since both are dereferenced here.
        /// </summary>
        internal void CreateActors()
        {
            // Removing from the front until the list is empty disposes each old actor once and
            // leaves phActors empty before the new actors are added.
            while (phActors.Count > 0)
            {
                Actor a = phActors[0];
                phActors.RemoveAt(0);
                a.Dispose();
            }

            outActors.SliceCount = inTransform.SliceCount;
            int i = 0;
            foreach (SlimDX.Matrix m in inTransform)
            {
                // Create Actor
                ActorDescription actDesc = new ActorDescription();
                BodyDescription bodyDesc = new BodyDescription();
                // A mass of zero leaves the body description's default mass instead of writing
                // zero; a Mass of 10 gives every actor mass 10.
                if (inMass[0] > 0)
                {
                    bodyDesc.Mass = inMass[0];
                }
                actDesc.BodyDescription = bodyDesc;
                if (!collEnabled) actDesc.Flags = actDesc.Flags | ActorFlag.DisableCollision;
                // Fixed sets the Frozen body flag, so the actor keeps a body description but its
                // motion is frozen.
                if (inFixed[0]) actDesc.BodyDescription.BodyFlags = BodyFlag.Frozen;
                actDesc.Shapes.Add(convexShapeDesc);
               
                // Create PhysX Actor
                Actor phActor = scene.phScene.CreateActor(actDesc);
                phActor.GlobalPose = Conv.SlimDxToPhysXMatrix4x4(m);
                // UserData points back at this node, so a PhysX actor can be traced to the node
                // that created it.
                phActor.UserData = this;
                phActors.Add(phActor);
                outActors[i] = new PhActor(scene, phActor, this);
                i += 1;

                scene.Log(LogType.Message, "Actor added...");
            }
        }

        /// <summary>
        /// Cooks a convex hull from the Mesh Position slices and rebuilds the actors with it.
        /// Without a scene it does nothing, and any previous shape description is disposed first.
        /// </summary>
        private void CreatePh()
        {
            if (scene == null)
                return;

            if (convexShapeDesc != null)
            {
                convexShapeDesc.Dispose();
                convexShapeDesc = null;
            }

            // Create Convex Mesh
            GalreNia.PhysX.ConvexMeshDescription convexMeshDesc = new GalreNia.PhysX.ConvexMeshDescription()
            {
                PointCount = inVertices.SliceCount,
                Flags = ConvexFlag.ComputeConvex | ConvexFlag.FlipNormals,
            };
            // The point buffer is sized from the slice count and filled with the raw positions.
            // Normals, UVs and indices take no part in the physics shape; ComputeConvex has the
            // cooker build the hull from the points alone.
            convexMeshDesc.AllocatePoints<SlimDX.Vector3>(inVertices.SliceCount);
            convexMeshDesc.PointsStream.SetData<SlimDX.Vector3>(inVertices.ToArray());
            convexMeshDesc.PointCount = inVertices.SliceCount;

            MemoryStream ms = new MemoryStream();
            // Cooking is opened and closed around this single call and writes the cooked data into
            // the memory stream.
            Cooking.InitializeCooking(new ConsoleOutputStream());
            Cooking.CookConvexMesh(convexMeshDesc, ms);            
            Cooking.CloseCooking();

            // Cooking leaves the stream positioned at its end, so it is rewound before the core
            // reads the convex mesh back.
            ms.Position = 0;
            GalreNia.PhysX.ConvexMesh convexMesh = scene.phCore.CreateConvexMesh(ms);

            // Create Shape
            convexShapeDesc = new ConvexShapeDescription(convexMesh);

            // Create Actors            
            CreateActors();
            // Runs one zero-length simulation step on the new actors and blocks until the
            // rigid-body results are available.
            scene.phScene.Simulate(0f);
            scene.phScene.FetchResults(SimulationStatus.RigidBodyFinished, true);
        }

        /// <summary>
        /// Writes interleaved vertex data in the same element order that CreateDXMesh declares:
        /// position, normal, tangent, binormal, colour, texture coordinate. Changing the order in
        /// one method without the other would misplace every attribute after the change.
        /// </summary>
        private void WriteVertices(SlimDX.DataStream vb)
        {
            // An optional attribute is used only when its pin is connected and has one slice per
            // vertex. CreateDXMesh applies the same tests when it declares the layout, so the
            // stream and the layout stay in step.
            bool hasNormals = inNormals.PluginIO.IsConnected && (inNormals.SliceCount == inVertices.SliceCount);
            bool hasTangents = inTangents.PluginIO.IsConnected && (inTangents.SliceCount == inVertices.SliceCount);
            bool hasBinormals = inBinorms.PluginIO.IsConnected && (inBinorms.SliceCount == inVertices.SliceCount);
            bool hasTexCoord = inTexCoords.PluginIO.IsConnected && (inTexCoords.SliceCount == inVertices.SliceCount);
            bool hasVertCols = inVertCols.PluginIO.IsConnected && (inVertCols.SliceCount == inVertices.SliceCount);

            int vSlicecount = inVertices.SliceCount;

            for (int i = 0; i < vSlicecount; i++)
            {
                //position
                vb.Write(inVertices[i]);

                // normal
                if (hasNormals)
                {
                    vb.Write(inNormals[i]);
                }

                // tangents
                if (hasTangents)
                {
                    vb.Write(inTangents[i]);
                }

                // bormals
                if (hasBinormals)
                {
                    vb.Write(inBinorms[i]);
                }

                // diffuse
                if (hasVertCols)
                {
                    vb.Write(Conv.RGBAColorToVector4(inVertCols[i]));
                }

                // texcoord
                if (hasTexCoord)
                {
                    vb.Write(inTexCoords[i]);
                }
            }
        }

        /// <summary>
        /// Builds the render mesh only when positions and indices are both present. Otherwise the
        /// mesh field keeps its previous value and no physics shape is cooked.
        /// </summary>
        private void CreateDXMesh(Device dev)
        {
            bool hasVertices = inVertices.PluginIO.IsConnected && inVertices.SliceCount > 0;
            bool hasIndices = inIndices.PluginIO.IsConnected && inIndices.SliceCount > 0;
            bool hasNormals = inNormals.PluginIO.IsConnected && (inNormals.SliceCount == inVertices.SliceCount);
            bool hasTangents = inTangents.PluginIO.IsConnected && (inTangents.SliceCount == inVertices.SliceCount);
            bool hasBinormals = inBinorms.PluginIO.IsConnected && (inBinorms.SliceCount == inVertices.SliceCount);
            bool hasTexCoord = inTexCoords.PluginIO.IsConnected && (inTexCoords.SliceCount == inVertices.SliceCount);
            bool hasVertCols = inVertCols.PluginIO.IsConnected && (inVertCols.SliceCount == inVertices.SliceCount);

            if (hasVertices && hasIndices)
            {
                // create the vertex declaration
                IList<VertexElement> meshDecLst = new List<VertexElement>();
                // Running byte offset of the next element within one vertex; with position, normal
                // and UV, the elements sit at offsets 0, 12 and 24.
                short streamOffset = 0;

                // position is always there
                meshDecLst.Add(new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0));
                streamOffset += V3Len;

                // normal
                if (hasNormals)
                {
                    meshDecLst.Add(new VertexElement(0, streamOffset, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0));
                    streamOffset += V3Len;
                }

                // tangents
                if (hasTangents)
                {
                    meshDecLst.Add(new VertexElement(0, streamOffset, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Tangent, 0));
                    streamOffset += V3Len;
                }

                // bormals
                if (hasBinormals)
                {
                    meshDecLst.Add(new VertexElement(0, streamOffset, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Binormal, 0));
                    streamOffset += V3Len;
                }

                // colors
                if (hasVertCols)
                {
                    meshDecLst.Add(new VertexElement(0, streamOffset, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Color, 0));
                    streamOffset += V4Len;
                }

                // texcoord
                if (hasTexCoord)
                {
                    meshDecLst.Add(new VertexElement(0, streamOffset, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0));
                    streamOffset += V4Len;
                }

                if (scene != null) scene.Log(LogType.Message, "Update Mesh Data...");

                // add the end of the vertex layout
                meshDecLst.Add(VertexElement.VertexDeclarationEnd);
                this.meshVertDec = meshDecLst.ToArray();

                // create the mesh
                int numFaces = inIndices.SliceCount / 3;
                int numVertices = inVertices.SliceCount;
                // 32-bit indices let vertex counts above 65535 be addressed, and the Dynamic flag
                // matches the Discard locks below.
                mesh = new Mesh(dev, numFaces, numVertices, MeshFlags.Use32Bit | MeshFlags.Dynamic, this.meshVertDec);

                // set the data
                SlimDX.DataStream vertexList = mesh.LockVertexBuffer(LockFlags.Discard);
                SlimDX.DataStream indexList = mesh.LockIndexBuffer(LockFlags.Discard); ;

                this.WriteVertices(vertexList);
                indexList.WriteRange<int>(inIndices.ToArray());

                mesh.UnlockVertexBuffer();
                mesh.UnlockIndexBuffer();

                // The physics shape is recooked every time the render mesh is rebuilt, from the
                // same vertex positions.
                CreatePh();
            }
        }

        /// <summary>
        /// Runs each frame. A scene that exists but is not yet initialised suspends all work, while
        /// having no scene still lets the outputs update. Actors are only rebuilt when a shape has
        /// been cooked and a scene is present.
        /// </summary>
        public void Evaluate(int SpreadMax)
        {
            if (scene != null)
            {
                if (!scene.IsInit) return;
            }

            bool reInit = false;

            // A collision toggle only marks the actors for rebuilding, and the rebuild happens at
            // the end of Evaluate.
            if (inCollisionEnabled[0] != collEnabled)
            {
                collEnabled = inCollisionEnabled[0];
                reInit = true;
            }

            // A vertex change is passed to the base class's Reinitialize only while a scene is
            // held.
            if (inVertices.IsChanged)
            {
                if (scene != null)
                {
                    scene.Log(LogType.Message, "Vert Changed");
                    this.Reinitialize();
                }
            }

            if (isFixed != inFixed[0])
            {
                isFixed = inFixed[0];
                if (convexShapeDesc != null && scene != null)
                    CreateActors();
            }

            // Reset is a bang, so actors snap back to their input transforms only on the frame it
            // fires.
            if (inReset[0])
            {
                ResetActorsTransform();
            }

            // Adding or removing Transform slices changes how many actors are needed, so the whole
            // set is rebuilt; going from 3 to 5 slices disposes 3 actors and creates 5.
            if (pInTransCount != inTransform.SliceCount)
            {
                pInTransCount = inTransform.SliceCount;
                if (convexShapeDesc != null && scene != null)
                    CreateActors();
            }

            // set the velocity
            outVelocity.SliceCount = phActors.Count;
            for (int i = 0; i < phActors.Count; i++)
            {
                outVelocity[i] = Conv.PhysXToSlimDxVector3(phActors[i].LinearVelocity);
            }

            if (reInit && convexShapeDesc != null && scene != null)
                CreateActors();
        }

        /// <summary>
        /// Called by the base class with the render device. It returns whatever CreateDXMesh last
        /// built, which is null if positions and indices were never both present.
        /// </summary>
        protected override Mesh CreateMesh(Device device)
        {
            CreateDXMesh(device);
            return mesh;
        }

        protected override void UpdateMesh(Mesh mesh)
        {

        }

        void inScene_Disconnected(object sender, PinConnectionEventArgs args)
        { 
            // This node is removed from the scene's list and leaves it, and then its actors are
            // disposed.
            if (scene != null) scene.ConvexMeshes.Remove(this);
            scene = null;
            while (phActors.Count > 0)
            {
                Actor a = phActors[0];
                phActors.RemoveAt(0);
                a.Dispose();
            }
        }

        /// <summary>
        /// Handles updates of the Transform input. A different slice count, or any matrix that
        /// differs from the cached copy, counts as a change; on the first update, two slices
        /// against an empty cache force a reset.
        /// </summary>
        void outTransform_Updated(object sender, EventArgs args)
        {
            bool forceReset = false;
            if (inTransform.SliceCount != inTransformMats.Count)
            {
                forceReset = true;
            }
            else
            {
                for (int i = 0; i < inTransform.SliceCount; i++)
                {
                    // checking for changes is needed because otherwise the node resets the phys sim by resetvelocity
                    // everytime the input is evaluated by vvvv
                    if (!inTransformMats[i].Equals(inTransform[i]))
                    {
                        forceReset = true;
                        break;
                    }
                }
            }
            

            // On a change, the Transform output and the cache both take the new matrices, and then
            // the actors are snapped onto them with zero velocity.
            if (forceReset)
            {
                outTransform.SliceCount = inTransform.SliceCount;
                inTransformMats.Clear();
                for (int i = 0; i < inTransform.SliceCount; i++)
                {
                    outTransform[i] = inTransform[i];
                    inTransformMats.Add(inTransform[i]);
                }

                ResetActorsTransform();
            }
        }

        /// <summary>
        /// Connecting only clears the scene reference; the node joins a scene later, in
        /// inScene_Updated, once a scene value arrives.
        /// </summary>
        void OnInSceneConnected(object sender, PinConnectionEventArgs e)
        {
            scene = null;
        }

        /// <summary>
        /// Adopts the first non-null scene and adds this node to its ConvexMeshes list. While a
        /// scene is held, later updates are ignored until a connect or disconnect clears it.
        /// </summary>
        void inScene_Updated(object sender, EventArgs args)
        {
            if (inScene[0] != null)
            {
                if (scene == null)
                {
                    scene = inScene[0];
                    scene.ConvexMeshes.Add(this);
                }
            }
        }
    }
}
