/*
 * Base class for user callbacks on joint breaks and on actors waking or sleeping, tied to a native
 * notify object through a pointer. Subclasses implement the three abstract methods. Dispose
 * deletes the native object once, whether it is called with disposing true or false.
 */
using System;

namespace GalreNia.PhysX
{
    public abstract partial class UserNotify : IDisposable
    {
        #region Fields

        private unsafe InternalUserNotify* _userNotify;

        #endregion

        #region Methods

        public abstract bool OnJointBreak(float breakingForce, Joint brokenJoint);

        public abstract bool OnWake(Actor[] actors);

        public abstract bool OnSleep(Actor[] actors);

        #endregion

        #region Interop

        internal unsafe InternalUserNotify* UnmanagedPointer
        {
            get { return _userNotify; }
        }

        #endregion

        #region IDisposable

        private unsafe void FreeUnmanaged()
        {
            if (_userNotify != null)
            {
                InternalUserNotify* userNotify = _userNotify;
                // Nulling the field before the delete makes repeated disposal a no-op instead of a
                // second delete of the same native object.
                _userNotify = null;
                NativeMethods.delete(userNotify);
            }
        }

        private void OnDispose()
        {
            FreeUnmanaged();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnDispose();
            }
            else
            {
                FreeUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
