/*
 * Thin wrapper over a native pulley joint descriptor. JointDescription stores the pointer as a
 * base descriptor, and UnmanagedPointer casts it back.
 */
namespace GalreNia.PhysX
{
    public class PulleyJointDescription : JointDescription
    {
        internal unsafe PulleyJointDescription(NxPulleyJointDesc* desc)
            : base((NxJointDesc*)desc)
        {

        }

        internal unsafe NxPulleyJointDesc* UnmanagedPointer
        {
            get
            {
                return (NxPulleyJointDesc*)base.UnmanagedPointer;
            }
        }
    }
}
