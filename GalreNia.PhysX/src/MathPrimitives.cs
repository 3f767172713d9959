/*
 * Value types for vectors and poses, with implicit conversions to and from the XNA Vector3 and
 * Matrix, and internal conversions to the native NxVec3 and NxMat34. The native pose holds only a
 * 3×3 rotation and a translation. Converting to native therefore drops the fourth column, and
 * converting back fills it with 0, 0, 0, 1.
 */
namespace GalreNia.PhysX.MathPrimitives
{
	/// <summary>
	/// A vector as the SDK takes it; converts to and from the XNA vector.
	/// </summary>
	public struct Vector3
	{
		/// <summary>
		/// Chaining to this() zero-initialises the struct so its auto-properties can be assigned in
		/// the constructor.
		/// </summary>
		public Vector3(float x, float y, float z) : this()
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float X { get; set; }
		public float Y { get; set; }
		public float Z { get; set; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }

		public float Length()
		{
			// For example, (3, 4, 0) gives the square root of 25, which is 5.
			return (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public static implicit operator Microsoft.Xna.Framework.Vector3(Vector3 v) { return new Microsoft.Xna.Framework.Vector3(v.X, v.Y, v.Z); }
		public static implicit operator Vector3(Microsoft.Xna.Framework.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

		internal NxVec3 ToNative()
		{
			return new NxVec3 { x = X, y = Y, z = Z };
		}

		internal static Vector3 FromNative(NxVec3 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}
	}

	/// <summary>
	/// A pose in row-vector form (translation in M41..M43), as XNA keeps it; converts to and from the XNA matrix.
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static implicit operator Microsoft.Xna.Framework.Matrix(Matrix m)
		{
			return new Microsoft.Xna.Framework.Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
				m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
		}

		public static implicit operator Matrix(Microsoft.Xna.Framework.Matrix m)
		{
			return new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
				m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
		}

		internal NxMat34 ToNative()
		{
			// M14, M24, M34 and M44 are not carried over; M41 to M43 become the translation t.
			return new NxMat34 { m11 = M11, m12 = M12, m13 = M13, m21 = M21, m22 = M22, m23 = M23,
				m31 = M31, m32 = M32, m33 = M33, t = new NxVec3 { x = M41, y = M42, z = M43 } };
		}

		internal static Matrix FromNative(NxMat34 m)
		{
			// For example, a translation of (1, 2, 3) lands in M41 to M43 with M44 set to 1, as
			// XNA's row-vector form expects.
			return new Matrix(m.m11, m.m12, m.m13, 0, m.m21, m.m22, m.m23, 0, m.m31, m.m32, m.m33, 0, m.t.x, m.t.y, m.t.z, 1);
		}
	}
}
