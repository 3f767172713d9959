// Stand-in for the XNA Framework 3.1 graphics and content: colours with their real values; a graphics device that
// keeps its settings and render state and draws nothing; effects whose parameters keep their values by name; models,
// vertex and index buffers that keep their data; and a content manager that reads effects and models from the
// stand-in's own plain text forms (an effect file lists "technique NAME" and "parameter NAME" lines; a model file
// lists "vertex X Y Z" and "triangle A B C" lines).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    [TypeConverter(typeof(FieldsConverter))]
    public struct Color
    {
        public byte R, G, B, A;

        public Color(byte r, byte g, byte b) { R = r; G = g; B = b; A = 255; }
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }

        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
        public static Color DarkGray { get { return new Color(169, 169, 169); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color DarkBlue { get { return new Color(0, 0, 139); } }
    }

    public enum DeviceType { Hardware = 1, Reference = 2 }
    public enum DepthFormat { Depth24 = 77 }
    public enum PresentInterval { Default = 0 }
    public enum SurfaceFormat { Color = 1 }
    public enum CullMode { None = 1, CullClockwiseFace = 2, CullCounterClockwiseFace = 3 }
    public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }
    public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }
    public enum BufferUsage { None = 0, WriteOnly = 8 }
    public enum VertexElementFormat { Single = 0, Vector2 = 1, Vector3 = 2, Vector4 = 3, Color = 4 }
    public enum VertexElementMethod { Default = 0 }
    public enum VertexElementUsage { Position = 0, Normal = 3, TextureCoordinate = 5, Color = 10 }

    public class PresentationParameters
    {
        public bool IsFullScreen { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public DepthFormat AutoDepthStencilFormat { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public PresentInterval PresentationInterval { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }

        public PresentationParameters Clone() { return (PresentationParameters)MemberwiseClone(); }
    }

    public class RenderState
    {
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public FillMode FillMode { get; set; }
    }

    public class VertexStream
    {
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride) { }
    }

    /// <summary>
    /// The device keeps its presentation settings and render state; it draws nothing.
    /// </summary>
    public class GraphicsDevice
    {
        internal Action reset;

        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
            RenderState = new RenderState();
            Vertices = new[] { new VertexStream() };
        }

        public Viewport Viewport { get; private set; }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStream[] Vertices { get; private set; }

        private readonly System.Diagnostics.Stopwatch sinceLastPresent = System.Diagnostics.Stopwatch.StartNew();

        public void Clear(Color color) { }

        /// <summary>
        /// Waits for the next vertical retrace at 60 Hz, as presenting with the default interval does.
        /// </summary>
        public void Present()
        {
            int wait = 1000 / 60 - (int)sinceLastPresent.ElapsedMilliseconds;
            if (wait > 0)
                System.Threading.Thread.Sleep(wait);
            sinceLastPresent.Restart();
        }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) { }

        /// <summary>
        /// Takes the new settings and tells the device's manager, as a reset device does.
        /// </summary>
        public void Reset(PresentationParameters presentationParameters)
        {
            Viewport = new Viewport { Width = presentationParameters.BackBufferWidth, Height = presentationParameters.BackBufferHeight };
            if (reset != null)
                reset();
        }
    }

    public abstract class GraphicsResource : IDisposable
    {
        /// <summary>
        /// Dispose does nothing here. In XNA it releases the resource and sets IsDisposed.
        /// </summary>
        public void Dispose() { }
    }

    public class Texture : GraphicsResource { }

    /// <summary>
    /// Resolves the include files of effects being compiled; the stand-in compiles no effects.
    /// </summary>
    public abstract class CompilerIncludeHandler
    {
        public abstract Stream Open(CompilerIncludeHandlerType includeType, string filename);
    }

    public enum CompilerIncludeHandlerType { Local, System }
    public class Texture2D : Texture { }
    public class SpriteBatch : GraphicsResource { }
    public class EffectPool { }

    public struct VertexElement
    {
        public short Stream, Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementMethod VertexElementMethod;
        public VertexElementUsage VertexElementUsage;
        public byte UsageIndex;

        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream; Offset = offset; VertexElementFormat = elementFormat; VertexElementMethod = elementMethod; VertexElementUsage = elementUsage; UsageIndex = usageIndex;
        }
    }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }

    public struct VertexPositionColorTexture
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position; Color = color; TextureCoordinate = textureCoordinate;
        }

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }

    /// <summary>
    /// A buffer of bytes that values are written to and read from as they lie in memory.
    /// </summary>
    public abstract class DataBuffer : GraphicsResource
    {
        internal byte[] data = new byte[0];

        public void SetData<T>(T[] values) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            if (data.Length < values.Length * size)
                data = new byte[values.Length * size];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                for (int i = 0; i < values.Length; i++)
                    Marshal.StructureToPtr(values[i], handle.AddrOfPinnedObject() + i * size, false);
            }
            finally { handle.Free(); }
        }

        protected void Read<T>(int offsetInBytes, T[] values, int startIndex, int elementCount, int stride) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            if (offsetInBytes < 0 || offsetInBytes + (elementCount - 1) * stride + size > data.Length)
                throw new ArgumentOutOfRangeException("offsetInBytes", "The data to read lies past the end of the buffer.");
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                for (int i = 0; i < elementCount; i++)
                    values[startIndex + i] = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject() + offsetInBytes + i * stride, typeof(T));
            }
            finally { handle.Free(); }
        }
    }

    public class VertexBuffer : DataBuffer
    {
        internal VertexBuffer() { }

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) { data = new byte[sizeInBytes]; }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            Read(offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }

    public class IndexBuffer : DataBuffer
    {
        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount) where T : struct
        {
            Read(offsetInBytes, data, startIndex, elementCount, Marshal.SizeOf(typeof(T)));
        }
    }

    /// <summary>
    /// A named effect parameter that keeps the value last set.
    /// </summary>
    public class EffectParameter
    {
        internal EffectParameter(string name) { Name = name; }

        public string Name { get; private set; }
        public object Value { get; private set; }

        public void SetValue(bool value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture value) { Value = value; }

        public bool GetValueBoolean() { return Value is bool && (bool)Value; }
    }

    public class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        private readonly List<EffectParameter> parameters = new List<EffectParameter>();

        internal void Add(string name) { parameters.Add(new EffectParameter(name)); }

        /// <summary>
        /// The parameter of that name; null when the effect has none.
        /// </summary>
        public EffectParameter this[string name] { get { return parameters.FirstOrDefault(p => p.Name == name); } }

        public IEnumerator<EffectParameter> GetEnumerator() { return parameters.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectTechnique
    {
        /// <summary>
        /// Each technique has exactly one pass here. In XNA a technique has the passes its effect
        /// file declares.
        /// </summary>
        internal EffectTechnique(string name) { Name = name; Passes = new List<EffectPass> { new EffectPass() }; }

        public string Name { get; private set; }
        public List<EffectPass> Passes { get; private set; }
    }

    public class Effect : GraphicsResource
    {
        internal Effect(IEnumerable<string> techniques, IEnumerable<string> parameters)
        {
            Techniques = techniques.Select(t => new EffectTechnique(t)).ToList();
            Parameters = new EffectParameterCollection();
            foreach (string p in parameters)
                Parameters.Add(p);
            CurrentTechnique = Techniques.FirstOrDefault();
        }

        public EffectParameterCollection Parameters { get; private set; }
        public List<EffectTechnique> Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin() { }
        public void End() { }
    }

    /// <summary>
    /// The built-in effect: its properties are its parameters of the same names.
    /// </summary>
    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(new[] { "BasicEffect" }, new[] { "World", "View", "Projection", "DiffuseColor", "AmbientLightColor", "Alpha", "LightingEnabled" })
        {
        }

        /// <summary>
        /// These properties can only be set here and cover just the parameters listed above. XNA's
        /// BasicEffect properties can also be read, and it has more of them, such as EmissiveColor
        /// and SpecularColor.
        /// </summary>
        public float Alpha { set { Parameters["Alpha"].SetValue(value); } }
        public Vector3 DiffuseColor { set { Parameters["DiffuseColor"].SetValue(value); } }
        public Vector3 AmbientLightColor { set { Parameters["AmbientLightColor"].SetValue(value); } }
        public bool LightingEnabled { set { Parameters["LightingEnabled"].SetValue(value); } }
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
    }

    public class ModelMeshPart
    {
        public int NumVertices { get; internal set; }
        public int StreamOffset { get; internal set; }
        public int BaseVertex { get; internal set; }
        public int VertexStride { get; internal set; }
        public int PrimitiveCount { get; internal set; }
        public int StartIndex { get; internal set; }
        public Effect Effect { get; set; }
    }

    public class ModelMesh
    {
        public List<ModelMeshPart> MeshParts { get; internal set; }
        public VertexBuffer VertexBuffer { get; internal set; }
        public IndexBuffer IndexBuffer { get; internal set; }
        public BoundingSphere BoundingSphere { get; internal set; }

        /// <summary>
        /// Draws nothing. In XNA it draws every part with that part's effect.
        /// </summary>
        public void Draw() { }
    }

    public class Model
    {
        public List<ModelMesh> Meshes { get; internal set; }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    using Microsoft.Xna.Framework.Graphics;

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    /// <summary>
    /// Loads effects and models from the stand-in's plain text files (NAME.xnb under the root directory).
    /// </summary>
    public class ContentManager
    {
        public string RootDirectory { get; set; }

        /// <summary>
        /// Each call reads the file again and returns a new object. XNA's ContentManager keeps
        /// loaded assets, so loading one name twice gives the same instance, and it reads the
        /// binary XNB format rather than text.
        /// </summary>
        public T Load<T>(string assetName)
        {
            string path = Path.Combine(RootDirectory ?? "", assetName.Replace('\\', Path.DirectorySeparatorChar) + ".xnb");
            if (!File.Exists(path))
                throw new ContentLoadException("The content file " + path + " was not found.");
            string[][] lines = File.ReadAllLines(path).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(l => l.Length > 1).ToArray();
            if (typeof(T) == typeof(Effect))
                return (T)(object)new Effect(lines.Where(l => l[0] == "technique").Select(l => l[1]), lines.Where(l => l[0] == "parameter").Select(l => l[1]));
            if (typeof(T) == typeof(Model))
                return (T)(object)ReadModel(lines);
            throw new ContentLoadException("The stand-in loads no content of type " + typeof(T).Name + ".");
        }

        /// <summary>
        /// One mesh of one part: positions (12 bytes each) in its vertex buffer and 16-bit indices in its index buffer.
        /// </summary>
        private static Model ReadModel(string[][] lines)
        {
            Func<string, float> f = s => float.Parse(s, CultureInfo.InvariantCulture);
            Vector3[] points = lines.Where(l => l[0] == "vertex").Select(l => new Vector3(f(l[1]), f(l[2]), f(l[3]))).ToArray();
            short[] indices = lines.Where(l => l[0] == "triangle").SelectMany(l => l.Skip(1).Take(3).Select(short.Parse)).ToArray();
            VertexBuffer vertices = new VertexBuffer();
            vertices.SetData(points);
            IndexBuffer index = new IndexBuffer();
            index.SetData(indices);
            Vector3 center = points.Length == 0 ? new Vector3() : points.Aggregate((a, b) => a + b) * (1f / points.Length);
            float radius = points.Select(p => (float)Math.Sqrt((p - center).LengthSquared())).DefaultIfEmpty(0).Max();
            // StreamOffset, BaseVertex and StartIndex stay 0, and Effect stays null. A model
            // loaded by XNA gives each part an effect, a BasicEffect unless the model names
            // another.
            ModelMeshPart part = new ModelMeshPart { NumVertices = points.Length, VertexStride = 12, PrimitiveCount = indices.Length / 3 };
            ModelMesh mesh = new ModelMesh { MeshParts = new List<ModelMeshPart> { part }, VertexBuffer = vertices, IndexBuffer = index,
                BoundingSphere = new BoundingSphere { Center = center, Radius = radius } };
            return new Model { Meshes = new List<ModelMesh> { mesh } };
        }
    }

}

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Shows a vector or colour as its fields separated by commas, and reads it back, so a property grid edits it.
    /// </summary>
    public class FieldsConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType); }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s == null || context == null || context.PropertyDescriptor == null)
                return base.ConvertFrom(context, culture, value);
            Type type = context.PropertyDescriptor.PropertyType;
            string[] parts = s.Split(new[] { ';', ',' });
            object result = Activator.CreateInstance(type);
            System.Reflection.FieldInfo[] fields = type.GetFields();
            if (parts.Length != fields.Length)
                throw new FormatException("Expected " + fields.Length + " values separated by commas.");
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(result, Convert.ChangeType(parts[i].Trim(), fields[i].FieldType, CultureInfo.InvariantCulture));
            return result;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
                return string.Join(", ", value.GetType().GetFields().Select(f => Convert.ToString(f.GetValue(value), CultureInfo.InvariantCulture)));
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

// Namespaces the engine names in using lines; nothing of theirs is called.
namespace Microsoft.Xna.Framework.Audio { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Media { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Storage { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.GamerServices { internal static class NamespaceMarker { } }
