// Stand-in for the vvvv plug-in interfaces: the V1 value pins and host, the V2 attributes and pins, and the
// logger, with the members the plug-in nodes use.
using System;
using System.Collections.Generic;

namespace VVVV.PluginInterfaces.V1
{
    public enum TSliceMode { Single, Dynamic }

    public enum TPinVisibility { False, OnlyInspector, Hidden, True }

    public interface IPluginEvaluate
    {
        void Evaluate(int SpreadMax);
    }

    public interface IPluginIO
    {
        string Name { get; }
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
        public string Author { get; set; }
        public string Help { get; set; }
        public bool AutoEvaluate { get; set; }
    }

    public abstract class PinAttribute : Attribute
    {
        protected PinAttribute(string name) { Name = name; }

        public string Name { get; private set; }
        public bool IsSingle { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public class InputAttribute : PinAttribute
    {
        public InputAttribute(string name) : base(name) { }

        public bool IsBang { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public class OutputAttribute : PinAttribute
    {
        public OutputAttribute(string name) : base(name) { }
    }

    /// <summary>
    /// A spread of slices; an index past the end wraps around, as vvvv spreads do.
    /// </summary>
    public class Pin<T>
    {
        private readonly List<T> slices = new List<T> { default(T) };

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
            get { return slices[Wrap(index)]; }
            set { slices[Wrap(index)] = value; }
        }

        private int Wrap(int index)
        {
            int n = slices.Count;
            return ((index % n) + n) % n;
        }
    }

    public interface IPluginHost2 : V1.IPluginHost
    {
        int GetID();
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
