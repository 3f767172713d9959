/*
 * Runs the example named by the first argument and returns 0 afterwards, or prints the usage and
 * returns 1 when the name is missing or unknown.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Examples
{
    /// <summary>
    /// Starts the example named by the first argument.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The single-threaded apartment is needed by the Windows Forms examples.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // With no arguments, the name is empty and falls through to the usage text.
            string name = args.Length > 0 ? args[0] : "";
            switch (name)
            {
                case "script":
                    Application.Run(new ScriptExample());
                    return 0;
                case "debugger":
                    Application.Run(new DebuggerExample());
                    return 0;
                case "shader":
                    // The shader editor runs its own modal loop through ShowDialog.
                    new TurboEngine.Editor.Forms.ShaderEditorForm().ShowDialog();
                    return 0;
                case "engine":
                    Application.Run(new EngineExample());
                    return 0;
                case "physx":
                    PhysXExample.Run();
                    return 0;
                case "collection":
                    // The optional second argument names the file, with collection.xml as the
                    // default.
                    CollectionExample.Run(args.Length > 1 ? args[1] : "collection.xml");
                    return 0;
                case "vvvvphysx":
                    VVVVPhysXExample.Run();
                    return 0;
                case "pixeljs":
                    // The PixelJS example receives every argument after the name.
                    PixelJSExample.Run(args.Skip(1).ToArray());
                    return 0;
                default:
                    Console.WriteLine("usage: Examples.exe script|debugger|shader|engine|physx|collection|vvvvphysx|pixeljs");
                    return 1;
            }
        }
    }
}
