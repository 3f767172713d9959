/*
 * Thin wrapper over a native point-in-plane joint descriptor. JointDescription stores the pointer
 * as a base descriptor, and UnmanagedPointer casts it back.
 */
namespace GalreNia.PhysX
{
    public class PointInPlaneJointDescription : JointDescription
    {
        internal unsafe PointInPlaneJointDescription(NxPointInPlaneJointDesc* desc)
            : base((NxJointDesc*)desc)
        {

        }

        internal unsafe NxPointInPlaneJointDesc* UnmanagedPointer
        {
            get
            {
                return (NxPointInPlaneJointDesc*)base.UnmanagedPointer;
            }
        }
    }
}
