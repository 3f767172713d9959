/*
 * Thin wrapper over a native prismatic joint descriptor. JointDescription stores the pointer as a
 * base descriptor, and UnmanagedPointer casts it back.
 */
namespace GalreNia.PhysX
{
    public class PrismaticJointDescription : JointDescription
    {
        internal unsafe PrismaticJointDescription(NxPrismaticJointDesc* desc)
            : base((NxJointDesc*)desc)
        {

        }

        internal unsafe NxPrismaticJointDesc* UnmanagedPointer
        {
            get
            {
                return (NxPrismaticJointDesc*)base.UnmanagedPointer;
            }
        }
    }
}
