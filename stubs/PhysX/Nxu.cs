// Stand-in for the NXU stream library of the PhysX SDK 2.8: a collection keeps what is added to it (parameters, the
// core, scenes with their actors, bodies and shapes, meshes, group flags and the other objects with their user
// properties and ids); it is saved to a file in the stand-in's own plain form for each file type (lines of tab-separated
// fields, a backslash escaping tabs, line breaks and itself in a field, written as binary strings or as XML records),
// loaded back, and instantiated into a new or a given scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using NXU;

internal class CollectionScene
{
    public string Name, UserProperties;
    public NxVec3 Gravity;
    public bool GroundPlane;
    public List<Tuple<string, string, ActorState>> Actors = new List<Tuple<string, string, ActorState>>();
}

internal class CollectionState
{
    public Dictionary<uint, float> Parameters = new Dictionary<uint, float>();
    public bool HasCore;
    public List<CollectionScene> Scenes = new List<CollectionScene>();
    public CollectionScene Current;
    public List<string[]> Records = new List<string[]>();
    public List<IntPtr> Strings = new List<IntPtr>();

    public CollectionScene CurrentScene()
    {
        if (Current == null)
            Scenes.Add(Current = new CollectionScene { Name = "Scene" + Scenes.Count });
        return Current;
    }

    /// <summary>
    /// A copy of the actor as it is now, with its shapes and their meshes.
    /// </summary>
    public static ActorState Snapshot(ActorState a)
    {
        ActorState copy = new ActorState { Dynamic = a.Dynamic, Mass = a.Mass, Flags = a.Flags, BodyFlags = a.BodyFlags, Pose = a.Pose, Velocity = a.Velocity, AngularVelocity = a.AngularVelocity };
        foreach (ShapeState s in a.Shapes)
            copy.Shapes.Add(new ShapeState { Type = s.Type, Flags = s.Flags, LocalPose = s.LocalPose, Mesh = s.Mesh,
                Radius = s.Radius, SuspensionTravel = s.SuspensionTravel, MotorTorque = s.MotorTorque, BrakeTorque = s.BrakeTorque });
        return copy;
    }

    public void AddScene(SceneState scene, string userProperties, string id, bool entire)
    {
        Scenes.Add(Current = new CollectionScene { Name = id ?? "Scene" + Scenes.Count, UserProperties = userProperties, Gravity = scene.Gravity, GroundPlane = scene.GroundPlane });
        if (entire)
            foreach (ActorState a in scene.Actors)
                Current.Actors.Add(Tuple.Create((string)null, (string)null, Snapshot(a)));
    }

    static string F(float v) { return v.ToString("R", CultureInfo.InvariantCulture); }
    static float F(string v) { return float.Parse(v, CultureInfo.InvariantCulture); }
    static string Floats(IEnumerable<float> v) { return string.Join(" ", v.Select(F)); }
    static float[] Floats(string v) { return v.Length == 0 ? new float[0] : v.Split(' ').Select(F).ToArray(); }
    static string Pose(NxMat34 m) { return Floats(new[] { m.m11, m.m12, m.m13, m.m21, m.m22, m.m23, m.m31, m.m32, m.m33, m.t.x, m.t.y, m.t.z }); }
    static NxMat34 Pose(string v)
    {
        float[] f = Floats(v);
        return new NxMat34 { m11 = f[0], m12 = f[1], m13 = f[2], m21 = f[3], m22 = f[4], m23 = f[5], m31 = f[6], m32 = f[7], m33 = f[8], t = new NxVec3 { x = f[9], y = f[10], z = f[11] } };
    }
    static string Vec(NxVec3 v) { return Floats(new[] { v.x, v.y, v.z }); }
    static NxVec3 Vec(string v) { float[] f = Floats(v); return new NxVec3 { x = f[0], y = f[1], z = f[2] }; }

    public const string Null = "\u2400";

