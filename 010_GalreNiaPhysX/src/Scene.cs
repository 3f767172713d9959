using System;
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
			return actor == null ? null : new Actor(this, actor);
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
