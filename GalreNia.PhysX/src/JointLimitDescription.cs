/*
 * Plain value type holding the three numbers that describe one hard limit point of a joint: the
 * limit value, its restitution and its hardness. The constructor stores the arguments unchanged
 * with no range check, and default(JointLimitDescription) has all three at zero.
 */
namespace GalreNia.PhysX
{
    /// <summary>
    /// Structure for setting up the hard limit points of a joint.
    /// </summary>
    public struct JointLimitDescription
    {
        float _value;
        float _restitution;
        float _hardness;

        #region Constructors

        public JointLimitDescription(float value, float restitution, float hardness)
        {
            this._value = value;
            this._restitution = restitution;
            this._hardness = hardness;
        }

        #endregion

        #region Properties

        public float Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public float Restitution
        {
            get { return _restitution; }
            set { _restitution = value; }
        }

        public float Hardness
        {
            get { return _hardness; }
            set { _hardness = value; }
        }

        #endregion

    }
}
