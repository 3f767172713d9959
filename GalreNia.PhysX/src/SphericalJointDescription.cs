/*
 * Thin wrapper over a native spherical joint descriptor. JointDescription stores the pointer as a
 * base descriptor, and UnmanagedPointer casts it back.
 */
namespace GalreNia.PhysX
{
    public class SphericalJointDescription : JointDescription
    {
        internal unsafe SphericalJointDescription(NxSphericalJointDesc* desc)
            : base((NxJointDesc*)desc)
        {

        }

        internal unsafe NxSphericalJointDesc* UnmanagedPointer
        {
            get
            {
                return (NxSphericalJointDesc*)base.UnmanagedPointer;
            }
        }
    }
}
