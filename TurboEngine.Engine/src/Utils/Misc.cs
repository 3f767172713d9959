using System.Globalization;
using System;

namespace TurboEngine.Engine.Utils
{
    public sealed class Misc
    {
        public static string FileNameRemoveExtension(string fname)
        {
            String s = fname;
            int i = fname.LastIndexOf('.');
            // i > 0 keeps a name that starts with a dot whole, so ".cfg" is returned unchanged.
            if (i > 0)
                s = fname.Substring(0, i);
            return s;
        }

        public static string FileNameRemovePath(string fname)
        {
            String s = fname;
            // The system's separator is recognised, e.g. "dir\b.x" gives "b.x" on Windows.
            int i = s.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if (i >= 0)
            {
                s = fname.Substring(i + 1);
            }
            return s;
        }

        public static string FileNameRemovePathAndExtension(string fname)
        {
            // The path is stripped before the extension, so a dot in a folder name is kept out.
            return FileNameRemoveExtension(FileNameRemovePath(fname));
        }
        public static string NumberToCurrentCulture(string ns)
        {
            // Every dot is replaced, e.g. "1.5" becomes "1,5" under a culture that uses a comma.
            return ns.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }

        public static string FileNameLeavePath(string fname)
        {
            String s = fname;
            int i = s.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            // Without a separator the whole string is returned.
            if (i >= 0)
                s = fname.Substring(0, i);
            return s;
        }
    }
}
