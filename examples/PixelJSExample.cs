using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VVVV.Hosting;
using VVVV.PluginInterfaces.V2;

namespace Examples
{
    /// <summary>
    /// vvvv's part for one PixelJS node: the node's script file is the one given, the numbers given are set on the
    /// "Input" pin, a few frames are evaluated and the node's outputs printed. With "edit" last, Edit Code is
    /// banged; the code editor, open then or on a script error, stays open until it is closed.
    /// </summary>
    static class PixelJSExample
    {
        public static void Run(string[] args)
        {
            bool edit = args.Last() == "edit";
            // vvvv keeps each node's script beside its patch as <patch>_JS_<node id>.xml; the patch is in the working
            // directory.
            File.Copy(args[0], "example_JS_1.xml", true);
            NodeHost host = new NodeHost(typeof(PixelJS.PixelJS), Path.Combine(Environment.CurrentDirectory, "example.v4p"), 1);
            host.Evaluate();
            if (host.HasPin("Input"))
                host.Pin<ValuePin>("Input").Values = args.Skip(1).Where(a => a != "edit").Select(double.Parse).ToArray();
            host.Bang("Run");
            for (int frame = 0; frame < 3; frame++)
                host.Evaluate();

            Console.WriteLine("RunState: " + host.Pin<Pin<string>>("RunState")[0]);
            Console.WriteLine("Script:\n" + host.Pin<Pin<string>>("Script")[0]);
            if (host.HasPin("Output"))
                Console.WriteLine("Output: " + string.Join(" ", host.Pin<ValuePin>("Output").Values));
            if (edit)
            {
                host.Bang("Edit Code");
                host.Evaluate();
            }
            // The editor is open when it was asked for or when the script has an error.
            if (Application.OpenForms.Count > 0)
                Application.Run(Application.OpenForms[0]);
            ((IDisposable)host.Node).Dispose();
        }
    }
}
