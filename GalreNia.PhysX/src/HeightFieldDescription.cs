using System;

namespace GalreNia.PhysX
{
	/// <summary>
	/// Descriptor object for Height Field objects.
	/// </summary>
	public class HeightFieldDescription : IDisposable
	{
		private unsafe NxHeightFieldDesc* _heightFieldDesc;
		private HeightFieldSample[] _samples;

		public unsafe HeightFieldDescription()
		{
			_heightFieldDesc = NativeMethods.NxHeightFieldDesc_New();
		}


		private unsafe void _Dispose()
		{
			if(_heightFieldDesc != null)
			{
				// The field is cleared before the native delete, so calling Dispose twice deletes
				// the native descriptor once.
				NxHeightFieldDesc* _heightFieldDescPtr = _heightFieldDesc;
				_heightFieldDesc = null;

				NativeMethods.NxHeightFieldDesc_Delete(_heightFieldDescPtr);
			}
		}


		private void Destruct()
		{
			_Dispose();
		}


		/// <summary>
		/// Sets the object to the default.
		/// </summary>
		public unsafe void SetToDefault() {
			NativeMethods.NxHeightFieldDesc_SetToDefault(_heightFieldDesc);

			// Samples is dropped together with the native defaults, so it reads null until it is
			// filled again.
			_samples = null;
		}


		/// <summary>
		/// Returns true if the current set of members are valid.
		/// </summary>
		/// <returns>True if valid</returns>
		public unsafe bool IsValid() {
			return NativeMethods.NxHeightFieldDesc_IsValid(_heightFieldDesc);
		}

		/// <summary>
		/// Defines the number of vertex rows in the height data.
		/// </summary>
		public unsafe Int32 NumberOfRows {
			// Reads and writes the native descriptor directly; valid only until Dispose sets the
			// pointer to null.
			get { return _heightFieldDesc->NumberOfRows; }
			set { _heightFieldDesc->NumberOfRows = value; }
		}

		/// <summary>
		/// Gets the height field samples.
		/// </summary>
		public HeightFieldSample[] Samples {
			// Returns the stored array itself, so changes made by a caller show up here.
			get { return _samples; }
		}


		/// <summary>
		/// Gets the internal NxHeightFieldDesc pointer.
		/// </summary>
		internal unsafe NxHeightFieldDesc* UnmanagedPointer {
			get { return _heightFieldDesc; }
		}


		#region IDisposable

		protected virtual void Dispose(bool disposing)
		{
			// Either path releases the native descriptor; the flag makes no difference to what is
			// freed.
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
