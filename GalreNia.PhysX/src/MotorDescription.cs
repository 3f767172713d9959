/*
 * Holds a joint motor's velocity target, maximum force and free-spin switch as managed values.
 * Assign copies them into a native motor descriptor when a native structure is needed.
 */
namespace GalreNia.PhysX
{
    /// <summary>
    /// Structure for setting up a joint motor.
    /// </summary>
    public struct MotorDescription
    {
        float _velocityTarget;
        float _maximumForce;
        bool _freeSpin;

        #region Constructors

        /// <summary>
        /// maxForce and freeSpinEnabled are stored as given, with no range check.
        /// </summary>
        public MotorDescription(float velocityTarget, float maxForce, bool freeSpinEnabled)
        {
            this._velocityTarget = velocityTarget;
            this._maximumForce = maxForce;
            this._freeSpin = freeSpinEnabled;
        }

        #endregion

        #region Interop

        /// <summary>
        /// Writes all three values into motorDesc through one native call, passing the bool as 1 or
        /// 0. It returns the same pointer, so the call can be used inline wherever a descriptor
        /// pointer is expected.
        /// </summary>
        internal static unsafe NxMotorDesc* Assign(NxMotorDesc* motorDesc, MotorDescription motorDescription)
        {
            NativeMethods.NxuPhysicsCollection_NxuNxMotorDescAssign(motorDesc, motorDescription.VelocityTarget, motorDescription.MaximumForce, motorDescription.FreeSpinEnabled ? 1 : 0);

            return motorDesc;
        }

        #endregion

        #region Methods

        public bool IsValid()
        {
            return true;
        }

        #endregion

        #region Properties

        public float VelocityTarget
        {
            get { return _velocityTarget; }
            set { _velocityTarget = value; }
        }

        public float MaximumForce
        {
            get { return _maximumForce; }
            set { _maximumForce = value; }
        }

        public bool FreeSpinEnabled
        {
            get { return _freeSpin; }
            set { _freeSpin = value; }
        }

        #endregion

    }
}
