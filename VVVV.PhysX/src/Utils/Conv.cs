/*
 * Converts vectors, colours and 4x4 matrices between SlimDX, vvvv and PhysX types by copying
 * components in the same order, narrowing doubles to float where vvvv types are the source.
 */
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;

namespace VVVV.PhysX.Utils
{
    public static class Conv
    {
        /// <summary>
        /// Builds a new array of the same length and converts each vector component by component.
        /// </summary>
        public static GalreNia.PhysX.MathPrimitives.Vector3[] SlimDXVector3sToPhysX(SlimDX.Vector3[] vectors)
        {
            GalreNia.PhysX.MathPrimitives.Vector3[] res = new GalreNia.PhysX.MathPrimitives.Vector3[vectors.Length];
            for (int i = 0; i < res.Length; i++)
            {
                SlimDX.Vector3 vec = vectors[i];
                res[i] = new GalreNia.PhysX.MathPrimitives.Vector3(vec.X, vec.Y, vec.Z);
            }

            return res;
        }

        public static SlimDX.Vector3 PhysXToSlimDxVector3(GalreNia.PhysX.MathPrimitives.Vector3 vec)
        {
            return new SlimDX.Vector3(vec.X, vec.Y, vec.Z);
        }

        public static GalreNia.PhysX.MathPrimitives.Vector3 SlimDXVector3ToPhysX(SlimDX.Vector3 vector)
        {
            return new GalreNia.PhysX.MathPrimitives.Vector3(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// RGBAColor channels are doubles, so each is narrowed to float; R, G, B and A map to X, Y,
        /// Z and W.
        /// </summary>
        public static SlimDX.Vector4 RGBAColorToVector4(RGBAColor col)
        {
            return new SlimDX.Vector4((float)col.R, (float)col.G, (float)col.B, (float)col.A);
        }

        public static Matrix4x4 PhysXToVVVVMatrix4x4(GalreNia.PhysX.MathPrimitives.Matrix mat)
        {
            return new Matrix4x4(mat.M11, mat.M12, mat.M13, mat.M14, mat.M21, mat.M22, mat.M23, mat.M24, mat.M31, mat.M32, mat.M33, mat.M34, mat.M41, mat.M42, mat.M43, mat.M44);
        }

        public static GalreNia.PhysX.MathPrimitives.Matrix VVVVToPhysXMatrix4x4(Matrix4x4 mat)
        {
            // Row k of the vvvv matrix becomes row k of the PhysX matrix, as PhysXToVVVVMatrix4x4
            // copies it; values are narrowed to float.
            return new GalreNia.PhysX.MathPrimitives.Matrix((float)mat.m11, (float)mat.m12, (float)mat.m13, (float)mat.m14, (float)mat.m21, (float)mat.m22, (float)mat.m23, (float)mat.m24, (float)mat.m31, (float)mat.m32, (float)mat.m33, (float)mat.m34, (float)mat.m41, (float)mat.m42, (float)mat.m43, (float)mat.m44);
        }

        /// <summary>
        /// Goes through the vvvv Matrix4x4 form, so the components pass from float to double and
        /// back.
        /// </summary>
        public static SlimDX.Matrix PhysXToSlimDxMatrix4x4(GalreNia.PhysX.MathPrimitives.Matrix mat)
        {
            return PhysXToVVVVMatrix4x4(mat).ToSlimDXMatrix();
        }

        public static GalreNia.PhysX.MathPrimitives.Vector3 SlimDxToPhysXVector3(SlimDX.Vector3 vec)
        {
            return new GalreNia.PhysX.MathPrimitives.Vector3(vec.X, vec.Y, vec.Z);
        }

        /// <summary>
        /// Extension method, so it can be called as matrix.SlimDxToPhysXMatrix4x4(); each element
        /// Mrc is copied to the same position.
        /// </summary>
        public static GalreNia.PhysX.MathPrimitives.Matrix SlimDxToPhysXMatrix4x4(this SlimDX.Matrix mar)
        {
            return new GalreNia.PhysX.MathPrimitives.Matrix(mar.M11, mar.M12, mar.M13, mar.M14, mar.M21, mar.M22, mar.M23, mar.M24, mar.M31, mar.M32, mar.M33, mar.M34, mar.M41, mar.M42, mar.M43, mar.M44);
        }
    }
}
