using System;
using System.Collections.Generic;
using GalreNia.PhysX.MathPrimitives;

namespace GalreNia.PhysX
{
	/// <summary>
	/// A rigid body in a scene: static, or dynamic when it was described with a body.
	/// </summary>
	public class Actor : IDisposable
	{
		private readonly Scene _scene;
		private unsafe NxActor* _actor;

		internal unsafe Actor(Scene scene, NxActor* actor)
		{
			_scene = scene;
			_actor = actor;
		}

		public unsafe Matrix GlobalPose
		{
			get { return Matrix.FromNative(NativeMethods.NxActor_getGlobalPose(_actor)); }
			set { NativeMethods.NxActor_setGlobalPose(_actor, value.ToNative()); }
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
				NxActor* actor = _actor;
				_actor = null;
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
				_desc->body = value == null ? null : value.UnmanagedPointer;
			}
		}

		public ShapeDescriptionCollection Shapes { get; private set; }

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

		public BodyDescription(float mass) : this()
		{
			Mass = mass;
		}

		public unsafe float Mass
		{
			get { return _desc->mass; }
			set { _desc->mass = value; }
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
