// Stand-in for the vvvv host's part for plug-in nodes: it creates a node through its importing constructor,
// gives its [Input]/[Output] fields and constructor parameters their pins with their default values and its
// [Import] logger, creates and deletes the value pins the node asks for, and evaluates it frame by frame. A Patch
// links nodes' pins and evaluates them upstream first.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using VVVV.Core.Logging;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;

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
        public bool IsConnected { get { return true; } }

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
        private readonly Patch patch;
        private readonly Dictionary<string, object> pins = new Dictionary<string, object>();
        private readonly Dictionary<string, object> outputs = new Dictionary<string, object>();
        private readonly List<string> bangs = new List<string>();
        private readonly List<string> inputs = new List<string>();
        private int frames;

        /// <summary>
        /// Creates the node of type nodeType that has the given id in the patch at patchPath.
        /// </summary>
        public NodeHost(Type nodeType, string patchPath, int id) : this(nodeType, patchPath, id, null) { }

        internal NodeHost(Type nodeType, string patchPath, int id, Patch patch)
        {
            this.patchPath = patchPath;
            this.id = id;
            this.patch = patch;
            Logger = new HostLogger();
            ConstructorInfo constructor = nodeType.GetConstructors().FirstOrDefault(c => c.IsDefined(typeof(ImportingConstructorAttribute), false)) ?? nodeType.GetConstructor(Type.EmptyTypes);
            object[] arguments = constructor.GetParameters().Select(p => p.ParameterType.IsInstanceOfType(this) ? this : PinFor(p.ParameterType, p.GetCustomAttribute<PinAttribute>())).ToArray();
            Node = constructor.Invoke(arguments);
            for (Type type = nodeType; type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    PinAttribute pin = field.GetCustomAttribute<PinAttribute>();
                    if (pin != null)
                        field.SetValue(Node, PinFor(field.FieldType, pin));
                    else if (field.IsDefined(typeof(ImportAttribute)) && field.FieldType == typeof(ILogger))
                        field.SetValue(Node, Logger);
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (property.IsDefined(typeof(ImportAttribute)) && property.PropertyType == typeof(ILogger))
                        property.SetValue(Node, Logger);
            }
        }

        public object Node { get; private set; }
        public HostLogger Logger { get; private set; }

        private object PinFor(Type type, PinAttribute attribute)
        {
            if (type.IsInterface)
                type = typeof(Pin<>).MakeGenericType(type.GetGenericArguments());
            object pin = Activator.CreateInstance(type);
            (attribute is InputAttribute ? pins : outputs)[attribute.Name] = pin;
            IHostPin hostPin = (IHostPin)pin;
            hostPin.IO.Name = attribute.Name;
            if (attribute is InputAttribute)
            {
                inputs.Add(attribute.Name);
                hostPin.SetDefault(attribute);
                if (attribute.IsBang)
                    bangs.Add(attribute.Name);
            }
            return pin;
        }

        internal IHostPin HostPin(string name) { return (IHostPin)pins[name]; }
        internal IHostPin HostOutput(string name) { return (IHostPin)outputs[name]; }

        /// <summary>
        /// The pin named name: a Pin&lt;T&gt; of the node's fields, or a value pin the node created; an input before
        /// an output of the same name.
        /// </summary>
        public T Pin<T>(string name) { return (T)(pins.ContainsKey(name) ? pins[name] : outputs[name]); }

        public T Output<T>(string name) { return (T)outputs[name]; }

        public bool HasPin(string name) { return pins.ContainsKey(name) || outputs.ContainsKey(name); }

        /// <summary>
        /// Sets the bang input to true for the next frame.
        /// </summary>
        public void Bang(string name) { Pin<Pin<bool>>(name)[0] = true; }

        /// <summary>
        /// Marks an input as connected, as a node's mesh and value inputs are when something feeds them.
        /// </summary>
        public void SetConnected(string name) { HostPin(name).IO.IsConnected = true; }

        /// <summary>
        /// One frame: takes the linked inputs' values from upstream, tells each input whose values changed, evaluates
        /// the node and asks a mesh node for its mesh, then ends the bangs and the changes of this frame.
        /// </summary>
        public void Evaluate()
        {
            frames++;
            foreach (string input in inputs)
            {
                IHostPin pin = HostPin(input);
                Patch.Link link = patch == null ? null : patch.LinkTo(this, input);
                if (link != null)
                    pin.Slices = link.From.HostOutput(link.Output).Slices;
                if (pin.Sync())
                    pin.RaiseUpdated();
            }
            ((IPluginEvaluate)Node).Evaluate(1);
            DXMeshOutPluginBase meshNode = Node as DXMeshOutPluginBase;
            if (meshNode != null)
                Mesh = meshNode.GetMesh(patch == null ? new SlimDX.Direct3D9.Device() : patch.Device);
            foreach (string bang in bangs)
                Pin<Pin<bool>>(bang)[0] = false;
            foreach (ValuePin pin in pins.Values.Concat(outputs.Values).OfType<ValuePin>())
                pin.PinIsChanged = false;
        }

        /// <summary>
        /// The mesh a mesh node gave in the last frame.
        /// </summary>
        public SlimDX.Direct3D9.Mesh Mesh { get; private set; }

        public void GetCurrentTime(out double currentTime) { currentTime = patch == null ? frames / 60.0 : patch.Time; }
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
            outputs[Name] = pin;
            Pin = pin;
        }

        public void DeletePin(IPluginIO Pin) { if (!pins.Remove(Pin.Name)) outputs.Remove(Pin.Name); }
    }

    /// <summary>
    /// A patch of nodes: output pins linked to input pins, and frames that evaluate every node upstream first while
    /// the host time advances.
    /// </summary>
    public class Patch
    {
        internal class Link
        {
            public NodeHost From, To;
            public string Output, Input;
        }

        private readonly List<NodeHost> nodes = new List<NodeHost>();
        private readonly List<Link> links = new List<Link>();

        public Patch() { Device = new SlimDX.Direct3D9.Device(); }

        public double Time { get; private set; }
        private const double FrameTime = 1 / 60.0;
        internal SlimDX.Direct3D9.Device Device { get; private set; }

        public NodeHost Add(Type nodeType)
        {
            NodeHost node = new NodeHost(nodeType, "patch.v4p", nodes.Count + 1, this);
            nodes.Add(node);
            return node;
        }

        internal Link LinkTo(NodeHost to, string input) { return links.FirstOrDefault(l => l.To == to && l.Input == input); }

        /// <summary>
        /// Links from's output pin to to's input pin: from hears of it through IPluginConnections, then both pins
        /// raise Connected.
        /// </summary>
        public void Connect(NodeHost from, string output, NodeHost to, string input)
        {
            IHostPin outPin = from.HostOutput(output), inPin = to.HostPin(input);
            links.Add(new Link { From = from, Output = output, To = to, Input = input });
            outPin.IO.IsConnected = true;
            IPluginConnections connections = from.Node as IPluginConnections;
            if (connections != null)
                connections.ConnectPin(outPin.IO);
            outPin.RaiseConnected();
            inPin.IO.IsConnected = true;
            inPin.RaiseConnected();
        }

        /// <summary>
        /// Deletes a node once it agrees: its links are taken away (the inputs it fed raise Disconnected), then it is
        /// disposed.
        /// </summary>
        public void Delete(NodeHost node)
        {
            IQueryDelete query = node.Node as IQueryDelete;
            if (query != null && !query.DeleteMe())
                return;
            foreach (Link link in links.Where(l => l.From == node || l.To == node).ToList())
            {
                links.Remove(link);
                IHostPin inPin = link.To.HostPin(link.Input);
                inPin.IO.IsConnected = false;
                inPin.RaiseDisconnected();
                IPluginConnections connections = link.From.Node as IPluginConnections;
                if (connections != null)
                    connections.DisconnectPin(link.From.HostOutput(link.Output).IO);
            }
            nodes.Remove(node);
            IDisposable disposable = node.Node as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

        /// <summary>
        /// One frame: the time advances, then each node is evaluated after the nodes that feed it.
        /// </summary>
        public void Frame()
        {
            Time += FrameTime;
            List<NodeHost> done = new List<NodeHost>();
            foreach (NodeHost node in nodes)
                Evaluate(node, done);
        }

        private void Evaluate(NodeHost node, List<NodeHost> done)
        {
            if (done.Contains(node))
                return;
            done.Add(node);
            foreach (Link link in links.Where(l => l.To == node))
                Evaluate(link.From, done);
            node.Evaluate();
        }
    }
}
