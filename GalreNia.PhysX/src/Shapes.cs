/*
 * Wraps an actor's native shapes, the descriptions that define new shapes, and the cooked meshes
 * those descriptions point at. Each description owns a native description pointer that its
 * properties read and write in place, and disposing it deletes that pointer. Triangle-mesh and
 * convex descriptions store the native pointer of a mesh that a core created. Each Shape records
 * itself in a static table keyed by its native address, so native callbacks can be turned back
 * into the same managed Shape.
 */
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
		/// <summary>
		/// Shared by every actor's shapes and filled only by the constructor, including for
		/// WheelShape through its base constructor.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<IntPtr, Shape> _table = new System.Collections.Generic.Dictionary<IntPtr, Shape>();
		private readonly Actor _actor;
		private unsafe NxShape* _shape;

		internal unsafe Shape(Actor actor, NxShape* shape)
		{
			_actor = actor;
			_shape = shape;
			// Indexer assignment replaces an existing entry instead of throwing, so a second
			// wrapper for the same address becomes the one that is found.
			_table[(IntPtr)shape] = this;
		}

		internal static unsafe Shape FromUnmanagedPointer(NxShape* shape)
		{
			Shape found;
			// Pointers never wrapped give null, so a trigger report can receive a null Shape.
			return _table.TryGetValue((IntPtr)shape, out found) ? found : null;
		}

		public unsafe ShapeFlag Flags
		{
			get { return (ShapeFlag)NativeMethods.NxShape_getFlags(_shape); }
			set { NativeMethods.NxShape_setFlags(_shape, (uint)value); }
		}

		/// <summary>
		/// The shape's pose in the world: its local pose on its actor's.
		/// </summary>
		public unsafe MathPrimitives.Matrix GlobalPose
		{
			get { return MathPrimitives.Matrix.FromNative(NativeMethods.NxShape_getGlobalPose(_shape)); }
		}

		public unsafe void Dispose()
		{
			if (_shape != null)
			{
				NxShape* shape = _shape;
				// Cleared before the native release, so a second Dispose does nothing.
				_shape = null;
				// The actor drops the shape from its own list first; the native release then needs
				// the actor's pointer, which comes from the same actor.
				_actor.RemoveShape(this);
				NativeMethods.NxActor_releaseShape(_actor.UnmanagedPointer, shape);
			}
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

		public unsafe MathPrimitives.Matrix LocalPose
		{
			get { return MathPrimitives.Matrix.FromNative(_desc->localPose); }
			set { _desc->localPose = value.ToNative(); }
		}

		public unsafe MathPrimitives.Vector3 LocalPosition
		{
			// Only the translation part of the pose changes. Setting (0, 1, 0) lifts the shape one
			// unit in its actor's frame and leaves the rotation as it was.
			get { return MathPrimitives.Vector3.FromNative(_desc->localPose.t); }
			set { _desc->localPose.t = value.ToNative(); }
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

	/// <summary>
	/// A wheel: a ray along the actor's down axis with a suspension, driven by motor and brake torque.
	/// </summary>
	public class WheelShapeDescription : ShapeDescription
	{
		public unsafe WheelShapeDescription()
			: base((NxShapeDesc*)NativeMethods.NxWheelShapeDesc_New())
		{
		}

		public unsafe float Radius
		{
			// The cast is valid because the constructor created a native wheel shape description
			// behind the base pointer.
			get { return ((NxWheelShapeDesc*)UnmanagedPointer)->radius; }
			set { ((NxWheelShapeDesc*)UnmanagedPointer)->radius = value; }
		}

		public unsafe float SuspensionTravel
		{
			get { return ((NxWheelShapeDesc*)UnmanagedPointer)->suspensionTravel; }
			set { ((NxWheelShapeDesc*)UnmanagedPointer)->suspensionTravel = value; }
		}
	}

	public class WheelShape : Shape
	{
		internal unsafe WheelShape(Actor actor, NxShape* shape)
			: base(actor, shape)
		{
		}

		public unsafe float MotorTorque
		{
			get { return NativeMethods.NxWheelShape_getMotorTorque(UnmanagedPointer); }
			set { NativeMethods.NxWheelShape_setMotorTorque(UnmanagedPointer, value); }
		}

		public unsafe float BrakeTorque
		{
			get { return NativeMethods.NxWheelShape_getBrakeTorque(UnmanagedPointer); }
			set { NativeMethods.NxWheelShape_setBrakeTorque(UnmanagedPointer, value); }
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
				// The field is assigned before the pointer is read, so a null value throws only
				// after the field has already changed.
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
			// Only the native pointer is stored; this description keeps no managed reference to
			// convexMesh.
			UnmanagedPointer->meshData = convexMesh.UnmanagedPointer;
		}
	}

	/// <summary>
	/// A cooked mesh that its core made from a stream; disposing it releases it in the core.
	/// </summary>
	public abstract class CookedMesh : IDisposable
	{
		private readonly Core _core;
		private unsafe void* _mesh;

		internal unsafe CookedMesh(Core core, void* mesh)
		{
			_core = core;
			_mesh = mesh;
		}

		internal unsafe void* Mesh
		{
			get { return _mesh; }
		}

		public unsafe void Dispose()
		{
			if (_mesh != null)
			{
				void* mesh = _mesh;
				// Cleared before the release, so a second Dispose does nothing; the mesh is
				// released through the core that created it.
				_mesh = null;
				NativeMethods.NxPhysicsSDK_releaseMesh(_core.UnmanagedPointer, mesh);
			}
		}
	}

	/// <summary>
	/// A cooked triangle mesh, made by Core.CreateTriangleMesh.
	/// </summary>
	public class TriangleMesh : CookedMesh
	{
		internal unsafe TriangleMesh(Core core, NxTriangleMesh* mesh) : base(core, mesh)
		{
		}

		internal unsafe NxTriangleMesh* UnmanagedPointer
		{
			// The base class holds the mesh untyped; this cast restores the type that the
			// constructor received.
			get { return (NxTriangleMesh*)Mesh; }
		}
	}

	/// <summary>
	/// A cooked convex mesh, made by Core.CreateConvexMesh.
	/// </summary>
	public class ConvexMesh : CookedMesh
	{
		internal unsafe ConvexMesh(Core core, NxConvexMesh* mesh) : base(core, mesh)
		{
		}

		internal unsafe NxConvexMesh* UnmanagedPointer
		{
			get { return (NxConvexMesh*)Mesh; }
		}
	}
}
