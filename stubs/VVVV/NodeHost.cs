// Stand-in for the vvvv host's part for one plug-in node: it creates the node through its importing constructor,
// gives its [Input]/[Output] fields and constructor parameters their pins and its [Import] logger, creates and
// deletes the value pins the node asks for, and evaluates it frame by frame.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using VVVV.Core.Logging;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;

namespace VVVV.Hosting
{
    /// <summary>
    /// A value pin with its slices; an input counts as changed for the frame after it was set.
    /// </summary>
    public class ValuePin : IValueIn, IValueOut
    {
        private double[] values = { 0 };

        internal ValuePin(string name) { Name = name; }

        public string Name { get; private set; }
        public bool PinIsChanged { get; internal set; }

        public int SliceCount
        {
            get { return values.Length; }
            set { Array.Resize(ref values, value); }
        }

        public void GetValue(int index, out double value) { value = values[index % values.Length]; }
        public void SetValue(int index, double value) { values[index % values.Length] = value; }

        public double[] Values
        {
            get { return (double[])values.Clone(); }
            set
            {
                values = (double[])value.Clone();
                PinIsChanged = true;
            }
        }
    }

    /// <summary>
    /// The host's logger: each line is kept and written to the console, as vvvv's console shows it.
    /// </summary>
    public class HostLogger : ILogger
    {
        public readonly List<string> Lines = new List<string>();

        public void Log(LogType logType, string message)
        {
            Lines.Add(logType + ": " + message);
            Console.WriteLine(logType + ": " + message);
        }
    }

    public class NodeHost : IPluginHost2
    {
        private readonly string patchPath;
        private readonly int id;
        private readonly Dictionary<string, object> pins = new Dictionary<string, object>();
        private readonly List<string> bangs = new List<string>();

        /// <summary>
        /// Creates the node of type nodeType that has the given id in the patch at patchPath.
        /// </summary>
        public NodeHost(Type nodeType, string patchPath, int id)
        {
            this.patchPath = patchPath;
            this.id = id;
            Logger = new HostLogger();
            ConstructorInfo constructor = nodeType.GetConstructors().First(c => c.IsDefined(typeof(ImportingConstructorAttribute), false));
            object[] arguments = constructor.GetParameters().Select(p => p.ParameterType.IsInstanceOfType(this) ? this : PinFor(p.ParameterType, p.GetCustomAttribute<PinAttribute>())).ToArray();
            Node = constructor.Invoke(arguments);
            foreach (FieldInfo field in nodeType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                PinAttribute pin = field.GetCustomAttribute<PinAttribute>();
                if (pin != null)
                    field.SetValue(Node, PinFor(field.FieldType, pin));
                else if (field.IsDefined(typeof(ImportAttribute)) && field.FieldType == typeof(ILogger))
                    field.SetValue(Node, Logger);
            }
        }

        public object Node { get; private set; }
        public HostLogger Logger { get; private set; }

        private object PinFor(Type type, PinAttribute attribute)
        {
            object pin = Activator.CreateInstance(type);
            pins[attribute.Name] = pin;
            InputAttribute input = attribute as InputAttribute;
            if (input != null && input.IsBang)
                bangs.Add(attribute.Name);
            return pin;
        }

        /// <summary>
        /// The pin named name: a Pin&lt;T&gt; of the node's fields, or a value pin the node created.
        /// </summary>
        public T Pin<T>(string name) { return (T)pins[name]; }

        public bool HasPin(string name) { return pins.ContainsKey(name); }

        /// <summary>
        /// Sets the bang input to true for the next frame.
        /// </summary>
        public void Bang(string name) { Pin<Pin<bool>>(name)[0] = true; }

        /// <summary>
        /// One frame: evaluates the node, then ends the bangs and the changes of this frame.
        /// </summary>
        public void Evaluate()
        {
            ((IPluginEvaluate)Node).Evaluate(1);
            foreach (string bang in bangs)
                Pin<Pin<bool>>(bang)[0] = false;
            foreach (ValuePin pin in pins.Values.OfType<ValuePin>())
                pin.PinIsChanged = false;
        }

        public void GetHostPath(out string Path) { Path = patchPath; }
        public int GetID() { return id; }

        public void CreateValueInput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueIn Pin)
        {
            ValuePin pin = new ValuePin(Name);
            pins[Name] = pin;
            Pin = pin;
        }

        public void CreateValueOutput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueOut Pin)
        {
            ValuePin pin = new ValuePin(Name);
            pins[Name] = pin;
            Pin = pin;
        }

        public void DeletePin(IPluginIO Pin) { pins.Remove(Pin.Name); }
    }
}
