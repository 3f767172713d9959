// Stand-in for the native PhysX SDK 2.8 and its cooking library: the flat calls GalreNia.PhysX makes, each doing
// its work on the state the stand-in keeps behind the pointers.
using System;
using System.IO;
using System.Runtime.InteropServices;

public static unsafe partial class NativeMethods
{
    public static void delete(void* p) { Heap.Delete(p); }

    // Descriptions ---------------------------------------------------------------------------------------------

    public static NxPhysicsSDKDesc* NxPhysicsSDKDesc_New() { return Heap.New<NxPhysicsSDKDesc>(null); }
    public static void NxPhysicsSDKDesc_Delete(NxPhysicsSDKDesc* desc) { Heap.Delete(desc); }
    /// <summary>
    /// Only the page size is reset, to zero; PhysX's setToDefault gives every field of the
    /// description its default.
    /// </summary>
    public static void NxPhysicsSDKDesc_SetToDefault(NxPhysicsSDKDesc* desc) { desc->HardwarePageSize = 0; }

    /// <summary>
    /// The page size is zero or a power of two.
    /// </summary>
    public static bool NxPhysicsSDKDesc_IsValid(NxPhysicsSDKDesc* desc)
    {
        return desc->HardwarePageSize >= 0 && (desc->HardwarePageSize & (desc->HardwarePageSize - 1)) == 0;
    }

    public static NxHeightFieldDesc* NxHeightFieldDesc_New() { return Heap.New<NxHeightFieldDesc>(null); }
    public static void NxHeightFieldDesc_Delete(NxHeightFieldDesc* desc) { Heap.Delete(desc); }
    public static void NxHeightFieldDesc_SetToDefault(NxHeightFieldDesc* desc) { *desc = new NxHeightFieldDesc(); }
    /// <summary>
    /// Only the row count is checked; PhysX also requires at least two columns, among its other
    /// checks.
    /// </summary>
    public static bool NxHeightFieldDesc_IsValid(NxHeightFieldDesc* desc) { return desc->NumberOfRows >= 2; }

    public static void NxuPhysicsCollection_NxuNxMaterialDescNxMaterialDesc(NxMaterialDesc* desc) { *desc = new NxMaterialDesc(); }

    public static bool NxuPhysicsCollection_NxuNxMaterialDescisValid(NxMaterialDesc* desc)
    {
        return desc->dynamicFriction >= 0 && desc->staticFriction >= 0 && desc->restitution >= 0 && desc->restitution <= 1;
    }

    public static void NxuPhysicsCollection_NxuNxMotorDescAssign(NxMotorDesc* desc, float velTarget, float maxForce, int freeSpin)
    {
        desc->velTarget = velTarget;
        desc->maxForce = maxForce;
        desc->freeSpin = freeSpin;
    }

    public static NxSceneDesc* NxSceneDesc_New() { return Heap.New<NxSceneDesc>(null); }
    public static NxBodyDesc* NxBodyDesc_New() { return Heap.New<NxBodyDesc>(null); }
    public static NxTriangleMeshDesc* NxTriangleMeshDesc_New() { return Heap.New<NxTriangleMeshDesc>(null); }
    public static NxConvexMeshDesc* NxConvexMeshDesc_New() { return Heap.New<NxConvexMeshDesc>(null); }
    public static NxClothMeshDesc* NxClothMeshDesc_New() { return Heap.New<NxClothMeshDesc>(null); }
    public static NxClothDesc* NxClothDesc_New() { return Heap.New<NxClothDesc>(null); }
    public static NxFluidDesc* NxFluidDesc_New() { return Heap.New<NxFluidDesc>(null); }

    public static NxActorDesc* NxActorDesc_New()
    {
        NxActorDesc* desc = Heap.New<NxActorDesc>(new System.Collections.Generic.List<IntPtr>());
        desc->globalPose.m11 = desc->globalPose.m22 = desc->globalPose.m33 = 1;
        return desc;
    }

    public static void NxActorDesc_pushShape(NxActorDesc* desc, NxShapeDesc* shape)
    {
        Heap.State<System.Collections.Generic.List<IntPtr>>(desc).Add((IntPtr)shape);
    }

