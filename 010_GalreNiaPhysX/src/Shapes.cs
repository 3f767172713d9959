using System;

namespace GalreNia.PhysX
{
	[Flags]
	public enum ShapeFlag
	{
		TriggerOnEnter = 1,
		TriggerOnLeave = 2,
		Visualization = 8,
		ClothTwoWay = 0x20000,
		SoftBodyTwoWay = 0x80000
	}

	/// <summary>
	/// One shape of an actor; an actor gives the same Shape for a native shape each time.
	/// </summary>
	public class Shape
	{
		private static readonly System.Collections.Generic.Dictionary<IntPtr, Shape> _table = new System.Collections.Generic.Dictionary<IntPtr, Shape>();
		private readonly Actor _actor;
		private unsafe NxShape* _shape;

		internal unsafe Shape(Actor actor, NxShape* shape)
		{
			_actor = actor;
			_shape = shape;
			_table[(IntPtr)shape] = this;
		}

		internal static unsafe Shape FromUnmanagedPointer(NxShape* shape)
		{
			Shape found;
			return _table.TryGetValue((IntPtr)shape, out found) ? found : null;
		}

		public unsafe ShapeFlag Flags
		{
			get { return (ShapeFlag)NativeMethods.NxShape_getFlags(_shape); }
			set { NativeMethods.NxShape_setFlags(_shape, (uint)value); }
		}

		internal unsafe NxShape* UnmanagedPointer
		{
			get { return _shape; }
		}
	}

	/// <summary>
	/// Describes one shape of an actor.
	/// </summary>
	public abstract class ShapeDescription : IDisposable
	{
		private unsafe NxShapeDesc* _desc;

		internal unsafe ShapeDescription(NxShapeDesc* desc)
		{
			_desc = desc;
		}

		internal unsafe NxShapeDesc* UnmanagedPointer
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				NxShapeDesc* desc = _desc;
				_desc = null;
				NativeMethods.delete(desc);
			}
		}
	}

	public class TriangleMeshShapeDescription : ShapeDescription
	{
		private TriangleMesh _triangleMesh;

		public unsafe TriangleMeshShapeDescription()
			: base((NxShapeDesc*)NativeMethods.NxTriangleMeshShapeDesc_New())
		{
		}

		public unsafe TriangleMesh TriangleMesh
		{
			get { return _triangleMesh; }
			set
			{
				_triangleMesh = value;
				UnmanagedPointer->meshData = value.UnmanagedPointer;
			}
		}
	}

	public class ConvexShapeDescription : ShapeDescription
	{
		public unsafe ConvexShapeDescription(ConvexMesh convexMesh)
			: base((NxShapeDesc*)NativeMethods.NxConvexShapeDesc_New())
		{
			UnmanagedPointer->meshData = convexMesh.UnmanagedPointer;
		}
	}

	/// <summary>
	/// A cooked triangle mesh, made by Core.CreateTriangleMesh.
	/// </summary>
	public class TriangleMesh : IDisposable
	{
		private readonly Core _core;
		private unsafe NxTriangleMesh* _mesh;

		internal unsafe TriangleMesh(Core core, NxTriangleMesh* mesh)
		{
			_core = core;
			_mesh = mesh;
		}

		internal unsafe NxTriangleMesh* UnmanagedPointer
		{
			get { return _mesh; }
		}

		public unsafe void Dispose()
		{
			if (_mesh != null)
			{
				NxTriangleMesh* mesh = _mesh;
				_mesh = null;
				NativeMethods.NxPhysicsSDK_releaseMesh(_core.UnmanagedPointer, mesh);
			}
		}
	}

	/// <summary>
	/// A cooked convex mesh, made by Core.CreateConvexMesh.
	/// </summary>
	public class ConvexMesh : IDisposable
	{
		private readonly Core _core;
		private unsafe NxConvexMesh* _mesh;

		internal unsafe ConvexMesh(Core core, NxConvexMesh* mesh)
		{
			_core = core;
			_mesh = mesh;
		}

		internal unsafe NxConvexMesh* UnmanagedPointer
		{
			get { return _mesh; }
		}

		public unsafe void Dispose()
		{
			if (_mesh != null)
			{
				NxConvexMesh* mesh = _mesh;
				_mesh = null;
				NativeMethods.NxPhysicsSDK_releaseMesh(_core.UnmanagedPointer, mesh);
			}
		}
	}
}
