/*
 * Lets the XNA effect compiler resolve include directives by opening each requested file as a
 * read-only stream.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace TurboEngine.Engine.Effects
{
    public class EffectCompilerIncludeHandler : CompilerIncludeHandler
    {
        public override Stream Open(CompilerIncludeHandlerType includeType,
            string filename)
        {
            // The include type is ignored and the filename is opened as given, so a relative name
            // resolves against the process's current directory.
            FileStream f = new FileStream(filename, FileMode.Open,
                FileAccess.Read, FileShare.Read);
            return f;
        }
    }
}