    public static NxTriangleMeshShapeDesc* NxTriangleMeshShapeDesc_New() { return (NxTriangleMeshShapeDesc*)NewShapeDesc<NxTriangleMeshShapeDesc>(NxShapeType.TriangleMesh); }
    public static NxConvexShapeDesc* NxConvexShapeDesc_New() { return (NxConvexShapeDesc*)NewShapeDesc<NxConvexShapeDesc>(NxShapeType.Convex); }
    public static NxWheelShapeDesc* NxWheelShapeDesc_New() { return (NxWheelShapeDesc*)NewShapeDesc<NxWheelShapeDesc>(NxShapeType.Wheel); }

    private static NxShapeDesc* NewShapeDesc<T>(NxShapeType type) where T : unmanaged
    {
        NxShapeDesc* desc = (NxShapeDesc*)Heap.New<T>(null);
        desc->type = type;
        desc->localPose.m11 = desc->localPose.m22 = desc->localPose.m33 = 1;
        return desc;
    }

    /// <summary>
    /// Any live description passes here; PhysX checks the joint's fields, such as its actors and
    /// local axes.
    /// </summary>
    public static bool NxJointDesc_isValid(NxJointDesc* desc) { Heap.State<object>(desc); return true; }

    // SDK -------------------------------------------------------------------------------------------------------

    public static NxUserOutputStream* NxUserOutputStream_New(NxReportErrorCallback reportError)
    {
        return Heap.New<NxUserOutputStream>(new OutputState { ReportError = reportError });
    }

    public static NxPhysicsSDK* NxCreatePhysicsSDK(NxPhysicsSDKDesc* desc, NxUserOutputStream* outputStream)
    {
        SdkState sdk = new SdkState();
        if (outputStream != null)
            sdk.Output = Heap.State<OutputState>(outputStream);
        if (!NxPhysicsSDKDesc_IsValid(desc))
        {
            sdk.Error("NxCreatePhysicsSDK: the SDK description is not valid");
            return null;
        }
        sdk.Foundation = Heap.New<NxFoundationSDK>(sdk);
        sdk.RemoteDebugger = Heap.New<NxRemoteDebugger>(new RemoteDebuggerState());
        return Heap.New<NxPhysicsSDK>(sdk);
    }

    public static void NxReleasePhysicsSDK(NxPhysicsSDK* physicsSDK)
    {
        SdkState sdk = Heap.State<SdkState>(physicsSDK);
        Heap.Delete(sdk.RemoteDebugger);
        Heap.Delete(sdk.Foundation);
        Heap.Delete(physicsSDK);
    }

    public static NxFoundationSDK* NxPhysicsSDK_getFoundationSDK(NxPhysicsSDK* physicsSDK)
    {
        return Heap.State<SdkState>(physicsSDK).Foundation;
    }

    public static NxRemoteDebugger* NxFoundationSDK_getRemoteDebugger(NxFoundationSDK* foundation)
    {
        return Heap.State<SdkState>(foundation).RemoteDebugger;
    }

    /// <summary>
    /// Keeps the host and port asked for; no visual debugger is contacted.
    /// </summary>
    public static void NxRemoteDebugger_connect(NxRemoteDebugger* debugger, string host, int port)
    {
        RemoteDebuggerState state = Heap.State<RemoteDebuggerState>(debugger);
        state.Host = host;
        state.Port = port;
    }

    /// <summary>
    /// No PhysX hardware is present.
    /// </summary>
    public static int NxPhysicsSDK_getHWVersion(NxPhysicsSDK* physicsSDK) { Heap.State<SdkState>(physicsSDK); return 0; }

    public static void NxPhysicsSDK_setParameter(NxPhysicsSDK* physicsSDK, int parameter, float value)
    {
        Heap.State<SdkState>(physicsSDK).Parameters[parameter] = value;
    }

    public static NxScene* NxPhysicsSDK_createScene(NxPhysicsSDK* physicsSDK, NxSceneDesc* desc)
    {
        return CreateScene(Heap.State<SdkState>(physicsSDK), desc->gravity, desc->groundPlane != 0);
    }

    internal static NxScene* CreateScene(SdkState sdk, NxVec3 gravity, bool groundPlane)
    {
        SceneState scene = new SceneState { Sdk = sdk, Gravity = gravity, GroundPlane = groundPlane };
        scene.Native = (IntPtr)Heap.New<NxScene>(scene);
        sdk.Scenes.Add(scene);
        return (NxScene*)scene.Native;
    }

