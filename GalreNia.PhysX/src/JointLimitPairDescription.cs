/*
 * Pairs two JointLimitDescription values as the low and high limits of a two-sided joint. Because
 * these are structs, Low and High return copies, so a limit is changed by assigning a whole
 * JointLimitDescription back to the property.
 */
namespace GalreNia.PhysX
{
    /// <summary>
    /// Structure for setting up the hard limit points of two sided joints.
    /// </summary>
    public struct JointLimitPairDescription
    {
        JointLimitDescription _low, _high;

        #region Constructors

        public JointLimitPairDescription(JointLimitDescription low, JointLimitDescription high)
        {
            this._low = low;
            this._high = high;
        }

        #endregion

        #region Properties

        public JointLimitDescription Low
        {
            get { return _low; }
            set { _low = value; }
        }

        public JointLimitDescription High
        {
            get { return _high; }
            set { _high = value; }
        }

        #endregion

    }
}
