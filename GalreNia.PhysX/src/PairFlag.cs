/*
 * Holds two objects and a set of flag bits that apply to that pair. There are no setters, so the
 * values can be given only through the constructor.
 */
using System;

namespace GalreNia.PhysX
{
    public class PairFlag
    {
        #region Fields

        object _objectA;
        object _objectB;
        uint _flags;

        #endregion

        #region Constructors

        public PairFlag(object objectA, object objectB, uint flags)
        {
            this._objectA = objectA;
            this._objectB = objectB;
            this._flags = flags;
        }

        /// <summary>
        /// Leaves both objects null and Flags at zero.
        /// </summary>
        public PairFlag()
        {
        }

        #endregion

        #region Properties

        public object ObjectA
        {
            get { return _objectA; }
        }

        public object ObjectB
        {
            get { return _objectB; }
        }

        public uint Flags
        {
            get { return _flags; }
        }

        #endregion

    }
}