    /// <summary>
    /// Releases the scene with its actors, cloths and fluids.
    /// </summary>
    public static void NxPhysicsSDK_releaseScene(NxPhysicsSDK* physicsSDK, NxScene* scene)
    {
        SceneState state = Heap.State<SceneState>(scene);
        foreach (ActorState actor in state.Actors)
            ReleaseActor(actor);
        foreach (ClothState cloth in state.Cloths)
            Heap.Delete((void*)cloth.Native);
        foreach (FluidState fluid in state.Fluids)
            Heap.Delete((void*)fluid.Native);
        state.Sdk.Scenes.Remove(state);
        Heap.Delete(scene);
    }

    public static NxTriangleMesh* NxPhysicsSDK_createTriangleMesh(NxPhysicsSDK* physicsSDK, Stream stream)
    {
        MeshState mesh = ReadMesh(Heap.State<SdkState>(physicsSDK), stream, NxShapeType.TriangleMesh);
        return mesh == null ? null : Heap.New<NxTriangleMesh>(mesh);
    }

    public static NxConvexMesh* NxPhysicsSDK_createConvexMesh(NxPhysicsSDK* physicsSDK, Stream stream)
    {
        MeshState mesh = ReadMesh(Heap.State<SdkState>(physicsSDK), stream, NxShapeType.Convex);
        return mesh == null ? null : Heap.New<NxConvexMesh>(mesh);
    }

    public static NxClothMesh* NxPhysicsSDK_createClothMesh(NxPhysicsSDK* physicsSDK, Stream stream)
    {
        MeshState mesh = ReadMesh(Heap.State<SdkState>(physicsSDK), stream, NxShapeType.Cloth);
        return mesh == null ? null : Heap.New<NxClothMesh>(mesh);
    }

    public static void NxPhysicsSDK_releaseMesh(NxPhysicsSDK* physicsSDK, void* mesh) { Heap.Delete(mesh); }

    // Scene and actors -------------------------------------------------------------------------------------------

    public static void NxScene_simulate(NxScene* scene, float elapsedTime) { Heap.State<SceneState>(scene).Simulate(elapsedTime); }
    /// <summary>
    /// Always true, whatever the status and block arguments; in PhysX a non-blocking call returns
    /// false while the step that simulate started is still running.
    /// </summary>
    public static bool NxScene_fetchResults(NxScene* scene, uint status, bool block) { Heap.State<SceneState>(scene); return true; }

    /// <summary>
    /// A dynamic actor needs a mass or a density and at least one shape; a static one needs a shape. An invalid
    /// description is reported to the output stream and gives null.
    /// </summary>
    public static NxActor* NxScene_createActor(NxScene* scene, NxActorDesc* desc)
    {
        SceneState state = Heap.State<SceneState>(scene);
        System.Collections.Generic.List<IntPtr> shapes = Heap.State<System.Collections.Generic.List<IntPtr>>(desc);
        if (shapes.Count == 0 || (desc->body != null && desc->body->mass <= 0 && desc->density <= 0))
        {
            state.Sdk.Error("NxScene::createActor: the actor description is not valid");
            return null;
        }
        ActorState actor = new ActorState { Pose = desc->globalPose, Dynamic = desc->body != null, Flags = desc->flags };
        if (actor.Dynamic)
        {
            // A density is taken as the mass itself here, whereas PhysX multiplies the density by
            // the volume of the actor's shapes to get the mass.
            actor.Mass = desc->body->mass > 0 ? desc->body->mass : desc->density;
            actor.BodyFlags = desc->body->flags;
        }
        foreach (IntPtr p in shapes)
        {
            NxShapeDesc* shape = (NxShapeDesc*)p;
            actor.Shapes.Add(new ShapeState { Type = shape->type, LocalPose = shape->localPose, Mesh = shape->meshData == null ? new MeshState() : Heap.State<MeshState>(shape->meshData) });
        }
        return AddActor(state, actor);
    }

    /// <summary>
    /// Puts the actor and its shapes into the scene, each with its native pointer.
    /// </summary>
    internal static NxActor* AddActor(SceneState scene, ActorState actor)
    {
        foreach (ShapeState s in actor.Shapes)
        {
            s.Actor = actor;
            s.Native = (IntPtr)Heap.New<NxShape>(s);
        }
        scene.Actors.Add(actor);
        actor.Native = (IntPtr)Heap.New<NxActor>(actor);
        return (NxActor*)actor.Native;
    }

    public static int NxScene_getNbActors(NxScene* scene) { return Heap.State<SceneState>(scene).Actors.Count; }
    public static NxActor* NxScene_getActor(NxScene* scene, int index) { return (NxActor*)Heap.State<SceneState>(scene).Actors[index].Native; }

