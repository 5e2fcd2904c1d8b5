/*
 * Static file helpers used by the converters: Unix timestamps for task stamps, MD5 hashes that
 * name backup copies, and recursive emptying of render folders.
 */
using System;
using System.Linq;
using System.Text;

using Kiss.Utils;


namespace A
{
    public class FileUtil
    {
        /// <summary>
        /// A local time is turned to UTC first, so the result is true Unix seconds; UTC
        /// 1970-01-01 00:01:40 gives 100.
        /// </summary>
        public static long ToUnixSeconds(DateTime time)
        {
            if (time.Kind == DateTimeKind.Local)
                time = time.ToUniversalTime();
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, time.Kind);
            TimeSpan diff = time - origin;
            // Convert.ToInt64 rounds the fractional seconds to the nearest whole second rather
            // than truncating them, so 100.6 seconds gives 101.
            return Convert.ToInt64(diff.TotalSeconds);
        }

        public static string ComputeFileMd5(String file)
        {
            try
            {
                // A missing file yields an empty string instead of an exception; other failures
                // are rethrown as a plain Exception carrying only the original message.
                if (!System.IO.File.Exists(file))
                    return Resources.Texts.Empty();

                // Opened for reading only, so a read-only file or one that another reader holds
                // can be hashed too.
                byte[] array;
                using (var fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
                {
                    array = md5.ComputeHash(fs);
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < array.Length; i++)
                {
                    // Each of the 16 hash bytes is formatted with the resource hex format and
                    // appended in order.
                    sb.Append(array[i].ToString(Resources.Texts.HexFormat()));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Texts.Md5Error() + ex.Message);
            }
        }

        /// <summary>
        /// Deletes files at every level but keeps the folders themselves, and skips subfolders
        /// whose names contain either excluded resource name; returns false for a missing folder or
        /// on the first failure.
        /// </summary>
        public static bool ClearDirectory(string dir)
        {
            if (!System.IO.Directory.Exists(dir))
            {
                return false;
            }

            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(dir);
            System.IO.FileInfo[] fi = di.GetFiles();
            try
            {
                foreach (System.IO.FileInfo file in fi)
                {
                    System.IO.File.Delete(file.FullName);
                }
                if (di.GetDirectories().Length != 0)
                {
                    foreach (System.IO.DirectoryInfo dr in di.GetDirectories())
                    {
                        if (!dr.Name.Contains(Resources.Texts.DotSvnFolder()) && !dr.Name.Contains(Resources.Texts.UnderscoreSvnFolder())
                            && !FileUtil.ClearDirectory(di.ToString() + Resources.Texts.DirectorySeparator() + dr.Name))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }



    }
}
