/*
 * Wraps a native physics actor and the descriptions it is built from. An ActorDescription owns a
 * native description, a ShapeDescriptionCollection that pushes each added shape into it, and an
 * optional BodyDescription whose pointer it links. Each Actor records itself in a static table
 * keyed by its native pointer, so FromUnmanagedPointer can map a pointer back to its wrapper. The
 * actor wraps the shapes the native actor already has and adds wrappers as CreateShape makes more.
 * Dispose takes the actor out of the table and the scene before releasing the native actor.
 * Released alone only detaches the wrapper.
 */
using System;
using System.Collections.Generic;
using GalreNia.PhysX.MathPrimitives;

namespace GalreNia.PhysX
{
	[Flags]
	public enum ActorFlag
	{
		DisableCollision = 1
	}

	[Flags]
	public enum BodyFlag
	{
		FrozenPositionX = 2,
		FrozenPositionY = 4,
		FrozenPositionZ = 8,
		FrozenRotationX = 16,
		FrozenRotationY = 32,
		FrozenRotationZ = 64,
		/// <summary>
		/// 126 is 2+4+8+16+32+64, which is all six position and rotation locks together.
		/// </summary>
		Frozen = 126
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	/// <summary>
	/// A rigid body in a scene: static, or dynamic when it was described with a body.
	/// </summary>
	public class Actor : IDisposable
	{
		private readonly Scene _scene;
		private unsafe NxActor* _actor;

		/// <summary>
		/// Shared by every actor of every scene. Entries are added in the constructor and removed
		/// in Released.
		/// </summary>
		private static readonly Dictionary<IntPtr, Actor> _table = new Dictionary<IntPtr, Actor>();

		internal unsafe Actor(Scene scene, NxActor* actor)
		{
			_scene = scene;
			_actor = actor;
			// A later wrapper for the same native address replaces this entry.
			_table[(IntPtr)actor] = this;
			// Wraps the shapes the native actor has at this point, at indices 0 to count-1. Shapes
			// added later come in through CreateShape.
			for (int i = 0; i < NativeMethods.NxActor_getNbShapes(actor); i++)
				_shapes.Add(new Shape(this, NativeMethods.NxActor_getShape(actor, i)));
			// A read-only view over _shapes, so shapes added by CreateShape or removed by
			// RemoveShape appear in it without reassigning the property.
			Shapes = _shapes.AsReadOnly();
		}

		/// <summary>
		/// Field initialisers run before the constructor body, so this list exists when the loop
		/// above fills it.
		/// </summary>
		private readonly List<Shape> _shapes = new List<Shape>();

		/// <summary>
		/// Adds a shape to the actor: a WheelShape for a wheel description.
		/// </summary>
		public unsafe Shape CreateShape(ShapeDescription description)
		{
			NxShape* shape = NativeMethods.NxActor_createShape(_actor, description.UnmanagedPointer);
			// A WheelShapeDescription gets a WheelShape wrapper; any other description gets a
			// plain Shape.
			Shape created = description is WheelShapeDescription ? new WheelShape(this, shape) : new Shape(this, shape);
			_shapes.Add(created);
			return created;
		}

		internal void RemoveShape(Shape shape)
		{
			_shapes.Remove(shape);
		}

		/// <summary>
		/// Wakes a sleeping actor.
		/// </summary>
		public unsafe void WakeUp()
		{
			NativeMethods.NxActor_wakeUp(_actor);
		}

		internal static unsafe Actor FromUnmanagedPointer(NxActor* actor)
		{
			Actor found;
			// Gives null for a pointer with no registered wrapper, such as one already released.
			return _table.TryGetValue((IntPtr)actor, out found) ? found : null;
		}

		public unsafe Matrix GlobalPose
		{
			// FromNative fills the fourth column with 0, 0, 0, 1.
			get { return Matrix.FromNative(NativeMethods.NxActor_getGlobalPose(_actor)); }
			set { NativeMethods.NxActor_setGlobalPose(_actor, value.ToNative()); }
		}

		public unsafe Vector3 LinearVelocity
		{
			get { return Vector3.FromNative(NativeMethods.NxActor_getLinearVelocity(_actor)); }
			set { NativeMethods.NxActor_setLinearVelocity(_actor, value.ToNative()); }
		}

		public unsafe Vector3 LinearMomentum
		{
			set { NativeMethods.NxActor_setLinearMomentum(_actor, value.ToNative()); }
		}

		public unsafe Vector3 AngularVelocity
		{
			set { NativeMethods.NxActor_setAngularVelocity(_actor, value.ToNative()); }
		}