    public static void NxScene_releaseActor(NxScene* scene, NxActor* actor)
    {
        ActorState state = Heap.State<ActorState>(actor);
        Heap.State<SceneState>(scene).Actors.Remove(state);
        ReleaseActor(state);
    }

    private static void ReleaseActor(ActorState actor)
    {
        foreach (ShapeState shape in actor.Shapes)
            Heap.Delete((void*)shape.Native);
        Heap.Delete((void*)actor.Native);
    }

    /// <summary>
    /// Reports of contacts between the two actors, with these flags; NX_IGNORE_PAIR (1) reports none.
    /// </summary>
    public static void NxScene_setActorPairFlags(NxScene* scene, NxActor* actorA, NxActor* actorB, uint flags)
    {
        SceneState state = Heap.State<SceneState>(scene);
        state.PairFlags[Tuple.Create(Heap.State<ActorState>(actorA), Heap.State<ActorState>(actorB))] = flags;
    }

    public static NxUserContactReport* NxUserContactReport_New(NxContactNotifyCallback onContactNotify) { return Heap.New<NxUserContactReport>(onContactNotify); }
    public static NxUserTriggerReport* NxUserTriggerReport_New(NxTriggerCallback onTrigger) { return Heap.New<NxUserTriggerReport>(onTrigger); }

    public static void NxScene_setUserContactReport(NxScene* scene, NxUserContactReport* report)
    {
        Heap.State<SceneState>(scene).ContactReport = report == null ? null : Heap.State<NxContactNotifyCallback>(report);
    }

    public static void NxScene_setUserTriggerReport(NxScene* scene, NxUserTriggerReport* report)
    {
        Heap.State<SceneState>(scene).TriggerReport = report == null ? null : Heap.State<NxTriggerCallback>(report);
    }

    public static NxMat34 NxActor_getGlobalPose(NxActor* actor) { return Heap.State<ActorState>(actor).Pose; }
    public static void NxActor_setGlobalPose(NxActor* actor, NxMat34 pose) { Heap.State<ActorState>(actor).Pose = pose; }
    public static NxVec3 NxActor_getLinearVelocity(NxActor* actor) { return Heap.State<ActorState>(actor).Velocity; }
    public static void NxActor_setLinearVelocity(NxActor* actor, NxVec3 velocity) { Heap.State<ActorState>(actor).Velocity = velocity; }
    public static void NxActor_setLinearMomentum(NxActor* actor, NxVec3 momentum) { Heap.State<ActorState>(actor).AddVelocity(momentum, 1 / Heap.State<ActorState>(actor).Mass, true); }
    public static void NxActor_setAngularVelocity(NxActor* actor, NxVec3 velocity) { Heap.State<ActorState>(actor).AngularVelocity = velocity; }
    /// <summary>
    /// The momentum is divided by the mass and replaces the angular velocity, where PhysX divides
    /// angular momentum by the inertia tensor.
    /// </summary>
    public static void NxActor_setAngularMomentum(NxActor* actor, NxVec3 momentum) { ActorState a = Heap.State<ActorState>(actor); a.AngularVelocity = ActorState.Add(new NxVec3(), momentum, 1 / a.Mass); }

    /// <summary>
    /// NX_FORCE (0) and NX_ACCELERATION (5) act over the next step; NX_IMPULSE (1) and NX_VELOCITY_CHANGE (2)
    /// change the velocity at once. Force and impulse are divided by the mass.
    /// </summary>
    public static void NxActor_addForce(NxActor* actor, NxVec3 force, int mode)
    {
        ActorState state = Heap.State<ActorState>(actor);
        // Modes other than 0, 1 and 5, such as NX_SMOOTH_IMPULSE, take the velocity branch with a
        // scale of 1, so no impulse of that kind is divided by the mass as PhysX does.
        float scale = mode == 0 || mode == 1 ? 1 / state.Mass : 1;
        if (mode == 0 || mode == 5)
            state.Acceleration = ActorState.Add(state.Acceleration, force, scale);
        else
            state.AddVelocity(force, scale, false);
    }