    public static string Escape(string v) { return v.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"); }

    /// <summary>
    /// The collection as records of fields; a null string is written as Null.
    /// </summary>
    public List<string[]> ToRecords()
    {
        List<string[]> lines = new List<string[]>();
        foreach (KeyValuePair<uint, float> p in Parameters)
            lines.Add(new[] { "parameter", p.Key.ToString(), F(p.Value) });
        if (HasCore)
            lines.Add(new[] { "core" });
        foreach (CollectionScene scene in Scenes)
        {
            lines.Add(new[] { "scene", scene.Name, scene.UserProperties ?? Null, Vec(scene.Gravity), scene.GroundPlane ? "1" : "0" });
            foreach (Tuple<string, string, ActorState> actor in scene.Actors)
            {
                ActorState a = actor.Item3;
                lines.Add(new[] { "actor", actor.Item1 ?? Null, actor.Item2 ?? Null, a.Dynamic ? "1" : "0", F(a.Mass), a.Flags.ToString(), a.BodyFlags.ToString(), Pose(a.Pose), Vec(a.Velocity), Vec(a.AngularVelocity) });
                foreach (ShapeState s in a.Shapes)
                    lines.Add(new[] { "shape", ((int)s.Type).ToString(), s.Flags.ToString(), Pose(s.LocalPose), Floats(s.Mesh.Points), string.Join(" ", s.Mesh.Triangles),
                        Floats(new[] { s.Radius, s.SuspensionTravel, s.MotorTorque, s.BrakeTorque }) });
            }
        }
        lines.AddRange(Records);
        return lines;
    }

    public static CollectionState FromRecords(IEnumerable<string[]> lines)
    {
        CollectionState c = new CollectionState();
        ActorState actor = null;
        foreach (string[] l in lines)
        {
            Func<int, string> s = i => l[i] == Null ? null : l[i];
            switch (l[0])
            {
                case "parameter": c.Parameters[uint.Parse(l[1])] = F(l[2]); break;
                case "core": c.HasCore = true; break;
                case "scene": c.Scenes.Add(c.Current = new CollectionScene { Name = l[1], UserProperties = s(2), Gravity = Vec(l[3]), GroundPlane = l[4] == "1" }); break;
                case "actor":
                    actor = new ActorState { Dynamic = l[3] == "1", Mass = F(l[4]), Flags = uint.Parse(l[5]), BodyFlags = uint.Parse(l[6]), Pose = Pose(l[7]), Velocity = Vec(l[8]), AngularVelocity = Vec(l[9]) };
                    c.Current.Actors.Add(Tuple.Create(s(1), s(2), actor));
                    break;
                case "shape":
                    float[] wheel = Floats(l[6]);
                    actor.Shapes.Add(new ShapeState { Type = (NxShapeType)int.Parse(l[1]), Flags = uint.Parse(l[2]), LocalPose = Pose(l[3]),
                        Mesh = new MeshState { Points = Floats(l[4]), Triangles = l[5].Length == 0 ? new int[0] : l[5].Split(' ').Select(int.Parse).ToArray() },
                        Radius = wheel[0], SuspensionTravel = wheel[1], MotorTorque = wheel[2], BrakeTorque = wheel[3] });
                    break;
                default: c.Records.Add(l); break;
            }
        }
        c.Current = null;
        return c;
    }
}

public static unsafe class NxuStream
{
    private const string Magic = "NXU stand-in collection";
    private static NxuErrorCallback errorReport;

    internal static void Error(string message)
    {
        if (errorReport != null)
            errorReport(true, message);
    }

    public static NxuErrorReport* NxuErrorReport_New(NxuErrorCallback onError) { return Heap.New<NxuErrorReport>(onError); }
    public static void NxuStream_SetUserErrorReport(NxuErrorReport* report) { errorReport = report == null ? null : Heap.State<NxuErrorCallback>(report); }

    internal static string String(sbyte* s) { return s == null ? null : new string(s); }

    /// <summary>
    /// saveDefaults and saveCookedData are ignored in this stub, so each save writes the same
    /// records. In NXU they decide whether default values and cooked mesh data are written.
    /// </summary>
    public static bool NxuStream_SaveCollection(NxuPhysicsCollection* collection, sbyte* path, NXU_FileType type, bool saveDefaults, bool saveCookedData)
    {
        return Save(Heap.State<CollectionState>(collection), String(path), type);
    }

