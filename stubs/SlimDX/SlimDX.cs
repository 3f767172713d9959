// Stand-in for SlimDX: vectors and matrices computed for real in Direct3D's row-vector form (a point is
// transformed as v * M, translation in M41..M43), and DataStream over memory.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector3 && (Vector3)obj == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }

        /// <summary>
        /// The point (v, 1) times m.
        /// </summary>
        public static Vector4 Transform(Vector3 v, Matrix m)
        {
            return new Vector4(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                               v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                               v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43,
                               v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44);
        }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
    }

    /// <summary>
    /// A stream over a block of memory that values are written to as they lie in memory.
    /// </summary>
    public class DataStream : MemoryStream
    {
        public DataStream(byte[] buffer) : base(buffer) { }

        public void Write<T>(T value) where T : struct
        {
            byte[] bytes = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try { Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false); }
            finally { handle.Free(); }
            Write(bytes, 0, bytes.Length);
        }

        public void WriteRange<T>(T[] data) where T : struct
        {
            foreach (T value in data)
                Write(value);
        }
    }
}

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// The Direct3D9 device: a plain stand-in that draws nothing.
    /// </summary>
    public class Device { }

    public enum DeclarationType { Float2, Float3, Float4, Unused }
    public enum DeclarationMethod { Default }
    public enum DeclarationUsage { Position, Normal, Tangent, Binormal, Color, TextureCoordinate }
    [Flags] public enum MeshFlags { Use32Bit = 1, Dynamic = 2 }
    public enum LockFlags { None, Discard }

    public struct VertexElement
    {
        public short Stream, Offset;
        public DeclarationType Type;
        public DeclarationMethod Method;
        public DeclarationUsage Usage;
        public byte UsageIndex;

        public VertexElement(short stream, short offset, DeclarationType type, DeclarationMethod method, DeclarationUsage usage, byte usageIndex)
        {
            Stream = stream; Offset = offset; Type = type; Method = method; Usage = usage; UsageIndex = usageIndex;
        }

        public static VertexElement VertexDeclarationEnd { get { return new VertexElement(0xff, 0, DeclarationType.Unused, DeclarationMethod.Default, 0, 0); } }
    }

    /// <summary>
    /// A mesh keeps its vertex buffer, sized from the declaration's element types, and its index buffer; each lock
    /// gives a stream over the same memory.
    /// </summary>
    public class Mesh
    {
        private readonly byte[] vertices, indices;

        public Mesh(Device device, int faceCount, int vertexCount, MeshFlags options, VertexElement[] vertexDeclaration)
        {
            int stride = 0;
            foreach (VertexElement e in vertexDeclaration)
                stride += e.Type == DeclarationType.Float2 ? 8 : e.Type == DeclarationType.Float3 ? 12 : e.Type == DeclarationType.Float4 ? 16 : 0;
            vertices = new byte[vertexCount * stride];
            indices = new byte[faceCount * 3 * ((options & MeshFlags.Use32Bit) != 0 ? 4 : 2)];
        }

        public bool Disposed { get { return false; } }

        public DataStream LockVertexBuffer(LockFlags flags) { return new DataStream(vertices); }
        public DataStream LockIndexBuffer(LockFlags flags) { return new DataStream(indices); }
        public void UnlockVertexBuffer() { }
        public void UnlockIndexBuffer() { }
    }
}