    /// <summary>
    /// Adds a shape to the actor; a wheel keeps its radius, suspension travel and torques.
    /// </summary>
    public static NxShape* NxActor_createShape(NxActor* actor, NxShapeDesc* desc)
    {
        ActorState state = Heap.State<ActorState>(actor);
        ShapeState shape = new ShapeState { Actor = state, Type = desc->type, LocalPose = desc->localPose,
            Mesh = desc->meshData == null ? new MeshState() : Heap.State<MeshState>(desc->meshData) };
        // Only the radius and suspension travel are copied for a wheel; the motor and brake
        // torques are not read from the description, whereas PhysX creates the wheel with the
        // torques the description gives.
        if (desc->type == NxShapeType.Wheel)
        {
            shape.Radius = ((NxWheelShapeDesc*)desc)->radius;
            shape.SuspensionTravel = ((NxWheelShapeDesc*)desc)->suspensionTravel;
        }
        shape.Native = (IntPtr)Heap.New<NxShape>(shape);
        state.Shapes.Add(shape);
        return (NxShape*)shape.Native;
    }

    public static void NxActor_releaseShape(NxActor* actor, NxShape* shape)
    {
        Heap.State<ActorState>(actor).Shapes.Remove(Heap.State<ShapeState>(shape));
        Heap.Delete(shape);
    }

    /// <summary>
    /// Only checks the pointer; the PhysX call wakes a sleeping actor.
    /// </summary>
    public static void NxActor_wakeUp(NxActor* actor) { Heap.State<ActorState>(actor); }

    public static NxMat34 NxShape_getGlobalPose(NxShape* shape)
    {
        ShapeState s = Heap.State<ShapeState>(shape);
        NxMat34 pose = Multiply(s.LocalPose, s.Actor.Pose);
        pose.t = ActorState.Apply(s.Actor.Pose, s.LocalPose.t.x, s.LocalPose.t.y, s.LocalPose.t.z);
        return pose;
    }

    public static float NxWheelShape_getMotorTorque(NxShape* shape) { return Heap.State<ShapeState>(shape).MotorTorque; }
    public static void NxWheelShape_setMotorTorque(NxShape* shape, float torque) { Heap.State<ShapeState>(shape).MotorTorque = torque; }
    public static float NxWheelShape_getBrakeTorque(NxShape* shape) { return Heap.State<ShapeState>(shape).BrakeTorque; }
    public static void NxWheelShape_setBrakeTorque(NxShape* shape, float torque) { Heap.State<ShapeState>(shape).BrakeTorque = torque; }

    public static NxVec3 NxScene_getGravity(NxScene* scene) { return Heap.State<SceneState>(scene).Gravity; }
    public static void NxScene_setGravity(NxScene* scene, NxVec3 gravity) { Heap.State<SceneState>(scene).Gravity = gravity; }

    public static int NxActor_getNbShapes(NxActor* actor) { return Heap.State<ActorState>(actor).Shapes.Count; }
    public static NxShape* NxActor_getShape(NxActor* actor, int index) { return (NxShape*)Heap.State<ActorState>(actor).Shapes[index].Native; }
    public static uint NxShape_getFlags(NxShape* shape) { return Heap.State<ShapeState>(shape).Flags; }
    public static void NxShape_setFlags(NxShape* shape, uint flags) { Heap.State<ShapeState>(shape).Flags = flags; }

    // Cloth and fluid ----------------------------------------------------------------------------------------------

    public static NxCloth* NxScene_createCloth(NxScene* scene, NxClothDesc* desc)
    {
        SceneState state = Heap.State<SceneState>(scene);
        if (desc->clothMesh == null)
        {
            state.Sdk.Error("NxScene::createCloth: the cloth description has no cloth mesh");
            return null;
        }
        MeshState mesh = Heap.State<MeshState>(desc->clothMesh);
        ClothState cloth = new ClothState { Flags = desc->flags, Points = (float[])mesh.Points.Clone(), Velocities = new float[mesh.Points.Length] };
        state.Cloths.Add(cloth);
        cloth.Native = (IntPtr)Heap.New<NxCloth>(cloth);
        return (NxCloth*)cloth.Native;
    }

    public static void NxScene_releaseCloth(NxScene* scene, NxCloth* cloth)
    {
        Heap.State<SceneState>(scene).Cloths.Remove(Heap.State<ClothState>(cloth));
        Heap.Delete(cloth);
    }

    /// <summary>
    /// The attachment flags are ignored here, while PhysX reads them, for example to make the
    /// attachment two-way or tearable.
    /// </summary>
    public static void NxCloth_attachToShape(NxCloth* cloth, NxShape* shape, uint flags) { Heap.State<ClothState>(cloth).Attach(Heap.State<ShapeState>(shape)); }
    public static void NxCloth_detachFromShape(NxCloth* cloth, NxShape* shape) { Heap.State<ClothState>(cloth).Detach(Heap.State<ShapeState>(shape)); }

