// Stand-in for the vvvv plug-in interfaces: the V1 value pins and host, the V2 attributes and pins, and the
// logger, the vvvv maths and colour types and the EX9 mesh node base, with the members the plug-in nodes use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VVVV.PluginInterfaces.V1
{
    public enum TSliceMode { Single, Dynamic }

    public enum TPinVisibility { False, OnlyInspector, Hidden, True }

    public interface IPluginEvaluate
    {
        void Evaluate(int SpreadMax);
    }

    public enum TLogType { Debug, Message, Warning, Error }

    public interface IPluginIO
    {
        string Name { get; }
        bool IsConnected { get; }
    }

    /// <summary>
    /// Told by the host when one of the node's output pins is connected or disconnected.
    /// </summary>
    public interface IPluginConnections
    {
        void ConnectPin(IPluginIO pin);
        void DisconnectPin(IPluginIO pin);
    }

    /// <summary>
    /// Asked by the host before the node is deleted.
    /// </summary>
    public interface IQueryDelete
    {
        bool DeleteMe();
    }

    public interface IValueIn : IPluginIO
    {
        bool PinIsChanged { get; }
        int SliceCount { get; }
        void GetValue(int index, out double value);
    }

    public interface IValueOut : IPluginIO
    {
        int SliceCount { set; }
        void SetValue(int index, double value);
    }

    public interface IPluginHost
    {
        void GetHostPath(out string Path);
        void CreateValueInput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueIn Pin);
        void CreateValueOutput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueOut Pin);
        void DeletePin(IPluginIO Pin);
    }
}

