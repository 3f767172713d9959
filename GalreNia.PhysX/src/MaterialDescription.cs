/*
 * Wraps a native material descriptor reached through a pointer and deletes it on disposal. Values
 * are read and written directly in native memory, except Name, which is kept only on the managed
 * side. SetToDefault resets the native struct through a native call and also clears Name, and
 * IsValid asks the native side. Both Dispose paths end in FreeUnmanaged.
 */
using System;

namespace GalreNia.PhysX
{
    public class MaterialDescription : IDisposable
    {
        #region Fields

        unsafe NxMaterialDesc* _desc;
        string _name;

        #endregion

        #region Constructors

        internal unsafe MaterialDescription(NxMaterialDesc* desc)
        {
            this._desc = desc;
        }

        #endregion

        #region Methods

        public unsafe void SetToDefault()
        {
            NativeMethods.NxuPhysicsCollection_NxuNxMaterialDescNxMaterialDesc(_desc);

            _name = null;
        }
        public unsafe bool IsValid()
        {
            return NativeMethods.NxuPhysicsCollection_NxuNxMaterialDescisValid(_desc);
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public unsafe float DynamicFriction
        {
            // Treats the first float of the native descriptor as the dynamic friction, so this
            // relies on that field sitting at offset zero in the native layout.
            get { return *(float*)_desc; }
            set { *(float*)_desc = value; }
        }        

        #endregion

        #region Interop

        internal unsafe NxMaterialDesc* UnmanagedPointer
        {
            get { return _desc; }
        }

        #endregion

        #region IDisposable

        private void OnDispose()
        {
            FreeUnmanaged();
        }

        private unsafe void FreeUnmanaged()
        {
            if (_desc != null)
            {
                NxMaterialDesc* desc = _desc;
                // The field is cleared before the native delete, so a second Dispose finds null
                // and does not free the same memory again.
                _desc = null;
                NativeMethods.delete(desc);
            }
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