    public static NxVec3 NxCloth_getPosition(NxCloth* cloth, int vertex)
    {
        float[] p = Heap.State<ClothState>(cloth).Points;
        return new NxVec3 { x = p[vertex * 3], y = p[vertex * 3 + 1], z = p[vertex * 3 + 2] };
    }

    /// <summary>
    /// Creates a fluid of the initial particles; their positions are written to the write buffer after each step.
    /// </summary>
    public static NxFluid* NxScene_createFluid(NxScene* scene, NxFluidDesc* desc)
    {
        SceneState state = Heap.State<SceneState>(scene);
        FluidState fluid = new FluidState { Flags = desc->flags, Points = new float[desc->initialParticleData.numParticles * 3], Write = desc->particlesWriteData };
        fluid.Velocities = new float[fluid.Points.Length];
        for (int i = 0; i < fluid.Points.Length; i++)
            fluid.Points[i] = ((float*)desc->initialParticleData.bufferPos)[i];
        state.Fluids.Add(fluid);
        fluid.Native = (IntPtr)Heap.New<NxFluid>(fluid);
        return (NxFluid*)fluid.Native;
    }

    public static void NxScene_releaseFluid(NxScene* scene, NxFluid* fluid)
    {
        Heap.State<SceneState>(scene).Fluids.Remove(Heap.State<FluidState>(fluid));
        Heap.Delete(fluid);
    }

    // Cooking ------------------------------------------------------------------------------------------------------

    private static OutputState cookingOutput;

    public static bool NxInitCooking(NxUserOutputStream* outputStream)
    {
        cookingOutput = outputStream == null ? null : Heap.State<OutputState>(outputStream);
        return true;
    }

    public static void NxCloseCooking() { cookingOutput = null; }

    public static bool NxCookTriangleMesh(NxTriangleMeshDesc* desc, Stream stream) { return Cook(&desc->mesh, stream, NxShapeType.TriangleMesh); }
    public static bool NxCookConvexMesh(NxConvexMeshDesc* desc, Stream stream) { return Cook(&desc->mesh, stream, NxShapeType.Convex); }
    public static bool NxCookClothMesh(NxClothMeshDesc* desc, Stream stream) { return Cook(&desc->mesh, stream, NxShapeType.Cloth); }

    /// <summary>
    /// Writes the mesh type, the points and the triangles; a mesh without points, or whose triangles point past
    /// them, is not cooked.
    /// </summary>
    private static bool Cook(NxSimpleTriangleMesh* mesh, Stream stream, NxShapeType type)
    {
        bool valid = mesh->numVertices > 0 && mesh->points != null && (mesh->numTriangles == 0 || mesh->triangles != null);
        for (int i = 0; valid && i < mesh->numTriangles * 3; i++)
            valid = ((int*)mesh->triangles)[i] >= 0 && ((int*)mesh->triangles)[i] < mesh->numVertices;
        if (!valid)
        {
            if (cookingOutput != null)
                cookingOutput.ReportError(1, "Cooking: the mesh description is not valid", "PhysX", 0);
            return false;
        }
        // Points are written as packed floats and triangle corners as packed 32-bit indices, with
        // no stride or 16-bit index flag consulted as PhysX does; a convex mesh is stored as
        // given, with no hull computed.
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write((int)type);
        writer.Write(mesh->numVertices);
        for (int i = 0; i < mesh->numVertices * 3; i++)
            writer.Write(((float*)mesh->points)[i]);
        writer.Write(mesh->numTriangles);
        for (int i = 0; i < mesh->numTriangles * 3; i++)
            writer.Write(((int*)mesh->triangles)[i]);
        writer.Flush();
        return true;
    }

    private static MeshState ReadMesh(SdkState sdk, Stream stream, NxShapeType type)
    {
        BinaryReader reader = new BinaryReader(stream);
        if (stream.Length - stream.Position < 12 || reader.ReadInt32() != (int)type)
        {
            sdk.Error("createMesh: the stream holds no cooked mesh of this kind");
            return null;
        }
        MeshState mesh = new MeshState();
        mesh.Points = new float[reader.ReadInt32() * 3];
        for (int i = 0; i < mesh.Points.Length; i++)
            mesh.Points[i] = reader.ReadSingle();
        mesh.Triangles = new int[reader.ReadInt32() * 3];
        for (int i = 0; i < mesh.Triangles.Length; i++)
            mesh.Triangles[i] = reader.ReadInt32();
        return mesh;
    }
}
