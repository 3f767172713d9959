/*
 * Holds four float coefficients for constraining cloth, with a reset to zero and a range check;
 * IsValid's bool return is marshalled as a single byte for unmanaged callers.
 */
using System.Runtime.InteropServices;

namespace GalreNia.PhysX
{
	public struct ClothConstrainCoefficients
	{
		#region Fields
		
		private float _maximumDistance;
		private float _maximumDistanceBias;
		private float _collisionSphereRadius;
		private float _collisionSphereDistance;

		#endregion

		#region Methods

		/// <summary>
		/// Sets all four coefficients to zero, which IsValid accepts.
		/// </summary>
		public void SetToDefault()
		{
			this.MaximumDistance = 0.0f;
			this.MaximumDistanceBias = 0.0f;
			this.CollisionSphereRadius = 0.0f;
			this.CollisionSphereDistance = 0.0f;
		}
		[return: MarshalAs( UnmanagedType.U1 )]
		public bool IsValid()
		{
			// Only MaximumDistance and CollisionSphereRadius are checked: either being negative
			// fails, while the bias and sphere distance may hold any value.
			if( this.MaximumDistance < 0 )
				return false;
			else if( this.CollisionSphereRadius < 0 )
				return false;
			else
				return true;
		}

		#endregion

		#region Properties

		public float MaximumDistance
		{
			get { return this._maximumDistance; }
			set { this._maximumDistance = value; }
		}
		public float MaximumDistanceBias
		{
			get { return this._maximumDistanceBias; }
			set { this._maximumDistanceBias = value; }
		}
		public float CollisionSphereRadius
		{
			get { return this._collisionSphereRadius; }
			set { this._collisionSphereRadius = value; }
		}
		public float CollisionSphereDistance
		{
			get { return this._collisionSphereDistance; }
			set { this._collisionSphereDistance = value; }
		}

		#endregion
	}
}
