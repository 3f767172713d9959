/*
 * Wraps a native revolute joint descriptor. JointDescription keeps it as a base descriptor
 * pointer, and UnmanagedPointer casts it back.
 */
namespace GalreNia.PhysX
{
    public class RevoluteJointDescription : JointDescription
    {
        #region Constructors

        internal unsafe RevoluteJointDescription(NxRevoluteJointDesc* desc)
            : base((NxJointDesc*)desc)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds no checks of its own, so the result is whatever the base descriptor check reports.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid();
        }

        #endregion

        #region Interop

        internal unsafe NxRevoluteJointDesc* UnmanagedPointer
        {
            get
            {
                return (NxRevoluteJointDesc*)base.UnmanagedPointer;
            }
        }

        #endregion
    }
}
