using System;
using System.IO;

namespace A
{
    public abstract partial class ConverterBase
    {
        /// <summary>
        /// Packs the directory into the archive at output, creating the archive's folder; false
        /// when packing fails.
        /// </summary>
        protected static bool CompressDirectory(string dir, string output)
        {
            try
            {
                var zip = new MemoryStream();
                if (!ZipHelper.ZipPath(dir, zip))
                    return false;

                Directory.CreateDirectory(Path.GetDirectoryName(output));
                File.WriteAllBytes(output, zip.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Error(Resources.Texts.CompressError() + ex.Message);
                return false;
            }
            return true;
        }
    }
}
