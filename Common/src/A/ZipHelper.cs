/*
 * Packs a file or a folder tree into a zip archive written into a caller's MemoryStream, using
 * compression level 6. ZipPath decides whether the path is a folder or a file. For a folder,
 * ZipFolder opens the ZipOutputStream and hands it to the recursive ZipFolderEntries, which writes
 * a folder's files before going into its subfolders. ZipFile writes one entry named by the file
 * name alone. The result is a bool: false when the path exists as neither kind, or when reading a
 * file or writing it into the archive fails.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace A
{
    /// <summary>
    /// 压缩帮助类
    /// </summary>
    public class ZipHelper
    {

        /// <summary>
        /// 递归压缩文件夹的内部方法
        /// </summary>
        /// <param name="folder">要压缩的文件夹</param>
        /// <param name="zipStream">压缩输出流</param>
        /// <param name="parentFolder">本文件夹在压缩包中的路径</param>
        /// <param name="keepFolderName">是否保留文件夹名称</param>
        /// <returns>是否成功</returns>
        private static bool ZipFolderEntries(string folder, ZipOutputStream zipStream, string parentFolder, bool keepFolderName)
        {
            // res turns false only when a file in this folder fails; a failing subfolder makes the
            // method return false at once.
            bool res = true;
            string[] folders, filenames;
            ZipEntry entry = null;
            FileStream fs = null;
            Crc32 crc = new Crc32();

            try
            {
                //先压缩文件，再递归压缩文件夹
                filenames = Directory.GetFiles(folder);
                foreach (string file in filenames)
                {

                    //打开要压缩的文件
                    fs = File.OpenRead(file);

                    // Each file is read whole into memory with a single Read call, sized from its
                    // length.
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);

                    // Entry names keep the whole folder path below the zipped folder: a file d.txt in
                    // folder c under b is stored as "b/c/d.txt", with the zipped folder's own name
                    // before it when keepFolderName is set.
                    if (!keepFolderName && string.IsNullOrEmpty(parentFolder))
                    {
                        entry = new ZipEntry(Path.GetFileName(file));
                    }
                    else
                    {
                        entry = new ZipEntry(Path.Combine(parentFolder, Path.GetFileName(file)));
                    }

                    // The entry carries the time of zipping, not the file's own timestamp.
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;

                    fs.Close();

                    // The CRC is reset for each file so that each entry's checksum covers only its
                    // own bytes.
                    crc.Reset();
                    crc.Update(buffer);

                    entry.Crc = crc.Value;
                    zipStream.PutNextEntry(entry);

                    zipStream.Write(buffer, 0, buffer.Length);

                }
            }
            catch
            {
                // The first failing file stops this folder's remaining files, but the entries
                // already written stay in the stream and the subfolders below are still visited.
                res = false;
            }
            finally
            {
                // This closes a file that was left open when an exception came between OpenRead
                // and Close.
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                if (entry != null)
                {
                    entry = null;
                }
                GC.Collect();
                GC.Collect(1);
            }

            // Subfolders are listed outside the try, so an error here is thrown to the caller
            // instead of becoming false.
            folders = Directory.GetDirectories(folder);
            foreach (string subFolder in folders)
            {
                // Each subfolder's entry path is its parent's path plus its own name. For example,
                // folder b/c yields the parent path "b/c" for its files.
                if (!ZipFolderEntries(subFolder, zipStream, Path.Combine(parentFolder, Path.GetFileName(subFolder)), keepFolderName))
                    return false;
            }

            return res;
        }

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="folder">要压缩的文件夹</param>
        /// <param name="output">输出的内存流</param>
        /// <param name="keepFolderName">是否保留文件夹名称</param>
        /// <returns>是否成功</returns>
        private static bool ZipFolder(string folder, MemoryStream output, bool keepFolderName)
        {
            if (!Directory.Exists(folder))
            {
                return false;
            }
            //设置压缩级别
            ZipOutputStream zipOut = new ZipOutputStream(output);
            // SharpZipLib levels run from 0 (store) to 9 (best).
            zipOut.SetLevel(6);

            // With keepFolderName, the folder's own last name becomes the root of every entry
            // path; otherwise Text22() is passed as the parent path.
            bool result = ZipFolderEntries(folder, zipOut, keepFolderName ? Path.GetFileName(folder) : Resources.TextTable.Text22(), keepFolderName);

            // Finish writes the zip central directory; an archive that is not finished cannot be
            // read.
            zipOut.Finish();
            zipOut.Close();


            return result;
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="file">要压缩的文件</param>
        /// <param name="output">输出的内存流</param>
        /// <returns>是否成功</returns>
        private static bool ZipFile(string file, MemoryStream output)
        {

            if (!File.Exists(file))
            {
                // A missing file throws here rather than returning false.
                throw new System.IO.FileNotFoundException(Resources.TextTable.Text36() + file + Resources.TextTable.Text37());
            }

            FileStream fs = null;
            ZipOutputStream zipStream = null;
            ZipEntry entry = null;
            bool result = true;
            try
            {

                //打开要压缩的文件
                fs = File.OpenRead(file);
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                fs.Close();

                //创建Zip压缩文件到指定的内存
                zipStream = new ZipOutputStream(output);
                entry = new ZipEntry(Path.GetFileName(file));
                zipStream.PutNextEntry(entry);
                zipStream.SetLevel(6);
                zipStream.Write(buffer, 0, buffer.Length);
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (entry != null)
                {
                    entry = null;
                }
                if (zipStream != null)
                {
                    // The archive is finished and closed in finally, so it is completed even after
                    // a failed read or write.
                    zipStream.Finish();
                    zipStream.Close();

                }
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                GC.Collect();
                GC.Collect(1);
            }

            return result;
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="path">文件或文件夹路径</param>
        /// <param name="output">输出的内存流</param>
        /// <param name="keepFolderName">是否保留文件夹名称</param>
        /// <returns>是否成功</returns>
        public static bool ZipPath(string path, MemoryStream output, bool keepFolderName = false)
        {
            if (Directory.Exists(path))
                return ZipFolder(path, output, keepFolderName);

            if (File.Exists(path))
                return ZipFile(path, output);

            // A path that is neither an existing folder nor an existing file gives false without
            // touching output.
            return false;    //两种状态都不是，那肯定失败了哈。
        }
    }
}
