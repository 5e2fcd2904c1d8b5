using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// Converts paths through the Win32 short-name call so callers get an 8.3 form where the volume
    /// provides one, and falls back to the input otherwise.
    /// </summary>
    public static class DocumentConversion
    {
        [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Auto)]
        private static extern int GetShortPathName(string longPath, StringBuilder shortPath, int bufferLength);

        public static string GetShortPath(string path)
        {
            return NormalizeShortPath(path, false);
        }

        /// <summary>
        /// When createDirectory is true the directory is created first, since the short-name call
        /// only resolves paths that exist.
        /// </summary>
        public static string NormalizeShortPath(string longPath, bool createDirectory)
        {
            if(createDirectory && !System.IO.Directory.Exists(longPath))
            {
                System.IO.Directory.CreateDirectory(longPath);
            }

            // The output buffer is prefilled to the input's length, with room for the terminating
            // null, because GetShortPathName writes into it; a short name never exceeds the long one.
            StringBuilder s = new StringBuilder(longPath.Length + 1);

            for (int i = 0; i < longPath.Length; ++i)
            {
                s.Append(Resources.Texts.ShortPathFill());
            }

            GetShortPathName(longPath, s, s.Capacity);
            var path = s.ToString();

            path = path.Trim();
            if(path.Length > 0 && path.Substring(path.Length-1,1).Equals(Resources.Texts.TrailingSeparator()))
                path = path.Substring(0, path.Length - 1);

            // An empty result means the call failed or wrote nothing, so the original path is
            // returned unchanged.
            if (path.Length == 0) return longPath;
            return path;
        }
    }
}
