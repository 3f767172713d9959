/*
 * Builds a dynamic Direct3D mesh from vertex, index and optional attribute spreads, together with
 * a PhysX cloth cooked from the same vertices in the connected scene. Each evaluation writes the
 * simulated cloth positions back into the mesh vertex buffer. The base class calls CreateMesh,
 * which runs CreateDXMesh: it lays out the vertex declaration, writes the transformed vertices
 * and, once a scene is set, cooks and creates the cloth through CreatePh. Evaluate compares pin
 * values with cached copies and calls Reset, which rebuilds the cloth, before copying positions.
 * The scene pin events set and clear the scene and register this node in scene.Cloths. The has*
 * flags must stay the same between building the declaration and writing the buffer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D9;
using VVVV.PhysX.Utils;
using VVVV.Utils;
using VVVV.Utils.VColor;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;
using VVVV.Core.Logging;
using GalreNia.PhysX;

namespace VVVV.PhysX.Nodes
{
    #region PluginInfo
    [PluginInfo(Name = "Cloth", Category = "PhysX", Shortcut = "", Author = "Lumen Forge", AutoEvaluate = false, Help = "")]
    #endregion PluginInfo
    public class Cloth : DXMeshOutPluginBase, IPluginEvaluate
    {

        #region Variables
        /// <summary>
        /// Byte sizes of 2, 3 and 4 float vectors at 4 bytes per float (8, 12, 16). They serve as
        /// declaration offsets in CreateDXMesh and as the vertex stride in UpdateVertices.
        /// </summary>
        public const int V2Len = 4 * 2;
        public const int V3Len = 4 * 3;
        public const int V4Len = 4 * 4;
        private IPluginHost2 host;
        internal Scene scene;
        internal IList<Actor> phActors = new List<Actor>();

        Mesh mesh;
        VertexElement[] meshVertDec;

        private GalreNia.PhysX.Cloth cloth;
        private ClothMeshDescription clothMeshDesc;
        private ClothMesh clothMesh;
        private ClothDescription clothDesc;
        private IList<Matrix> inTransformMats = new List<Matrix>();
        private int pInTransCount = 0;
        /// <summary>
        /// Cleared at the start of CreatePh and set again in its finally block, so it is true even
        /// when creation threw. Code that reads the cloth also checks cloth for null.
        /// </summary>
        private bool isClothInit = false;
        /// <summary>
        /// Set in CreateDXMesh. Normals, tangents, binormals, diffuse and UVs count only when their
        /// slice count equals the vertex count. They decide the vertex layout, so WriteVertices and
        /// UpdateVertices must read the same values to keep the stride.
        /// </summary>
        private bool hasVerts;
        private bool hasInds;
        private bool hasNormals;
        private bool hasTangents;
        private bool hasBinorms;
        private bool hasTexCo;
        private bool hasDiffuse;
        /// <summary>
        /// Flag slices seen at the last change. CreatePh reads this list, not the pin.
        /// </summary>
        private List<ClothFlag> clothFlags = new List<ClothFlag>();
        /// <summary>
        /// Input vertices after transformation by the first Transform slice; these are what get
        /// cooked.
        /// </summary>
        private Vector3[] transVerts = new Vector3[0];
        /// <summary>
        /// Copy of the AttachActors spread, used to detect changes and to detach the previous
        /// actors.
        /// </summary>
        private PhActor[] attachActors = new PhActor[0];

        /// <summary>
        /// Last stiffness and tear values, compared exactly with the pins to trigger a reset.
        /// </summary>
        private float bendingStiffness = 0.1f;
        private float tearFactor = 0f;
        #region Inputs

        private Pin<Scene> inScene;

        /// <summary>
        /// A DiffPin, so Evaluate can use IsChanged to react to new vertex data.
        /// </summary>
        [Input("Mesh Position", BinSize = 1, Order = 1)]
        protected internal DiffPin<Vector3> inVertices;

        [Input("Mesh Normal", AllowDefault = false, Order = 2)]
        protected internal Pin<Vector3> inNormals;

        [Input("Mesh Tangent", AllowDefault = false, Order = 3)]
        protected internal Pin<Vector3> inTangents;

        [Input("Mesh Binormal", AllowDefault = false, Order = 4)]
        protected internal Pin<Vector3> inBinorms;

        [Input("Mesh UV", AllowDefault = false, Order = 5)]
        protected internal Pin<Vector2> inTexCoords;

        [Input("Mesh Diffuse", Order = 6, Name = "Mesh Diffuse")]
        protected internal Pin<RGBAColor> inVertCols;

        [Input("Mesh Indices", AllowDefault = false, AsInt = true, Order = 7)]
        protected internal Pin<int> inIndices;

        [Input("Flag", EnumName = "ClothFlag", DefaultEnumEntry="Static")]
        private Pin<ClothFlag> inClothFlag;

        [Input("BendingStiffness", IsSingle = true, DefaultValue=0.1)]
        private Pin<float> inBendingStiffness;

        [Input("TearFactor", IsSingle = true, DefaultValue = 0.0)]
        private Pin<float> inTearFactor;

        [Input("AttachActors")]
        private Pin<PhActor> inAttachActors;

        private Pin<Matrix> inTransform;

        [Input("Reset", IsSingle = true, IsBang = true)]
        private Pin<bool> inReset;
        #endregion Inputs
        #endregion Variables

        #region Constructor
        /// <summary>
        /// Scene and Transform arrive as constructor pins so their Connected, Disconnected and
        /// Updated handlers are wired before any evaluation.
        /// </summary>
        [ImportingConstructor()]
        public Cloth(IPluginHost2 pluginHost,
            [Input("Scene", IsSingle = true)] Pin<Scene> pinScene,
            [Input("Transform")] Pin<Matrix> pinTransorm
            )
            : base(pluginHost)
        {
            host = pluginHost;
            inScene = pinScene;
            inScene.Connected += OnInSceneConnected;
            inScene.Disconnected += inScene_Disconnected;
            inScene.Updated += inScene_Updated;

            inTransform = pinTransorm;
            inTransform.Updated += inTransform_Updated;
        }
        #endregion Constructor

        /// <summary>
        /// Without a scene nothing happens. An initialized cloth is rebuilt with a fresh cook. The
        /// scene then steps by zero time and waits for the results.
        /// </summary>
        public void Reset()
        {
            if (scene == null)
                return;
            if (isClothInit)
                CreatePh(true);
            scene.phScene.Simulate(0);
            scene.phScene.FetchResults(SimulationStatus.RigidBodyFinished, true);
        }

        internal void OnSimulateDone()
        {
        }

        private void CreatePh()
        {
            // Keeps an existing cooked cloth mesh and cooks only if none exists yet.
            CreatePh(false);
        }

        private void CreatePh(bool createClothMesh)
        {
            isClothInit = false;
            try
            {
                bool hasBending = false;
                bool hasTear = false;
                // Flags start as Static. When the first flag slice is the enum's zero value, they
                // stay Static whatever the list holds.
                ClothFlag flags = ClothFlag.Static;
                if (inClothFlag.SliceCount > 0)
                {
                    if (inClothFlag[0] != default(ClothFlag))
                    {
                        bool hasStatic = false;
                        // Bending flags only mark that a stiffness is set, and Tearable only marks
                        // tearing. Other flags are OR'd in. If the list has no Static, the XOR
                        // removes the starting bit: a list of Tearable and some flag F gives flags
                        // = F with hasTear.
                        foreach (ClothFlag flag in clothFlags)
                        {
                            if (flag == ClothFlag.Bending || flag == ClothFlag.BendingOrthogonal)
                            {
                                hasBending = true;
                            }
                            else if (flag == ClothFlag.Tearable)
                            {
                                hasTear = true;
                            }
                            else if (flag != ClothFlag.Static)
                            {
                                flags |= flag;
                            }
                            else
                            {
                                hasStatic = true;
                            }
                        }
                        if (!hasStatic)
                            flags ^= ClothFlag.Static;
                    }
                }

                // The old cloth and description are released before the new ones. The cooked
                // clothMesh survives unless a fresh cook is asked for.
                if (cloth != null)
                {
                    cloth.Dispose();
                    cloth = null;
                }

                if (clothMeshDesc != null)
                {
                    clothMeshDesc.Dispose();
                    clothMeshDesc = null;
                }

                transVerts = new Vector3[inVertices.SliceCount];
                for (int i = 0; i < transVerts.Length; i++)
                {
                    Vector3 v = inVertices[i];
                    Vector4 v4 = Vector3.Transform(v, inTransform[0]);
                    transVerts[i] = new Vector3(v4.X, v4.Y, v4.Z);
                }
                
                clothMeshDesc = new ClothMeshDescription();
                clothMeshDesc.AllocateVertices<Vector3>(inVertices.SliceCount);
                // Integer division: 9 indices give 3 triangles.
                clothMeshDesc.AllocateTriangles<int>(inIndices.SliceCount / 3);
                
                clothMeshDesc.VertexCount = inVertices.SliceCount;
                clothMeshDesc.TriangleCount = inIndices.SliceCount / 3;
                
                clothMeshDesc.VerticesStream.SetData(Conv.SlimDXVector3sToPhysX(transVerts));
                clothMeshDesc.TriangleStream.SetData(inIndices.ToArray());
                // Clears the 16-bit index flag because the indices are passed as int values.
                clothMeshDesc.Flags = clothMeshDesc.Flags & ~MeshFlag.Indices16Bit;
                if (hasTear)
                {
                    clothMeshDesc.Flags = clothMeshDesc.Flags | (MeshFlag)ClothMeshFlag.Tearable;
                }

                // The cook writes into a memory stream, which is rewound so the core can read the
                // cooked mesh from its start.
                if (createClothMesh || clothMesh == null)
                {
                    if (clothMesh != null)
                    {
                        clothMesh.Dispose();
                        clothMesh = null;
                    }
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        Cooking.InitializeCooking();
                        Cooking.CookClothMesh(clothMeshDesc, stream);
                        Cooking.CloseCooking();
                        stream.Position = 0;
                        clothMesh = scene.phCore.CreateClothMesh(stream);
                    }
                }

                clothDesc = new ClothDescription();
                clothDesc.ClothMesh = clothMesh;
                clothDesc.Flags = flags;

                if (hasBending)
                {
                    // The pin is read directly here. The cached bendingStiffness only serves
                    // change detection in Evaluate.
                    clothDesc.BendingStiffness = inBendingStiffness[0];
                }

                if (hasTear)
                {
                    clothDesc.TearFactor = inTearFactor[0];
                }

                // Receive buffers sized to the full vertex and index counts, so the simulation can
                // return data for every input slice.
                clothDesc.MeshData.AllocatePositions<Vector3>(inVertices.SliceCount);
                clothDesc.MeshData.AllocateIndices<int>(inIndices.SliceCount);

                // Normals are negated, the same way WriteVertices negates the normals it puts in
                // the Direct3D buffer.
                if (inNormals.SliceCount > 0)
                {
                    clothDesc.MeshData.AllocateNormals<Vector3>(inNormals.SliceCount);
                    Vector3[] normals = new Vector3[inNormals.SliceCount];
                    for (int i = 0; i < normals.Length; i++)
                    {
                        Vector3 n = inNormals[i];
                        normals[i] = new Vector3(n.X * -1f, n.Y * -1f, n.Z * -1f);
                    }
                    clothDesc.MeshData.NormalsStream.SetData(normals);
                }
                
                clothDesc.MeshData.MaximumVertices = inVertices.SliceCount;
                clothDesc.MeshData.MaximumIndices = inIndices.SliceCount;
                clothDesc.MeshData.NumberOfVertices = inVertices.SliceCount;
                clothDesc.MeshData.NumberOfIndices = inIndices.SliceCount;

                    cloth = scene.phScene.CreateCloth(clothDesc);

                // Attaches to the first shape of each actor only; null slices and actors of a
                // released scene are skipped.
                foreach (PhActor actor in attachActors)
                {
                    if (actor != null && !actor.pActor.IsDisposed)
                    {
                        cloth.AttachToShape(actor.pActor.Shapes[0], ClothAttachmentFlag.None);
                    }
                }

            }
            catch (Exception e) {
                // A failure is logged and the finally block still marks the cloth as initialized,
                // so cloth may be null afterwards.
                scene.Log(LogType.Error, e.Message);
            }
            finally {
                isClothInit = true;
            }
        }

        /// <summary>
        /// Copies simulated positions into a locked buffer. Only the position at the start of each
        /// vertex is overwritten; other attributes keep what WriteVertices put there.
        /// </summary>
        private void UpdateVertices(DataStream vb){
            if (!isClothInit)
                return;
            if (clothMesh == null)
                return;

            if (cloth == null)
                return;

            int size = inVertices.SliceCount;
            int i = 0;
            // The stride adds sizes in declaration order: with normals and UVs it is 12 + 12 + 8 =
            // 32, so vertex 2 starts at byte 64.
            int vertSize = V3Len;
            if (hasNormals)
            {
                vertSize += V3Len;
            }
            if (hasTangents)
            {
                vertSize += V3Len;
            }
            if (hasBinorms)
            {
                vertSize += V3Len;
            }
            if (hasDiffuse)
            {
                vertSize += V4Len;
            }
            if (hasTexCo)
            {
                vertSize += V2Len;
            }

            for( int  j=0; j < size;j++)
            {
                // Assumes cloth vertex j matches input slice j, as both were built from the same
                // vertex spread.
                Vector3 pos = Conv.PhysXToSlimDxVector3(cloth.GetVertexPosition(j));
                int off = vertSize * j;
                vb.Position = off;
                vb.Write(pos);
            }
        }

        /// <summary>
        /// Writes interleaved vertices in the CreateDXMesh declaration order: position, normal,
        /// tangent, binormal, color, UV. A different order or set of attributes would misalign
        /// every vertex.
        /// </summary>
        private void WriteVertices(DataStream vb)
        {
            int faceCount = inIndices.SliceCount / 3;
            int size = inVertices.SliceCount;
            for (int i = 0; i < size; i++)
            {
                Vector3 pos = inVertices[i];
                // Uses the same first transform as CreatePh, so the first frame matches the cooked
                // cloth before any simulated positions come back.
                Vector4 tpos = Vector3.Transform(pos, inTransform[0]);
                pos.X = tpos.X;
                pos.Y = tpos.Y;
                pos.Z = tpos.Z;
                vb.Write(pos);
                if (hasNormals)
                {
                    Vector3 norm = inNormals[i];
                    norm *= -1f;
                    vb.Write(norm);
                }
                if (hasTangents)
                {
                    vb.Write(inTangents[i]);
                }
                if (hasBinorms)
                {
                    vb.Write(inBinorms[i]);
                }
                if (hasDiffuse)
                {
                    vb.Write(Conv.RGBAColorToVector4(inVertCols[i]));
                }
                if (hasTexCo)
                {
                    vb.Write(inTexCoords[i]);
                }
            }
        }
        #region Nehen

        /// <summary>
        /// Does nothing unless both vertices and indices are connected and non-empty, so mesh keeps
        /// its previous value.
        /// </summary>
        private void CreateDXMesh(Device dev)
        {
            hasVerts = inVertices.PluginIO.IsConnected && inVertices.SliceCount > 0;
            hasInds = inIndices.PluginIO.IsConnected && inIndices.SliceCount > 0;
            hasNormals = inNormals.PluginIO.IsConnected && inNormals.SliceCount == inVertices.SliceCount;
            hasTangents = inTangents.PluginIO.IsConnected && inTangents.SliceCount == inVertices.SliceCount;
            hasBinorms = inBinorms.PluginIO.IsConnected && inBinorms.SliceCount == inVertices.SliceCount;
            hasTexCo = inTexCoords.PluginIO.IsConnected && inTexCoords.SliceCount == inVertices.SliceCount;
            hasDiffuse = inVertCols.PluginIO.IsConnected && inVertCols.SliceCount == inVertices.SliceCount;
            if (hasVerts && hasInds)
            {
                IList<VertexElement> meshVertex = new List<VertexElement>();
                // Each attribute sits right after the last: position at 0, normal at 12, diffuse
                // at 24, UV at 40.
                short vOff = 0;
                meshVertex.Add(new VertexElement(0, vOff, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0));
                vOff += V3Len;
                if (hasNormals)
                {
                    meshVertex.Add(new VertexElement(0, vOff, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0));
                    vOff += V3Len;
                }
                if (hasTangents)
                {
                    meshVertex.Add(new VertexElement(0, vOff, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Tangent, 0));
                    vOff += V3Len;
                }
                if (hasBinorms)
                {
                    meshVertex.Add(new VertexElement(0, vOff, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Binormal, 0));
                    vOff += V3Len;
                }
                if (hasDiffuse)
                {
                    meshVertex.Add(new VertexElement(0, vOff, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Color, 0));
                    vOff += V4Len;
                }
                if (hasTexCo)
                {
                    meshVertex.Add(new VertexElement(0, vOff, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0));
                    vOff += V2Len;
                }

                if (scene != null) scene.Log(LogType.Message, "Update Mesh Data...");
                
                // The end marker closes the declaration array that the Mesh constructor expects.
                meshVertex.Add(VertexElement.VertexDeclarationEnd);
                meshVertDec = meshVertex.ToArray();

                int faceC = inIndices.SliceCount / 3;
                int vertC = inVertices.SliceCount;
                // 32-bit indices match the int index data. Dynamic suits the per-evaluation
                // locking in Evaluate.
                mesh = new Mesh(dev, faceC, vertC, MeshFlags.Use32Bit | MeshFlags.Dynamic, meshVertDec);

                // Discard is used because the whole vertex and index content is rewritten here.
                DataStream vb = mesh.LockVertexBuffer(LockFlags.Discard);
                DataStream ib = mesh.LockIndexBuffer(LockFlags.Discard);

                WriteVertices(vb);

                ib.WriteRange(inIndices.ToArray());


                mesh.UnlockVertexBuffer();
                mesh.UnlockIndexBuffer();
                // Forces fresh cooking so the cloth matches the vertex and index counts of the new
                // Direct3D mesh, once a scene is there to hold it.
                if (scene != null) CreatePh(true);

            }
        }

        #endregion Nehen

        /// <summary>
        /// Runs in a fixed order: attach actors, stiffness and tear, vertices, flags, resets, and
        /// finally the copy of simulated positions into the mesh. Reset can run several times in
        /// one call.
        /// </summary>
        public void Evaluate(int SpreadMax)
        {
            bool reset = false;
            // Changed actors detach every old actor still in a scene and attach the new list, then
            // force a reset.
            if (inAttachActors.SliceCount != attachActors.Length || !attachActors.SequenceEqual(inAttachActors))
            {
                // Only actors still alive in a scene are detached. Their first shape is the one
                // that was attached.
                foreach (PhActor pa in attachActors)
                {
                    if (cloth != null && pa != null && !pa.pActor.IsDisposed)
                    {
                        cloth.DetachFromShape(pa.pActor.Shapes[0]);
                        reset = true;
                    }
                }
                attachActors = new PhActor[inAttachActors.SliceCount];
                for (int i = 0; i < inAttachActors.SliceCount; i++)
                {
                    attachActors[i] = inAttachActors[i];
                }
                // Attaching now needs a live cloth. Otherwise the loop in CreatePh attaches the
                // stored list when the cloth is built.
                if (isClothInit)
                {
                    if (cloth != null)
                    {
                        foreach (PhActor pa in attachActors)
                        {
                            if (pa != null)
                            {
                                cloth.AttachToShape(pa.pActor.Shapes[0], ClothAttachmentFlag.None);
                                reset = true;
                            }
                        }
                    }
                }
            }
            // Any change, even a tiny float difference, rebuilds the cloth. CreatePh reads the new
            // value from the pin.
            if (inBendingStiffness[0] != bendingStiffness)
            {
                bendingStiffness = inBendingStiffness[0];
                reset = true;
            }
            if (inTearFactor[0] != tearFactor)
            {
                tearFactor = inTearFactor[0];
                reset = true;
            }

            // Reacts only while a scene is set. An empty vertex spread releases the cloth and its
            // description and clears isClothInit, so UpdateVertices skips. After that Reinitialize
            // is called.
            if (inVertices.IsChanged)
            {
                if (scene != null)
                {
                    scene.Log(LogType.Message, "Vert Changed");
                    if (inVertices.SliceCount == 0)
                    {
                        if (cloth != null)
                        {
                            cloth.Dispose();
                            cloth = null;
                        }
                        if (clothMeshDesc != null)
                        {
                            clothMeshDesc.Dispose();
                            clothMeshDesc = null;
                        }
                        isClothInit = false;
                    }

                    Reinitialize();
                }

            }

            bool reinitCloth = false;
            // A change in count or in any slice marks the flags as changed.
            if (inClothFlag.SliceCount != clothFlags.Count)
            {
                reinitCloth = true;
            }
            else
            {
                foreach (ClothFlag cf in inClothFlag.ToArray())
                {
                    for (int i = 0; i < inClothFlag.SliceCount; i++)
                    {
                        if (clothFlags[i] != inClothFlag[i])
                        {
                            reinitCloth = true;
                            break;
                        }
                    }
                }
            }


            if (reinitCloth)
            {
                // The cache is refreshed before Reset because CreatePh builds the cloth flags from
                // clothFlags.
                clothFlags.Clear();
                for (int i = 0; i < inClothFlag.SliceCount; i++)
                {
                    clothFlags.Add(inClothFlag[i]);
                }
                if (isClothInit)
                {
                    Reset();
                }
            }

            if (pInTransCount != inTransform.SliceCount)
            {
                pInTransCount = inTransform.SliceCount;
            }

            if (reset)
            {
                Reset();
            }


            // The Reset bang rebuilds on request, even with no input change.
            if (inReset[0])
            {
                Reset();
            }

            // LockFlags.None keeps the buffer content, since UpdateVertices overwrites only
            // positions.
            if (isClothInit)
            {
                if (mesh != null)
                {
                    if (!mesh.Disposed)
                    {
                        DataStream vb = mesh.LockVertexBuffer(LockFlags.None);
                        UpdateVertices(vb);
                        vb.Close();
                        mesh.UnlockVertexBuffer();
                    }
                }
            }
        }

        /// <summary>
        /// Called by the base with a device. Returns the field, which stays null until vertices and
        /// indices allow a mesh.
        /// </summary>
        protected override Mesh CreateMesh(Device device)
        {
            CreateDXMesh(device);
            return mesh;
        }
        
        /// <summary>
        /// Left empty because positions are written during Evaluate.
        /// </summary>
        protected override void UpdateMesh(Mesh mesh)
        {
        }

        /// <summary>
        /// Unregisters from the scene and forgets it, then disposes every actor in phActors, taking
        /// each from the front.
        /// </summary>
        void inScene_Disconnected(object sender, PinConnectionEventArgs args)
        {
            isClothInit = false;
            if (scene != null) scene.Cloths.Remove(this);
            scene = null;
            while (phActors.Count > 0)
            {
                    GalreNia.PhysX.Actor actor = phActors[0];
                    phActors.RemoveAt(0);
                    actor.Dispose();
            }
        }

        /// <summary>
        /// Compares the whole Transform spread with the cache, so repeated identical values do not
        /// rebuild. A real change refreshes the cache and, once initialized, rebuilds through
        /// Reset.
        /// </summary>
        void inTransform_Updated(object sender, EventArgs args)
        {
            bool isTransformed = false;
            if (inTransform.SliceCount != inTransformMats.Count)
            {
                isTransformed = true;
            }
            else
            {
                for (int i = 0; i < inTransform.SliceCount; i++)
                {
                    if (!inTransformMats[i].Equals(inTransform[i]))
                    {
                        isTransformed = true;
                        break;
                    }
                }
            }
            if (isTransformed)
            {
                inTransformMats.Clear();
                for (int i = 0; i < inTransform.SliceCount; i++)
                {
                    inTransformMats.Add(inTransform[i]);
                }
                if (isClothInit)
                    Reset();
            }
        }

        /// <summary>
        /// Only clears the scene. The scene object is taken later, in inScene_Updated.
        /// </summary>
        private void OnInSceneConnected(object sender, PinConnectionEventArgs e)
        {
            scene = null;
        }

        /// <summary>
        /// Registers only when no scene is held, so a later different scene is ignored until a
        /// disconnect clears the field.
        /// </summary>
        void inScene_Updated(object sender, EventArgs args)
        {
            if (inScene[0] != null)
            {
                if (scene == null)
                {
                    scene = inScene[0];
                    scene.Cloths.Add(this);
                }
            }
        }
    }
}
