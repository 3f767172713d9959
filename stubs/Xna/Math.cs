// Stand-in for the XNA Framework 3.1 maths types: vectors, matrices and quaternions computed for real, in XNA's
// right-handed, row-vector convention (a point is transformed as v * M, translation in M41..M43).
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public static float ToRadians(float degrees) { return degrees * (float)(Math.PI / 180.0); }
    }

    [System.ComponentModel.TypeConverter(typeof(FieldsConverter))]
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 v, float s) { return new Vector2(v.X * s, v.Y * s); }
    }

    [System.ComponentModel.TypeConverter(typeof(FieldsConverter))]
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }
        public static Vector3 Backward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 Left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 Right { get { return new Vector3(1, 0, 0); } }

        public float LengthSquared() { return X * X + Y * Y + Z * Z; }

        public static Vector3 Normalize(Vector3 v) { return v * (1f / (float)Math.Sqrt(v.LengthSquared())); }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static Vector3 Transform(Vector3 v, Matrix m)
        {
            return new Vector3(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                               v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                               v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43);
        }

        public static Vector3 TransformNormal(Vector3 v, Matrix m)
        {
            return new Vector3(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                               v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                               v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }

        public static Vector3 Multiply(Vector3 v, float s) { return v * s; }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public static Quaternion Identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion CreateFromRotationMatrix(Matrix m)
        {
            float trace = m.M11 + m.M22 + m.M33;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((m.M23 - m.M32) / s, (m.M31 - m.M13) / s, (m.M12 - m.M21) / s, s / 4f);
            }
            if (m.M11 >= m.M22 && m.M11 >= m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33) * 2f;
                return new Quaternion(s / 4f, (m.M12 + m.M21) / s, (m.M13 + m.M31) / s, (m.M23 - m.M32) / s);
            }
            if (m.M22 > m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33) * 2f;
                return new Quaternion((m.M21 + m.M12) / s, s / 4f, (m.M32 + m.M23) / s, (m.M31 - m.M13) / s);
            }
            float t = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22) * 2f;
            return new Quaternion((m.M31 + m.M13) / t, (m.M32 + m.M23) / t, t / 4f, (m.M12 - m.M21) / t);
        }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); } }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateScale(float x, float y, float z) { return new Matrix(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1); }
        public static Matrix CreateScale(Vector3 scale) { return CreateScale(scale.X, scale.Y, scale.Z); }

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float near, float far)
        {
            return new Matrix(2 / (right - left), 0, 0, 0, 0, 2 / (top - bottom), 0, 0, 0, 0, 1 / (near - far), 0,
                (left + right) / (left - right), (top + bottom) / (bottom - top), near / (near - far), 1);
        }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return FromArray(r);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return Multiply(a, b); }

        public static Matrix CreateTranslation(Vector3 p)
        {
            Matrix m = Identity;
            m.Translation = p;
            return m;
        }

        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(position - target);
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -Vector3.Dot(x, position), -Vector3.Dot(y, position), -Vector3.Dot(z, position), 1);
        }

        /// <summary>
        /// This stub checks none of its arguments, unlike XNA, which throws
        /// ArgumentOutOfRangeException when the field of view is not strictly between 0 and pi,
        /// when either distance is not positive, or when near is not less than far.
        /// </summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far)
        {
            float yScale = 1f / (float)Math.Tan(fieldOfView / 2f);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = far / (near - far);
            m.M34 = -1;
            m.M43 = near * far / (near - far);
            return m;
        }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
            float xy = q.X * q.Y, zw = q.Z * q.W, zx = q.Z * q.X, yw = q.Y * q.W, yz = q.Y * q.Z, xw = q.X * q.W;
            return new Matrix(1 - 2 * (yy + zz), 2 * (xy + zw), 2 * (zx - yw), 0,
                              2 * (xy - zw), 1 - 2 * (zz + xx), 2 * (yz + xw), 0,
                              2 * (zx + yw), 2 * (yz - xw), 1 - 2 * (yy + xx), 0,
                              0, 0, 0, 1);
        }

        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            float cy = (float)Math.Cos(yaw / 2), sy = (float)Math.Sin(yaw / 2);
            float cp = (float)Math.Cos(pitch / 2), sp = (float)Math.Sin(pitch / 2);
            float cr = (float)Math.Cos(roll / 2), sr = (float)Math.Sin(roll / 2);
            return CreateFromQuaternion(new Quaternion(cy * sp * cr + sy * cp * sr, sy * cp * cr - cy * sp * sr,
                                                       cy * cp * sr - sy * sp * cr, cy * cp * cr + sy * sp * sr));
        }

        public static Matrix Invert(Matrix matrix)
        {
            // Gauss-Jordan elimination with partial pivoting on [M | I].
            float[] m = matrix.ToArray(), inv = Identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(m[r * 4 + c]) > Math.Abs(m[p * 4 + c])) p = r;
                for (int k = 0; k < 4; k++)
                {
                    float t = m[c * 4 + k]; m[c * 4 + k] = m[p * 4 + k]; m[p * 4 + k] = t;
                    t = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = t;
                }
                float d = m[c * 4 + c];
                for (int k = 0; k < 4; k++) { m[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    float f = m[r * 4 + c];
                    for (int k = 0; k < 4; k++) { m[r * 4 + k] -= f * m[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return FromArray(inv);
        }

        float[] ToArray()
        {
            return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        static Matrix FromArray(float[] r)
        {
            return new Matrix(r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8], r[9], r[10], r[11], r[12], r[13], r[14], r[15]);
        }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }
}
