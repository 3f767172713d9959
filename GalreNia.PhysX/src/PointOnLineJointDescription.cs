/*
 * Thin wrapper over a native point-on-line joint descriptor. JointDescription stores the pointer
 * as a base descriptor, and UnmanagedPointer casts it back.
 */
namespace GalreNia.PhysX
{
    public class PointOnLineJointDescription : JointDescription
    {
        internal unsafe PointOnLineJointDescription(NxPointOnLineJointDesc* desc)
            : base((NxJointDesc*)desc)
        {

        }

        internal unsafe NxPointOnLineJointDesc* UnmanagedPointer
        {
            get
            {
                return (NxPointOnLineJointDesc*)base.UnmanagedPointer;
            }
        }
    }
}