    private static bool Save(CollectionState collection, string path, NXU_FileType type)
    {
        try
        {
            using (FileStream file = File.Create(path))
            {
                if (type == NXU_FileType.FT_BINARY)
                {
                    BinaryWriter writer = new BinaryWriter(file);
                    writer.Write(Magic);
                    foreach (string[] record in collection.ToRecords())
                        writer.Write(string.Join("\t", record.Select(CollectionState.Escape)));
                    writer.Flush();
                }
                else
                    using (XmlWriter writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
                    {
                        writer.WriteStartElement(type == NXU_FileType.FT_XML ? "NXUSTREAM" : "COLLADA");
                        writer.WriteAttributeString("source", Magic);
                        foreach (string[] record in collection.ToRecords())
                            writer.WriteElementString("record", string.Join("\t", record.Select(CollectionState.Escape)));
                        writer.WriteEndElement();
                    }
            }
            return true;
        }
        catch (Exception e)
        {
            Error("NXU: could not save " + path + ": " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Reads a collection saved as type; a file of another type or of no collection gives null.
    /// </summary>
    public static NxuPhysicsCollection* NxuStream_LoadCollection(sbyte* file, NXU_FileType type, int userData, int flags)
    {
        string path = String(file);
        List<string[]> records = new List<string[]>();
        try
        {
            using (FileStream stream = File.OpenRead(path))
            {
                if (type == NXU_FileType.FT_BINARY)
                {
                    BinaryReader reader = new BinaryReader(stream);
                    if (reader.ReadString() != Magic)
                        throw new InvalidDataException("not a binary collection");
                    while (stream.Position < stream.Length)
                        records.Add(reader.ReadString().Split('\t').Select(Regex.Unescape).ToArray());
                }
                else
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(stream);
                    if (xml.DocumentElement.Name != (type == NXU_FileType.FT_XML ? "NXUSTREAM" : "COLLADA") || xml.DocumentElement.GetAttribute("source") != Magic)
                        throw new InvalidDataException("not a collection of this type");
                    foreach (XmlNode record in xml.DocumentElement.ChildNodes)
                        records.Add(record.InnerText.Split('\t').Select(Regex.Unescape).ToArray());
                }
            }
            return Heap.New<NxuPhysicsCollection>(CollectionState.FromRecords(records));
        }
        catch (Exception e)
        {
            Error("NXU: could not load " + path + ": " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// userData and flags are ignored here. Only the scene's settings and its actors with their
    /// shapes are taken, whereas NXU also extracts the scene's joints, materials and other objects.
    /// </summary>
    public static NxuPhysicsCollection* NxuStream_ExtractCollectionFromScene(NxScene* scene, int userData, int flags)
    {
        CollectionState collection = new CollectionState();
        collection.AddScene(Heap.State<SceneState>(scene), null, null, true);
        return Heap.New<NxuPhysicsCollection>(collection);
    }

    /// <summary>
    /// Saves every scene of the SDK, with its actors.
    /// </summary>
    public static bool NxuStream_CoreDump(NxPhysicsSDK* physicsSDK, sbyte* file, NXU_FileType type)
    {
        SdkState sdk = Heap.State<SdkState>(physicsSDK);
        // Only the SDK's parameters and its scenes, with their actors and shapes, are saved. NXU's
        // core dump also writes the SDK's materials, meshes, joints and its other objects.
        CollectionState collection = new CollectionState { HasCore = true };
        foreach (KeyValuePair<int, float> p in sdk.Parameters)
            collection.Parameters[(uint)p.Key] = p.Value;
        foreach (SceneState scene in sdk.Scenes)
            collection.AddScene(scene, null, null, true);
        return Save(collection, String(file), type);
    }
}

public static unsafe partial class NativeMethods
{
    private static CollectionState Collection(NxuPhysicsCollection* c) { return Heap.State<CollectionState>(c); }

    private static bool Record(NxuPhysicsCollection* c, string kind, void* item, sbyte* userProperties, sbyte* id)
    {
        if (item == null)
            return false;
        Collection(c).Records.Add(new[] { kind, NxuStream.String(id) ?? CollectionState.Null, NxuStream.String(userProperties) ?? CollectionState.Null });
        return true;
    }

    private static sbyte* Keep(CollectionState c, string s)
    {
        if (s == null)
            return null;
        IntPtr p = Marshal.StringToHGlobalAnsi(s);
        c.Strings.Add(p);
        return (sbyte*)p;
    }

    public static bool NxuNxuPhysicsCollectionaddParameter(NxuPhysicsCollection* c, uint parameter, float value) { Collection(c).Parameters[parameter] = value; return true; }
    public static bool NxuNxuPhysicsCollectionaddCore(NxuPhysicsCollection* c, NxPhysicsSDK* sdk) { Heap.State<SdkState>(sdk); return Collection(c).HasCore = true; }

    public static bool NxuNxuPhysicsCollectionaddScene(NxuPhysicsCollection* c, NxScene* scene, sbyte* userProperties, sbyte* id)
    {
        Collection(c).AddScene(Heap.State<SceneState>(scene), NxuStream.String(userProperties), NxuStream.String(id), false);
        return true;
    }

    public static bool NxuNxuPhysicsCollectionaddEntireScene(NxuPhysicsCollection* c, NxScene* scene, sbyte* userProperties, sbyte* id, void* notify)
    {
        Collection(c).AddScene(Heap.State<SceneState>(scene), NxuStream.String(userProperties), NxuStream.String(id), true);
        return true;
    }

    /// <summary>
    /// Adds the actor to the scene last added, or to a new one.
    /// </summary>
    public static bool NxuNxuPhysicsCollectionaddActor(NxuPhysicsCollection* c, NxActor* actor, sbyte* userProperties, sbyte* id)
    {
        CollectionState collection = Collection(c);
        collection.CurrentScene().Actors.Add(Tuple.Create(NxuStream.String(id), NxuStream.String(userProperties), CollectionState.Snapshot(Heap.State<ActorState>(actor))));
        return true;
    }

    /// <summary>
    /// Each of these adds only a record of its kind, id and user properties, not the object's
    /// description, which NXU stores. Instantiating such a collection here therefore recreates none
    /// of these objects.
    /// </summary>
    public static bool NxuNxuPhysicsCollectionaddJoint(NxuPhysicsCollection* c, NxJoint* joint, sbyte* userProperties, sbyte* id) { return Record(c, "joint", joint, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddCloth(NxuPhysicsCollection* c, NxCloth* cloth, sbyte* userProperties, sbyte* id) { return Record(c, "cloth", cloth, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddSoftBody(NxuPhysicsCollection* c, NxSoftBody* softBody, sbyte* userProperties, sbyte* id) { return Record(c, "softbody", softBody, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddFluid(NxuPhysicsCollection* c, NxFluid* fluid, sbyte* userProperties, sbyte* id) { return Record(c, "fluid", fluid, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddMaterial(NxuPhysicsCollection* c, NxMaterial* material, sbyte* userProperties, sbyte* id) { return Record(c, "material", material, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddConvexMesh(NxuPhysicsCollection* c, NxConvexMesh* mesh, sbyte* userProperties, sbyte* id) { return Record(c, "convexmesh", mesh, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddTriangleMesh(NxuPhysicsCollection* c, NxTriangleMesh* mesh, sbyte* userProperties, sbyte* id) { return Record(c, "trianglemesh", mesh, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddHeightField(NxuPhysicsCollection* c, NxHeightField* field, sbyte* userProperties, sbyte* id) { return Record(c, "heightfield", field, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddCCDSkeleton(NxuPhysicsCollection* c, NxCCDSkeleton* skeleton, sbyte* userProperties, sbyte* id) { return Record(c, "ccdskeleton", skeleton, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddForceField(NxuPhysicsCollection* c, NxForceField* field, sbyte* userProperties, sbyte* id) { return Record(c, "forcefield", field, userProperties, id); }
    public static bool NxuNxuPhysicsCollectionaddCompartment(NxuPhysicsCollection* c, NxCompartment* compartment, sbyte* id) { return Record(c, "compartment", compartment, null, id); }
    public static bool NxuNxuPhysicsCollectionaddClothMesh(NxuPhysicsCollection* c, NxClothMesh* mesh, sbyte* id) { return Record(c, "clothmesh", mesh, null, id); }
    public static bool NxuNxuPhysicsCollectionaddSoftBodyMesh(NxuPhysicsCollection* c, NxSoftBodyMesh* mesh, sbyte* id) { return Record(c, "softbodymesh", mesh, null, id); }

    public static bool NxuNxuPhysicsCollectionaddGroupCollisionFlag(NxuPhysicsCollection* c, uint group1, uint group2, bool enabled)
    {
        Collection(c).Records.Add(new[] { "groupcollision", group1.ToString(), group2.ToString(), enabled ? "1" : "0" });
        return true;
    }

    public static bool NxuNxuPhysicsCollectionaddActorGroupFlag(NxuPhysicsCollection* c, uint group1, uint group2, uint flags)
    {
        Collection(c).Records.Add(new[] { "actorgroup", group1.ToString(), group2.ToString(), flags.ToString() });
        return true;
    }

    /// <summary>
    /// Ends the scene that actors are added to; false when none was open.
    /// </summary>
    public static bool NxuNxuPhysicsCollectioncloseCurrentSceneInstance(NxuPhysicsCollection* c)
    {
        CollectionState collection = Collection(c);
        bool open = collection.Current != null;
        collection.Current = null;
        return open;
    }

    // Each scene of the collection is instantiated as one scene instance of the same name.
    public static sbyte* NxuNxuPhysicsCollectiongetSceneName(NxuPhysicsCollection* c, uint index)
    {
        CollectionState collection = Collection(c);
        return index < collection.Scenes.Count ? Keep(collection, collection.Scenes[(int)index].Name) : null;
    }

    public static uint NxuNxuPhysicsCollectiongetSceneCount(NxuPhysicsCollection* c) { return (uint)Collection(c).Scenes.Count; }
    public static uint NxuNxuPhysicsCollectiongetSceneInstanceCount(NxuPhysicsCollection* c) { return (uint)Collection(c).Scenes.Count; }
    public static sbyte* NxuNxuPhysicsCollectiongetSceneInstanceName(NxuPhysicsCollection* c, uint index) { return NxuNxuPhysicsCollectiongetSceneName(c, index); }
    public static sbyte* NxuNxuPhysicsCollectiongetSceneInstanceSceneName(NxuPhysicsCollection* c, uint index) { return NxuNxuPhysicsCollectiongetSceneName(c, index); }

    /// <summary>
    /// Creates the collection's actors in scene, or each of its scenes in the SDK; a root pose moves them all.
    /// </summary>
    public static bool NxuNxuPhysicsCollectioninstantiateCollection(NxuPhysicsCollection* c, NxPhysicsSDK* physicsSDK, NxScene* scene, NxMat34* rootNode, InternalUserNotify* notify)
    {
        // notify is ignored in this stub, so no user notification fires as objects are created,
        // unlike NXU. Only scenes and actors are instantiated; the records of joints, meshes,
        // materials and group flags are not.
        CollectionState collection = Collection(c);
        SdkState sdk = Heap.State<SdkState>(physicsSDK);
        foreach (CollectionScene s in collection.Scenes)
        {
            SceneState target = Heap.State<SceneState>(scene != null ? scene : CreateScene(sdk, s.Gravity, s.GroundPlane));
            foreach (Tuple<string, string, ActorState> actor in s.Actors)
            {
                ActorState a = CollectionState.Snapshot(actor.Item3);
                if (rootNode != null)
                {
                    NxVec3 t = ActorState.Apply(*rootNode, a.Pose.t.x, a.Pose.t.y, a.Pose.t.z);
                    a.Pose = Multiply(a.Pose, *rootNode);
                    a.Pose.t = t;
                }
                AddActor(target, a);
            }
        }
        return true;
    }

    private static NxMat34 Multiply(NxMat34 a, NxMat34 b)
    {
        NxVec3 r1 = ActorState.Apply(b, a.m11, a.m12, a.m13), r2 = ActorState.Apply(b, a.m21, a.m22, a.m23), r3 = ActorState.Apply(b, a.m31, a.m32, a.m33);
        NxVec3 t = b.t;
        return new NxMat34 { m11 = r1.x - t.x, m12 = r1.y - t.y, m13 = r1.z - t.z, m21 = r2.x - t.x, m22 = r2.y - t.y, m23 = r2.z - t.z, m31 = r3.x - t.x, m32 = r3.y - t.y, m33 = r3.z - t.z };
    }

    /// <summary>
    /// These settings are only stored, and nothing in this stub reads them, whereas NXU acts on
    /// them.
    /// </summary>
    private static bool useClothActiveState, useSoftBodyActiveState, autoGenerateCCDSkeletons, processorEndian, endianSave;
    private static float autoGenerateShrink;
    private static uint autoGenerateMaxVertices;

    /// <summary>
    /// The body is empty in this stub, so nothing is freed, unlike NXU, which releases the memory
    /// it keeps between calls.
    /// </summary>
    public static void NxuNxuPhysicsCollectionreleasePersistentMemory() { }
    public static void NxuNxuPhysicsCollectionsetUseClothActiveState(bool state) { useClothActiveState = state; }
    public static void NxuNxuPhysicsCollectionsetUseSoftBodyActiveState(bool state) { useSoftBodyActiveState = state; }

    public static void NxuNxuPhysicsCollectionsetAutoGenerateCCDSkeletons(bool state, float shrink, uint maxV)
    {
        autoGenerateCCDSkeletons = state;
        autoGenerateShrink = shrink;
        autoGenerateMaxVertices = maxV;
    }

    /// <summary>
    /// One skeleton for each shape of the collection's actors that has points.
    /// </summary>
    public static uint NxuNxuPhysicsCollectioncreateCCDSkeletons(NxuPhysicsCollection* c, float shrink, uint maxV)
    {
        // No skeleton is created, and shrink and maxV are ignored. The stub only counts the shapes
        // that have points, whereas NXU builds a skeleton for each and returns how many it built.
        return (uint)Collection(c).Scenes.SelectMany(s => s.Actors).SelectMany(a => a.Item3.Shapes).Count(s => s.Mesh.Points.Length > 0);
    }

    public static bool NxuNxuPhysicsCollectionautoGenerateCCDSkeletons(NxActor* actor, float shrink, uint maxV)
    {
        // Nothing is generated here; shrink and maxV are ignored, and the result only tells
        // whether the actor has a shape with points.
        return Heap.State<ActorState>(actor).Shapes.Any(s => s.Mesh.Points.Length > 0);
    }

    /// <summary>
    /// The value of key in "key=value" pairs separated by commas, semicolons or white space; null when it is not there.
    /// </summary>
    public static sbyte* NxuNxuPhysicsCollection_getKeyValue(sbyte* userProperties, sbyte* key)
    {
        string k = NxuStream.String(key);
        foreach (string pair in (NxuStream.String(userProperties) ?? "").Split(new[] { ',', ';', ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0 && pair.Substring(0, eq) == k)
                return (sbyte*)Marshal.StringToHGlobalAnsi(pair.Substring(eq + 1));
        }
        return null;
    }

    public static void NxuNxuPhysicsCollectionsetEndianMode(bool processor, bool save)
    {
        processorEndian = processor;
        endianSave = save;
    }

    public static void NxuNxuPhysicsCollectionrelease(NxuPhysicsCollection* c, uint releaseObjects)
    {
        foreach (IntPtr p in Collection(c).Strings)
            Marshal.FreeHGlobal(p);
        Heap.Delete(c);
    }
}
