/*
 * Wraps a native revolute joint. The base Joint keeps the pointer as a generic joint, and
 * UnmanagedPointer casts it back to the revolute type.
 */
namespace GalreNia.PhysX
{
    public class RevoluteJoint : Joint
    {
        #region Constructors

        internal unsafe RevoluteJoint(NxRevoluteJoint* revoluteJoint)
            : base((NxJoint*)revoluteJoint)
        {
        }

        #endregion

        #region Interop

        internal unsafe NxRevoluteJoint* UnmanagedPointer
        {
            get
            {
                return (NxRevoluteJoint*)base.UnmanagedPointer;
            }
        }

        #endregion
    }
}
