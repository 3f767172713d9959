// Stand-in for the native PhysX SDK 2.8: the Nx* types as GalreNia.PhysX sees them through pointers. Descriptions
// are plain structs in unmanaged memory whose fields the wrapper reads and writes in place; the SDK objects are
// opaque handles whose state the stand-in keeps (see Heap).
using System.Runtime.InteropServices;

public struct NxVec3 { public float x, y, z; }

/// <summary>
/// Rotation rows (a point p goes to p * M + t) and translation.
/// </summary>
public struct NxMat34
{
    public float m11, m12, m13, m21, m22, m23, m31, m32, m33;
    public NxVec3 t;
}

public struct NxPhysicsSDKDesc { public int HardwarePageSize; }
public struct NxHeightFieldDesc { public int NumberOfRows; public int NumberOfColumns; }
public struct NxMaterialDesc { public float dynamicFriction; public float staticFriction; public float restitution; }
public struct NxMotorDesc { public float velTarget; public float maxForce; public int freeSpin; }
public struct NxSceneDesc { public NxVec3 gravity; public int groundPlane; }
public struct NxBodyDesc { public float mass; public uint flags; }
public unsafe struct NxActorDesc { public NxMat34 globalPose; public NxBodyDesc* body; public float density; public uint flags; }

public enum NxShapeType { Convex = 1, TriangleMesh = 2, Cloth = 3, Wheel = 4 }

public unsafe struct NxShapeDesc { public NxShapeType type; public NxMat34 localPose; public void* meshData; }
public struct NxTriangleMeshShapeDesc { public NxShapeDesc shape; }
public struct NxConvexShapeDesc { public NxShapeDesc shape; }
public struct NxWheelShapeDesc { public NxShapeDesc shape; public float radius, suspensionTravel; }

/// <summary>
/// Points (three floats each) and triangles (three ints each) of a mesh to cook; a convex mesh may leave the
/// triangles out when it asks for the hull to be computed.
/// </summary>
public unsafe struct NxSimpleTriangleMesh
{
    public int numVertices;
    public int numTriangles;
    public void* points;
    public void* triangles;
    public uint flags;
}
public struct NxTriangleMeshDesc { public NxSimpleTriangleMesh mesh; }
public struct NxConvexMeshDesc { public NxSimpleTriangleMesh mesh; }
public struct NxClothMeshDesc { public NxSimpleTriangleMesh mesh; }

/// <summary>
/// A buffer of particle positions (three floats each) that the SDK reads from or writes to.
/// </summary>
public unsafe struct NxParticleData { public int numParticles; public void* bufferPos; }
public struct NxFluidDesc { public uint flags; public NxParticleData initialParticleData; public NxParticleData particlesWriteData; }

/// <summary>
/// The buffers a cloth's simulated mesh is written to, with their sizes.
/// </summary>
public unsafe struct NxMeshData
{
    public void* verticesPosBegin, verticesNormalBegin, indicesBegin;
    public int maxVertices, maxIndices, numVertices, numIndices;
}
public unsafe struct NxClothDesc { public NxClothMesh* clothMesh; public uint flags; public float bendingStiffness, tearFactor; public NxMeshData meshData; }

[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxPhysicsSDK { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxFoundationSDK { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxRemoteDebugger { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxUserOutputStream { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxScene { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxActor { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxTriangleMesh { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxConvexMesh { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxClothMesh { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxShape { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxCloth { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxFluid { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxUserContactReport { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxUserTriggerReport { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxSoftBody { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxSoftBodyMesh { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxMaterial { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxHeightField { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxCCDSkeleton { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxForceField { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxCompartment { }

namespace NXU
{
    public enum NXU_FileType { FT_BINARY = 0, FT_XML = 1, FT_COLLADA = 2 }

    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxuPhysicsCollection { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxuErrorReport { }
}
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxJoint { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxRevoluteJoint { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxJointDesc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxRevoluteJointDesc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxPrismaticJointDesc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxPointInPlaneJointDesc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxPointOnLineJointDesc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxPulleyJointDesc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct NxSphericalJointDesc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct InternalUserNotify { }

public delegate void NxReportErrorCallback(int code, string message, string file, int line);
public unsafe delegate void NxContactNotifyCallback(NxActor* actorA, NxActor* actorB, uint events);
public unsafe delegate void NxTriggerCallback(NxShape* triggerShape, NxShape* otherShape, uint status);
public delegate void NxuErrorCallback(bool isError, string message);
