// Stand-in for the Kiss framework's helpers in Kiss.Utils: only the members that the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Kiss.Utils
{
    public static class StringUtil
    {
        public static string[] Split(string text, string separator, bool trim, bool removeEmpty)
        {
            var parts = new List<string>();
            foreach (string part in text.Split(new[] { separator }, StringSplitOptions.None))
            {
                string value = trim ? part.Trim() : part;
                if (!removeEmpty || value.Length > 0)
                    parts.Add(value);
            }
            return parts.ToArray();
        }
    }

    public static class StringUtilExtended
    {
        public static int ToInt(this string text, int defaultValue = 0)
        {
            int value;
            return int.TryParse(text, out value) ? value : defaultValue;
        }
    }

    public static class ExceptionUtil
    {
        public static string WriteException(Exception exception)
        {
            return exception.ToString();
        }
    }

    public static class SecurityUtil
    {
        /// <summary>
        /// Lower-case hex MD5 of the text's UTF-8 bytes.
        /// </summary>
        public static string MD5_Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }

    public static class ServerUtil
    {
        /// <summary>
        /// Maps a path relative to the program ("~/x" or "x") to a path in the program's folder.
        /// </summary>
        public static string PhysicalPath(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/', '\\'));
        }
    }

    public static class StringEnum<T>
    {
        public static string ToString(T value)
        {
            return value.ToString();
        }
    }
}