namespace VVVV.PluginInterfaces.V2
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginInfoAttribute : Attribute
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Shortcut { get; set; }
        public string Author { get; set; }
        public string Help { get; set; }
        public bool AutoEvaluate { get; set; }
    }

    public abstract class PinAttribute : Attribute
    {
        protected PinAttribute(string name) { Name = name; }

        public string Name { get; set; }
        public bool IsSingle { get; set; }
        public bool IsBang { get; set; }
        public double DefaultValue { get; set; }
        public double[] DefaultValues { get; set; }
        public string DefaultEnumEntry { get; set; }
        public string EnumName { get; set; }
        public int BinSize { get; set; }
        public int Order { get; set; }
        public bool AllowDefault { get; set; }
        public bool AsInt { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public class InputAttribute : PinAttribute
    {
        public InputAttribute(string name) : base(name) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public class OutputAttribute : PinAttribute
    {
        public OutputAttribute(string name) : base(name) { }
    }

    public interface ISpread<T> : IEnumerable<T>
    {
        T this[int index] { get; set; }
        int SliceCount { get; set; }
    }

    public class PinConnectionEventArgs : EventArgs { }
    public delegate void PinConnectionEventHandler(object sender, PinConnectionEventArgs args);
    public delegate void PinUpdatedEventHandler(object sender, EventArgs args);

    internal class PluginIO : V1.IPluginIO
    {
        public string Name { get; set; }
        public bool IsConnected { get; set; }
    }

    /// <summary>
    /// What the host does with a pin whatever its slice type.
    /// </summary>
    internal interface IHostPin
    {
        PluginIO IO { get; }
        object[] Slices { get; set; }
        void SetDefault(PinAttribute attribute);
        bool Sync();
        void RaiseConnected();
        void RaiseDisconnected();
        void RaiseUpdated();
    }

    /// <summary>
    /// A spread of slices; an index past the end wraps around, as vvvv spreads do. An empty spread reads the
    /// default value and ignores writes.
    /// </summary>
    public class Pin<T> : ISpread<T>, IHostPin
    {
        private readonly List<T> slices = new List<T> { default(T) };
        private T[] synced;
        private readonly PluginIO io = new PluginIO();

        public event PinConnectionEventHandler Connected;
        public event PinConnectionEventHandler Disconnected;
        public event PinUpdatedEventHandler Updated;

        public V1.IPluginIO PluginIO { get { return io; } }

        public int SliceCount
        {
            get { return slices.Count; }
            set
            {
                while (slices.Count > value) slices.RemoveAt(slices.Count - 1);
                while (slices.Count < value) slices.Add(default(T));
            }
        }

        public T this[int index]
        {
            get { return slices.Count == 0 ? default(T) : slices[Wrap(index)]; }
            set { if (slices.Count > 0) slices[Wrap(index)] = value; }
        }

        private int Wrap(int index)
        {
            int n = slices.Count;
            return ((index % n) + n) % n;
        }

        public IEnumerator<T> GetEnumerator() { return slices.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        PluginIO IHostPin.IO { get { return io; } }

        object[] IHostPin.Slices
        {
            get { return slices.Cast<object>().ToArray(); }
            set
            {
                slices.Clear();
                slices.AddRange(value.Select(v => v == null ? default(T) : (T)v));
            }
        }

        /// <summary>
        /// The one slice an unconnected input holds: the attribute's enum entry, values (one a field of a
        /// vector) or value.
        /// </summary>
        void IHostPin.SetDefault(PinAttribute attribute)
        {
            Type t = typeof(T);
            object value = null;
            if (attribute.DefaultEnumEntry != null && t.IsEnum)
                value = Enum.Parse(t, attribute.DefaultEnumEntry);
            else if (attribute.DefaultValues != null && t.IsValueType && !t.IsPrimitive)
            {
                value = Activator.CreateInstance(t);
                FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                for (int i = 0; i < fields.Length && i < attribute.DefaultValues.Length; i++)
                    fields[i].SetValue(value, Convert.ChangeType(attribute.DefaultValues[i], fields[i].FieldType));
            }
            else if (t == typeof(bool))
                value = attribute.DefaultValue != 0;
            else if (t.IsPrimitive)
                value = Convert.ChangeType(attribute.DefaultValue, t);
            if (value != null)
                slices[0] = (T)value;
        }

        /// <summary>
        /// Whether the slices differ from those of the last sync.
        /// </summary>
        bool IHostPin.Sync()
        {
            bool changed = synced == null || !synced.SequenceEqual(slices);
            synced = slices.ToArray();
            DiffPin<T> diff = this as DiffPin<T>;
            if (diff != null)
                diff.IsChanged = changed;
            return changed;
        }

        void IHostPin.RaiseConnected() { if (Connected != null) Connected(this, new PinConnectionEventArgs()); }
        void IHostPin.RaiseDisconnected() { if (Disconnected != null) Disconnected(this, new PinConnectionEventArgs()); }
        void IHostPin.RaiseUpdated() { if (Updated != null) Updated(this, EventArgs.Empty); }
    }

    /// <summary>
    /// A pin that tells whether its slices changed in this frame.
    /// </summary>
    public class DiffPin<T> : Pin<T>
    {
        public bool IsChanged { get; internal set; }
    }

    public interface IPluginHost2 : V1.IPluginHost
    {
        int GetID();
        void GetCurrentTime(out double currentTime);
    }
}

namespace VVVV.PluginInterfaces.V2.EX9
{
    /// <summary>
    /// A node that outputs a Direct3D9 mesh: the host asks for it each frame; it is created on the first request
    /// and after Reinitialize, and updated otherwise.
    /// </summary>
    public abstract class DXMeshOutPluginBase
    {
        private SlimDX.Direct3D9.Mesh mesh;

        protected DXMeshOutPluginBase(V1.IPluginHost host) { }

        protected abstract SlimDX.Direct3D9.Mesh CreateMesh(SlimDX.Direct3D9.Device device);
        protected abstract void UpdateMesh(SlimDX.Direct3D9.Mesh mesh);

        protected void Reinitialize() { mesh = null; }

        public SlimDX.Direct3D9.Mesh GetMesh(SlimDX.Direct3D9.Device device)
        {
            if (mesh == null)
                mesh = CreateMesh(device);
            else
                UpdateMesh(mesh);
            return mesh;
        }
    }
}

namespace VVVV.Utils.VColor
{
    public struct RGBAColor
    {
        public double R, G, B, A;
    }
}

namespace VVVV.Utils.VMath
{
    public struct Vector4D
    {
        /// <summary>
        /// A default Vector4D has a null array here, so reading any index throws, unlike vvvv's
        /// Vector4D, which keeps its four components as fields that start at zero.
        /// </summary>
        private readonly double[] v;

        public Vector4D(double x, double y, double z, double w) { v = new[] { x, y, z, w }; }

        public double this[int index] { get { return v[index]; } }
    }

    /// <summary>
    /// A 4x4 matrix in row order (m41..m43 the translation).
    /// </summary>
    public struct Matrix4x4
    {
        public double m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44;

        public Matrix4x4(double m11, double m12, double m13, double m14, double m21, double m22, double m23, double m24,
            double m31, double m32, double m33, double m34, double m41, double m42, double m43, double m44)
        {
            this.m11 = m11; this.m12 = m12; this.m13 = m13; this.m14 = m14; this.m21 = m21; this.m22 = m22; this.m23 = m23; this.m24 = m24;
            this.m31 = m31; this.m32 = m32; this.m33 = m33; this.m34 = m34; this.m41 = m41; this.m42 = m42; this.m43 = m43; this.m44 = m44;
        }

        public Vector4D col1 { get { return new Vector4D(m11, m21, m31, m41); } }
        public Vector4D col2 { get { return new Vector4D(m12, m22, m32, m42); } }
        public Vector4D col3 { get { return new Vector4D(m13, m23, m33, m43); } }
        public Vector4D col4 { get { return new Vector4D(m14, m24, m34, m44); } }

        public SlimDX.Matrix ToSlimDXMatrix()
        {
            return new SlimDX.Matrix
            {
                M11 = (float)m11, M12 = (float)m12, M13 = (float)m13, M14 = (float)m14, M21 = (float)m21, M22 = (float)m22, M23 = (float)m23, M24 = (float)m24,
                M31 = (float)m31, M32 = (float)m32, M33 = (float)m33, M34 = (float)m34, M41 = (float)m41, M42 = (float)m42, M43 = (float)m43, M44 = (float)m44
            };
        }
    }
}

namespace VVVV.Core.Logging
{
    public enum LogType { Debug, Message, Warning, Error }

    public interface ILogger
    {
        void Log(LogType logType, string message);
    }
}

// Namespaces the nodes name in using lines; nothing of theirs is called.
namespace VVVV.PluginInterfaces.V2.NonOverlapping { internal static class NamespaceMarker { } }
namespace VVVV.Utils.Graph { internal static class NamespaceMarker { } }
