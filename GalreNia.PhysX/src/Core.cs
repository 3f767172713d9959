using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace GalreNia.PhysX
{
	public enum HardwareVersion
	{
		None = 0,
		Athena = 0x00010000
	}

	public enum SimulationType
	{
		Software = 0,
		Hardware = 1
	}

	public enum PhysicsParameter
	{
		PenaltyForce = 0,
		SkinWidth = 1,
		ContinuousCollisionDetection = 64
	}

	/// <summary>
	/// The physics SDK: creates scenes and meshes.
	/// </summary>
	public class Core : IDisposable
	{
		private unsafe NxPhysicsSDK* _physicsSDK;
		private Foundation _foundation;
		private UserOutputStream _outputStream;

		/// <summary>
		/// Creates the SDK; errors from then on go to outputStream.
		/// </summary>
		public unsafe Core(CoreDescription description, UserOutputStream outputStream)
		{
			_outputStream = outputStream;
			_physicsSDK = NativeMethods.NxCreatePhysicsSDK(description.UnmanagedPointer,
				outputStream == null ? null : outputStream.UnmanagedPointer);
			if (_physicsSDK == null)
				throw new PhysXException("The physics SDK could not be created.");
			_foundation = new Foundation(NativeMethods.NxPhysicsSDK_getFoundationSDK(_physicsSDK));
		}

		public Foundation Foundation
		{
			get { return _foundation; }
		}

		public unsafe HardwareVersion HardwareVersion
		{
			get { return (HardwareVersion)NativeMethods.NxPhysicsSDK_getHWVersion(_physicsSDK); }
		}

		public unsafe void SetParameter(PhysicsParameter parameter, float value)
		{
			NativeMethods.NxPhysicsSDK_setParameter(_physicsSDK, (int)parameter, value);
		}

		public void SetParameter(PhysicsParameter parameter, bool value)
		{
			SetParameter(parameter, value ? 1f : 0f);
		}

		public unsafe Scene CreateScene(SceneDescription description)
		{
			NxScene* scene = NativeMethods.NxPhysicsSDK_createScene(_physicsSDK, description.UnmanagedPointer);
			return scene == null ? null : new Scene(this, scene);
		}

		/// <summary>
		/// Creates a triangle mesh from a stream that Cooking wrote; null when the stream holds none.
		/// </summary>
		public unsafe TriangleMesh CreateTriangleMesh(Stream stream)
		{
			NxTriangleMesh* mesh = NativeMethods.NxPhysicsSDK_createTriangleMesh(_physicsSDK, stream);
			return mesh == null ? null : new TriangleMesh(this, mesh);
		}

		/// <summary>
		/// Creates a convex mesh from a stream that Cooking wrote; null when the stream holds none.
		/// </summary>
		public unsafe ConvexMesh CreateConvexMesh(Stream stream)
		{
			NxConvexMesh* mesh = NativeMethods.NxPhysicsSDK_createConvexMesh(_physicsSDK, stream);
			return mesh == null ? null : new ConvexMesh(this, mesh);
		}

		/// <summary>
		/// Creates a cloth mesh from a stream that Cooking wrote; null when the stream holds none.
		/// </summary>
		public unsafe ClothMesh CreateClothMesh(Stream stream)
		{
			NxClothMesh* mesh = NativeMethods.NxPhysicsSDK_createClothMesh(_physicsSDK, stream);
			return mesh == null ? null : new ClothMesh(this, mesh);
		}

		internal unsafe NxPhysicsSDK* UnmanagedPointer
		{
			get { return _physicsSDK; }
		}

		#region IDisposable

		protected virtual unsafe void Dispose(bool disposing)
		{
			if (_physicsSDK != null)
			{
				NxPhysicsSDK* physicsSDK = _physicsSDK;
				_physicsSDK = null;
				_foundation.Dispose();
				NativeMethods.NxReleasePhysicsSDK(physicsSDK);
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
	/// The SDK's connection to a visual debugger.
	/// </summary>
	public class RemoteDebugger
	{
		private unsafe NxRemoteDebugger* _remoteDebugger;

		internal unsafe RemoteDebugger(NxRemoteDebugger* remoteDebugger)
		{
			_remoteDebugger = remoteDebugger;
		}

		/// <summary>
		/// Connects to the visual debugger on host, at its default port.
		/// </summary>
		public unsafe void Connect(string host)
		{
			NativeMethods.NxRemoteDebugger_connect(_remoteDebugger, host, 5425);
		}
	}
}
