namespace GalreNia.PhysX
{
	// The SDK objects that a physics collection can hold but that nothing in this library creates: each is only the
	// type and its native pointer.

	public class Material
	{
		private unsafe NxMaterial* _material;
		internal unsafe NxMaterial* UnmanagedPointer { get { return _material; } }
	}

	public class HeightField
	{
		private unsafe NxHeightField* _heightField;
		internal unsafe NxHeightField* UnmanagedPointer { get { return _heightField; } }
	}

	public class CCDSkeleton
	{
		private unsafe NxCCDSkeleton* _skeleton;
		internal unsafe NxCCDSkeleton* UnmanagedPointer { get { return _skeleton; } }
	}

	public class ForceField
	{
		private unsafe NxForceField* _forceField;
		internal unsafe NxForceField* UnmanagedPointer { get { return _forceField; } }
	}

	public class Compartment
	{
		private unsafe NxCompartment* _compartment;
		internal unsafe NxCompartment* UnmanagedPointer { get { return _compartment; } }
	}

	public class SoftBody
	{
		private unsafe NxSoftBody* _softBody;
		internal unsafe NxSoftBody* UnmanagedPointer { get { return _softBody; } }
	}

	public class SoftBodyMesh
	{
		private unsafe NxSoftBodyMesh* _softBodyMesh;
		internal unsafe NxSoftBodyMesh* UnmanagedPointer { get { return _softBodyMesh; } }
	}

	public class SoftBodyMeshDescription
	{
	}
}
