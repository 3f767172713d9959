using System;
using System.Diagnostics;

namespace GalreNia.PhysX
{
	/// <summary>
	/// Describes a configuration of PhysX SDK Params.
	/// </summary>
	public class CoreDescription : IDisposable
	{
		private unsafe NxPhysicsSDKDesc* _desc;

		/// <summary>
		/// Takes ownership of desc: Dispose deletes it natively, so the caller must not delete it
		/// as well.
		/// </summary>
		public unsafe CoreDescription() : this(NativeMethods.NxPhysicsSDKDesc_New()) {
		}

		internal unsafe CoreDescription(NxPhysicsSDKDesc* desc) {
			Debug.Assert(desc != null);

			_desc = desc;
		}

		private unsafe void _Dispose()
		{
			if(_desc != null)
			{
				// The field is cleared before the native delete, so a repeated Dispose call finds
				// null and skips deleting the same pointer again.
				NxPhysicsSDKDesc* _descPtr = _desc;
				_desc = null;

				NativeMethods.NxPhysicsSDKDesc_Delete(_descPtr);
			}
		}

		private void Destruct()
		{
			_Dispose();
		}


		/// <summary>
		/// Returns true if the current set of members are valid.
		/// </summary>
		/// <returns>True if valid</returns>
		public unsafe bool IsValid() {
			return NativeMethods.NxPhysicsSDKDesc_IsValid(_desc);
		}

		/// <summary>
		/// Sets the object to the default.
		/// </summary>
		public unsafe void SetToDefault() {
			NativeMethods.NxPhysicsSDKDesc_SetToDefault(_desc);
		}


		/// <summary>
		/// The hardware page size to use. Default is <code>0</code>.
		/// </summary>
		public unsafe Int32 HardwarePageSize
		{
			get	{
				// Valid only before Dispose, which sets the pointer to null.
				return (_desc->HardwarePageSize);
			}

			set { 
				_desc->HardwarePageSize = value;
			}
		}

		/// <summary>
		/// Gets the internal NxPhysicsSDKDesc pointer.
		/// </summary>
		internal unsafe NxPhysicsSDKDesc* UnmanagedPointer
		{
			get { 
				return (_desc);
			}
		}


		#region IDisposable

		/// <summary>
		/// Both branches end in the same native delete; disposing only tells whether the call came
		/// through Dispose().
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				Destruct();
			}
			else
			{
				_Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
