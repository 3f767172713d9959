/*
 * Wraps a native foundation SDK pointer passed in by internal code and builds one RemoteDebugger
 * wrapper from it at construction. Disposing only clears the stored pointer and makes no native
 * release call.
 */
using System;

namespace GalreNia.PhysX
{
	/// <summary>
	/// The SDK Foundation class.
	/// </summary>
	public class Foundation : IDisposable
	{
		private unsafe NxFoundationSDK* _foundationSDK;
		private RemoteDebugger _remoteDebugger;

		internal unsafe Foundation(NxFoundationSDK* foundationSDK)
		{
			_foundationSDK = foundationSDK;
			// Fetched once here, so RemoteDebugger returns the same instance throughout, even
			// after disposal.
			_remoteDebugger = new RemoteDebugger(NativeMethods.NxFoundationSDK_getRemoteDebugger(foundationSDK));
		}


		private unsafe void _Dispose()
		{
			_foundationSDK = null;
		}

		private unsafe void Destruct()
		{
			_foundationSDK = null;
		}


		#region Properties

		public RemoteDebugger RemoteDebugger {
			get { return _remoteDebugger; }
		}


		/// <summary>
		/// Gets the underlying NxFoundationSDK pointer.
		/// </summary>
		internal unsafe NxFoundationSDK* UnmanagedPointer {
			// Yields null once either dispose path has run.
			get { return (_foundationSDK); }
		}
		#endregion

		#region IDisposable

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