		public unsafe Vector3 AngularMomentum
		{
			set { NativeMethods.NxActor_setAngularMomentum(_actor, value.ToNative()); }
		}

		public unsafe void AddForce(Vector3 force, ForceMode mode)
		{
			NativeMethods.NxActor_addForce(_actor, force.ToNative(), (int)mode);
		}

		/// <summary>
		/// Whatever the application ties to this actor.
		/// </summary>
		public object UserData { get; set; }

		public System.Collections.ObjectModel.ReadOnlyCollection<Shape> Shapes { get; private set; }

		public unsafe bool IsDisposed
		{
			// Becomes true once Released has run, whether it was called from Dispose or on its
			// own.
			get { return _actor == null; }
		}

		/// <summary>
		/// The scene was released, and the native actor with it.
		/// </summary>
		internal unsafe void Released()
		{
			// The entry is removed while the pointer is still set, because the pointer value is
			// its key.
			_table.Remove((IntPtr)_actor);
			_actor = null;
		}

		internal unsafe NxActor* UnmanagedPointer
		{
			get { return _actor; }
		}

		#region IDisposable

		protected virtual unsafe void Dispose(bool disposing)
		{
			if (_actor != null)
			{
				// Kept in a local because Released clears the field, and the native release still
				// needs the pointer. The null check above makes a second Dispose do nothing.
				NxActor* actor = _actor;
				Released();
				_scene.RemoveActor(this);
				NativeMethods.NxScene_releaseActor(_scene.UnmanagedPointer, actor);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	/// <summary>
	/// Describes an actor: its shapes, and a body when it is dynamic.
	/// </summary>
	public class ActorDescription : IDisposable
	{
		private unsafe NxActorDesc* _desc;
		private BodyDescription _body;

		public unsafe ActorDescription()
		{
			_desc = NativeMethods.NxActorDesc_New();
			Shapes = new ShapeDescriptionCollection(this);
		}

		public unsafe BodyDescription BodyDescription
		{
			get { return _body; }
			set
			{
				_body = value;
				// Only the body's native pointer is stored, so the BodyDescription has to stay
				// undisposed while this description is in use. Null leaves the description without
				// a body.
				_desc->body = value == null ? null : value.UnmanagedPointer;
			}
		}

		public ShapeDescriptionCollection Shapes { get; private set; }

		public unsafe ActorFlag Flags
		{
			get { return (ActorFlag)_desc->flags; }
			set { _desc->flags = (uint)value; }
		}

		internal unsafe NxActorDesc* UnmanagedPointer
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				NxActorDesc* desc = _desc;
				_desc = null;
				// Only the native description is deleted; the shape and body descriptions are left
				// to their own Dispose calls.
				NativeMethods.delete(desc);
			}
		}
	}

	/// <summary>
	/// The shapes of an actor description; each one added is handed to the native description.
	/// </summary>
	public class ShapeDescriptionCollection : IEnumerable<ShapeDescription>
	{
		private readonly ActorDescription _owner;
		private readonly List<ShapeDescription> _shapes = new List<ShapeDescription>();

		internal ShapeDescriptionCollection(ActorDescription owner)
		{
			_owner = owner;
		}

		public unsafe void Add(ShapeDescription shape)
		{
			_shapes.Add(shape);
			// Kept in the managed list and pushed onto the native description. Nothing is ever
			// removed, and adding the same shape twice pushes it twice.
			NativeMethods.NxActorDesc_pushShape(_owner.UnmanagedPointer, shape.UnmanagedPointer);
		}

		public IEnumerator<ShapeDescription> GetEnumerator()
		{
			return _shapes.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class BodyDescription : IDisposable
	{
		private unsafe NxBodyDesc* _desc;

		public unsafe BodyDescription()
		{
			_desc = NativeMethods.NxBodyDesc_New();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the native description exists before Mass
		/// writes into it.
		/// </summary>
		public BodyDescription(float mass) : this()
		{
			Mass = mass;
		}

		public unsafe float Mass
		{
			get { return _desc->mass; }
			set { _desc->mass = value; }
		}

		public unsafe BodyFlag BodyFlags
		{
			get { return (BodyFlag)_desc->flags; }
			set { _desc->flags = (uint)value; }
		}

		internal unsafe NxBodyDesc* UnmanagedPointer
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				NxBodyDesc* desc = _desc;
				_desc = null;
				NativeMethods.delete(desc);
			}
		}
	}
}
