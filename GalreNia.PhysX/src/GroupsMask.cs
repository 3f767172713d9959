/*
 * Packs four 32-bit words into one mask value, 128 bits in all, each readable and writable on its
 * own.
 */
namespace GalreNia.PhysX
{
	public struct GroupsMask
	{
		#region Fields

		private uint _bits0;
		private uint _bits1;
		private uint _bits2;
		private uint _bits3;

		#endregion

		/// <summary>
		/// Bits0 takes the first argument and Bits3 the last; a default mask instead has all bits
		/// zero.
		/// </summary>
		public GroupsMask( uint bits0, uint bits1, uint bits2, uint bits3 )
		{
			this.Bits0 = bits0;
			this.Bits1 = bits1;
			this.Bits2 = bits2;
			this.Bits3 = bits3;
		}

		#region Properties

		public uint Bits0
		{
			get { return this._bits0; }
			set { this._bits0 = value; }
		}

		public uint Bits1
		{
			get { return this._bits1; }
			set { this._bits1 = value; }
		}

		public uint Bits2
		{
			get { return this._bits2; }
			set { this._bits2 = value; }
		}

		public uint Bits3
		{
			get { return this._bits3; }
			set { this._bits3 = value; }
		}

		#endregion
	}
}
