using System;
using System.Collections.Generic;
using GalreNia.PhysX.MathPrimitives;

namespace GalreNia.PhysX
{
	public enum SimulationStatus
	{
		RigidBodyFinished = 1,
		AllFinished = 3
	}

	/// <summary>
	/// A scene of actors simulated together.
	/// </summary>
	public class Scene : IDisposable
	{
		private readonly Core _core;
		private unsafe NxScene* _scene;
		private readonly List<Actor> _actors = new List<Actor>();
		private UserContactReport _contactReport;
		private UserTriggerReport _triggerReport;

		internal unsafe Scene(Core core, NxScene* scene)
		{
			_core = core;
			_scene = scene;
		}

		/// <summary>
		/// Advances the simulation by elapsedTime seconds.
		/// </summary>
		public unsafe void Simulate(float elapsedTime)
		{
			NativeMethods.NxScene_simulate(_scene, elapsedTime);
		}

		public unsafe bool FetchResults(SimulationStatus status, bool block)
		{
			return NativeMethods.NxScene_fetchResults(_scene, (uint)status, block);
		}

		/// <summary>
		/// Creates an actor; null when the description is not valid, which the SDK reports to the output stream.
		/// </summary>
		public unsafe Actor CreateActor(ActorDescription description)
		{
			NxActor* actor = NativeMethods.NxScene_createActor(_scene, description.UnmanagedPointer);
			if (actor == null)
				return null;
			Actor created = new Actor(this, actor);
			_actors.Add(created);
			return created;
		}

		/// <summary>
		/// Every actor in the scene, whether created here or by instantiating a collection.
		/// </summary>
		public unsafe System.Collections.ObjectModel.ReadOnlyCollection<Actor> Actors
		{
			get
			{
				List<Actor> actors = new List<Actor>();
				for (int i = 0; i < NativeMethods.NxScene_getNbActors(_scene); i++)
				{
					NxActor* actor = NativeMethods.NxScene_getActor(_scene, i);
					Actor found = Actor.FromUnmanagedPointer(actor);
					if (found == null)
						_actors.Add(found = new Actor(this, actor));
					actors.Add(found);
				}
				return actors.AsReadOnly();
			}
		}

		internal void RemoveActor(Actor actor)
		{
			_actors.Remove(actor);
		}

		public unsafe Vector3 Gravity
		{
			get { return Vector3.FromNative(NativeMethods.NxScene_getGravity(_scene)); }
			set { NativeMethods.NxScene_setGravity(_scene, value.ToNative()); }
		}

		/// <summary>
		/// Receives, during the step, the contacts of actor pairs that SetActorPairFlags asked to be told of.
		/// </summary>
		public unsafe UserContactReport UserContactReport
		{
			get { return _contactReport; }
			set
			{
				_contactReport = value;
				NativeMethods.NxScene_setUserContactReport(_scene, value == null ? null : value.UnmanagedPointer);
			}
		}

		/// <summary>
		/// Receives, during the step, the shapes that enter and leave trigger shapes.
		/// </summary>
		public unsafe UserTriggerReport UserTriggerReport
		{
			get { return _triggerReport; }
			set
			{
				_triggerReport = value;
				NativeMethods.NxScene_setUserTriggerReport(_scene, value == null ? null : value.UnmanagedPointer);
			}
		}

		public unsafe void SetActorPairFlags(Actor actorA, Actor actorB, ContactPairFlag flags)
		{
			NativeMethods.NxScene_setActorPairFlags(_scene, actorA.UnmanagedPointer, actorB.UnmanagedPointer, (uint)flags);
		}

		public unsafe Cloth CreateCloth(ClothDescription description)
		{
			NxCloth* cloth = NativeMethods.NxScene_createCloth(_scene, description.UnmanagedPointer);
			return cloth == null ? null : new Cloth(this, cloth);
		}

		public unsafe Fluid CreateFluid(FluidDescription description)
		{
			NxFluid* fluid = NativeMethods.NxScene_createFluid(_scene, description.UnmanagedPointer);
			return fluid == null ? null : new Fluid(this, fluid, description.ParticleWriteData);
		}

		internal unsafe NxScene* UnmanagedPointer
		{
			get { return _scene; }
		}

		#region IDisposable

		protected virtual unsafe void Dispose(bool disposing)
		{
			if (_scene != null)
			{
				NxScene* scene = _scene;
				_scene = null;
				// The scene's actors go with it.
				foreach (Actor actor in _actors)
					actor.Released();
				_actors.Clear();
				NativeMethods.NxPhysicsSDK_releaseScene(_core.UnmanagedPointer, scene);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	public class SceneDescription : IDisposable
	{
		private unsafe NxSceneDesc* _desc;

		public unsafe SceneDescription()
		{
			_desc = NativeMethods.NxSceneDesc_New();
		}

		public unsafe Vector3 Gravity
		{
			get { return Vector3.FromNative(_desc->gravity); }
			set { _desc->gravity = value.ToNative(); }
		}

		/// <summary>
		/// Adds a static ground plane at y = 0.
		/// </summary>
		public unsafe bool GroundPlaneEnabled
		{
			get { return _desc->groundPlane != 0; }
			set { _desc->groundPlane = value ? 1 : 0; }
		}

		internal unsafe NxSceneDesc* UnmanagedPointer
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				NxSceneDesc* desc = _desc;
				_desc = null;
				NativeMethods.delete(desc);
			}
		}
	}
}
