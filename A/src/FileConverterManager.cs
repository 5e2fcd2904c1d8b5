/*
 * Picks the converter for a task from configuration and supplies the shared steps the converters
 * chain together. A run goes through ValidateSource (status 0, or -1 for a missing source), then
 * converter-specific rendering into the images folder, then CompressAndStore, which compresses,
 * writes the marker and lets FinalizeOutput back up the archive and record status 1 or -1. Every
 * status change passes through ReportStatus into the folder's JSON status log. Other helpers run
 * external tools under a ten-minute limit, render PDF pages, make thumbnails, zip or move folders
 * and poll until a file can be moved.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using Kiss;
using Kiss.Utils;
using Question.Services.Configs;

namespace A
{
    public class ConversionRouter
    {

        /// <summary>
        /// Config order decides which converter wins, not Priority: the loop stops at the first
        /// entry listing the task's extension or the wildcard, so a wildcard entry placed early
        /// catches every file.
        /// </summary>
        public static void RouteConversion(ConversionTask task)
        {
            ConverterBase converter = null;
            foreach (var config in Config.Instance.Converters)
            {
                if (config.Extensions.Contains(task.Extension) || config.Extensions.Contains(Resources.Texts.AnyExtension()))
                {
                    converter = config.converter;
                    break;
                }

            }
            if (converter!= null)
            {
                // The converter's boolean result is not inspected; failures show up only through
                // the status log it writes.
                converter.ConvertFile(task);
            }
            else
            {
                LogManager.GetLogger<ConversionRouter>().Error(Resources.Texts.NoConverterError() + task.GetSourcePath());
            }               
        }

        /// <summary>
        /// The id names both the document and its folder under the configured output root; the
        /// flag picks the public target type.
        /// </summary>
        public static void RecordConversion(String path, decimal number, Boolean isPublic)
        {
            // decimal.ToString keeps the value's scale, so 42 gives folder and stem "42", while
            // 42.0 gives "42.0".
            var id = number.ToString();
            RouteConversion(new ConversionTask(id, id, path, Config.Instance[Resources.Texts.RootKey()], isPublic ? Resources.Texts.Public() : Resources.Texts.Empty()));
        }
    }

    public abstract partial class ConverterBase
    {
        /// <summary>
        /// Shared by all converter instances and by the status and backup helpers below.
        /// </summary>
        public static ILogger Logger = LogManager.GetLogger<ConverterBase>();
        private string outputPath;
        private Kiss.Config.ConfigBase configSource;

        public abstract bool CanConvert();
        public abstract bool ConvertFile(ConversionTask requestObj);
        public abstract int Priority { get; }

        public string OutputPath
        {
            get { return outputPath; }
            set { outputPath = value; }
        }

        /// <summary>
        /// Status codes in this class are -1 for failure, 0 for started and 1 for done; a missing
        /// source writes -1 and stops the run before any output folder is created.
        /// </summary>
        public bool ValidateSource(ConversionTask task)
        {
            if (!System.IO.File.Exists(task.GetSourcePath()))
            {
                Logger.Info(Resources.Texts.SourceMissingLog() + task.GetSourcePath());
                ReportStatus(task, -1, Resources.Texts.SourceMissingStatus());
                return false;
            }
            ReportStatus(task, 0, Resources.Texts.StartedStatus());
            return true;
        }

        /// <summary>
        /// Marker creation and backup happen only when compression succeeds; otherwise the task
        /// ends with status -1 and no marker.
        /// </summary>
        protected void CompressAndStore(ConversionTask task, String dir)
        {
            if (CompressDirectory(dir, task.BuildOutputPath()))
            {
                CreateMarkerFile(task);
                FinalizeOutput(task);
            }
            else
            {
                ReportStatus(task, -1, Resources.Texts.CompressFailedStatus());
            }
        }

        /// <summary>
        /// Creates the images folder the converters render into and returns its path, which is also
        /// the folder CompressAndStore compresses.
        /// </summary>
        protected static String EnsureOutputDirectory(ConversionTask task)
        {
            String dir = task.BuildImagesPath();
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            return dir;
        }

        protected void FinalizeOutput(ConversionTask task)
        {
            // Status 1 is written only after the archive has been backed up.
            if (BackupOutput(task))
            {
                ReportStatus(task, 1, Resources.Texts.DoneStatus());
            }
            else
            {
                ReportStatus(task, -1, Resources.Texts.BackupFailedStatus());
            }
        }

        public Kiss.Config.ConfigBase ConfigSource
        {
            get { return configSource; }
            set { configSource = value; }
        }

        protected bool BackupOutput(ConversionTask task)
        {
            try
            {
                // The archive's MD5 hex string names the backup copy, so identical archives map to
                // the same backup file.
                string md5 = FileUtil.ComputeFileMd5(task.BuildOutputPath());
                string zipFileName = task.BuildBackupPath(md5 + Resources.Texts.ZipExtension());
                // An existing backup with that hash ends the method early as success, so neither
                // the sibling copy nor the hash text file is written again.
                if (System.IO.File.Exists(zipFileName))
                    return true;

                if (!System.IO.Directory.Exists(task.BuildBackupPath(Resources.Texts.Empty())))
                    System.IO.Directory.CreateDirectory(task.BuildBackupPath(Resources.Texts.Empty()));

                Logger.Info(Resources.Texts.BackupStartLog() + task.BuildOutputPath());

                // File.Copy without overwrite throws when a destination already exists, for
                // example a hash-named sibling left from an earlier run; the catch below turns
                // that into false and status -1.
                System.IO.File.Copy(task.BuildOutputPath(), zipFileName);
                System.IO.File.Copy(task.BuildOutputPath(), task.BuildNamedPath(md5 + Resources.Texts.ZipExtension()));

                var hashFile = task.BuildBackupPath(md5 + Resources.Texts.TextExtension());
                using (StreamWriter writer
                        = new StreamWriter(hashFile, false, Encoding.ASCII))
                {
                    writer.Write(md5);
                    writer.Close();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(Resources.Texts.BackupError() + ex.ToString());
                return false;
            }

            return true;
        }

        protected void CreateMarkerFile(ConversionTask task)
        {
            var file = task.BuildMarkerPath();
            // CreateText creates or truncates the file, and disposing it right away leaves it
            // empty, so only its presence matters.
            using (System.IO.File.CreateText(file))
            {
            }
        }

        /// <summary>
        /// Creates the temporary working folder for the task's FolderName; OfficeConverter places
        /// its intermediate PDF there.
        /// </summary>
        protected String EnsureRootDirectory(ConversionTask task)
        {
            var dir = task.BuildTempPath();
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            return dir;
        }

        protected void ReportStatus(ConversionTask task, int code, String message)
        {
            Logger.Info(Resources.Texts.StatusLabel() + code + Resources.Texts.FileLabel() + task.GetSourcePath());
            // Both the status object and the log path come from the task, so each FolderName keeps
            // its own log.
            FileStatusLog.UpdateStatusLog(Question.Services.Converters.FileStatus.Create(task, code, message), task.BuildStatusLogPath());
        }

        /// <summary>
        /// Runs an external tool on the path and waits up to 600000 ms (ten minutes); returns false
        /// if it timed out or exited with an error.
        /// </summary>
        protected bool RunProcess(string source, string out_dir)
        {
            using (var p = new System.Diagnostics.Process())
            {
                p.StartInfo.FileName = Kiss.Utils.ServerUtil.PhysicalPath(Resources.Texts.ConverterTool());
                // Source and output folder fill the resource argument template in that order, as
                // placeholders 0 and 1.
                p.StartInfo.Arguments = String.Format(Resources.Texts.ConverterToolArguments(), source, out_dir);
                p.StartInfo.CreateNoWindow = false;                         //是否创建窗口      
                p.StartInfo.UseShellExecute = false;                        //禁用Shell的使用 

                try
                {

                    p.Start();
                    // After the timeout the process is killed, since Close only releases this
                    // handle.
                    if (!p.WaitForExit(600000))
                    {
                        p.Kill();
                        return false;
                    }
                    if (p.ExitCode != 0)
                        return false;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger<ConverterBase>().Error(ex.Message);
                    return false;
                }
                finally
                {

                    p.Close();
                }

            }
            return true;
        }

        protected bool RenderPdfPages(string fileName, string dir)
        {
            try
            {
                // Files left from an earlier render are deleted first, so stale page images are
                // not packed with the new ones; the result is ignored, so a missing folder does
                // not stop rendering.
                FileUtil.ClearDirectory(dir);
                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(fileName);

                //Iterate through the pages
                for (int i = 1; i <= doc.Pages.Count; i++)
                {
                    using (var f = new FileStream(dir + Resources.Texts.PageSeparator() + i + Resources.Texts.JpegExtension(), FileMode.Create))
                    {
                        // Each page is rendered at 144 dpi with JPEG quality 80, using a new
                        // device for every page.
                        new Aspose.Pdf.Devices.JpegDevice(new Aspose.Pdf.Devices.Resolution(144), 80)
                             .Process(doc.Pages[i], f);
                        f.Close();
                    }

                }



            }
            catch (Exception e)
            {
                LogManager.GetLogger<ConverterBase>().Error(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the file with FileShare.None, so the check fails while any other handle is open,
        /// and also fails for a missing file.
        /// </summary>
        public static bool IsFileAvailable(string file)
        {
            bool b = true;

            FileStream stream = null;
            try
            {

                stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None);

            }
            catch (Exception ex)
            {
                b = false;
                Console.WriteLine(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return b;
        }

        /// <summary>
        /// Like RunProcess, but passes the configured thumbnail width and height (240 and 180 as
        /// fallback values) and count as placeholders 2 to 4, and runs under the configured user
        /// name.
        /// </summary>
        protected bool RunImageTool(string source, string out_dir, int count)
        {
            using (var p = new System.Diagnostics.Process())
            {
                p.StartInfo.FileName = Kiss.Utils.ServerUtil.PhysicalPath(Resources.Texts.ThumbnailTool());
                p.StartInfo.Arguments = String.Format(Resources.Texts.ThumbnailToolArguments(),
                    source, out_dir,
                    Kiss.Utils.StringUtilExtended.ToInt(Question.Services.Configs.Config.Instance[Resources.Texts.ThumbnailWidthKey()], 240),
                    Kiss.Utils.StringUtilExtended.ToInt(Question.Services.Configs.Config.Instance[Resources.Texts.ThumbnailHeightKey()], 180),
                    count);

                p.StartInfo.UserName = Resources.Texts.ToolUserName();
                p.StartInfo.CreateNoWindow = false;                         //是否创建窗口      
                p.StartInfo.UseShellExecute = false;                        //禁用Shell的使用 

                try
                {

                    p.Start();
                    // A tool that times out is stopped; a timeout or an error exit code returns
                    // false, since the output may be incomplete.
                    if (!p.WaitForExit(600000))
                    {
                        p.Kill();
                        return false;
                    }
                    if (p.ExitCode != 0)
                        return false;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger<ConverterBase>().Error(ex.Message);
                    return false;
                }
                finally
                {

                    p.Close();
                }

            }
            return true;
        }

        protected Size CreateDefaultThumbnail(string source, string output)
        {

            // Bounds come from the same configuration keys as RunImageTool, with 240 by 180 as
            // fallbacks and hasMaxSize set.
            return CreateThumbnail(source, output, Kiss.Utils.StringUtilExtended.ToInt(Question.Services.Configs.Config.Instance[Resources.Texts.ThumbnailWidthKey()], 240), Kiss.Utils.StringUtilExtended.ToInt(Question.Services.Configs.Config.Instance[Resources.Texts.ThumbnailHeightKey()], 180), true);
        }

        /// <summary>
        /// Returns the source image's own size, not the written thumbnail's, or Size.Empty when the
        /// source is missing.
        /// </summary>
        public Size CreateThumbnail(String oldPath, String newPath, int boundWidth, int boundHeight, Boolean hasMaxSize)
        {
            if (!System.IO.File.Exists(oldPath))
                return Size.Empty;

            using (System.Drawing.Image image = System.Drawing.Image.FromFile(oldPath))
            {
                // An image narrower or shorter than the bounds is saved unchanged in its own
                // format; a call with bounds equal to the image's size, such as 800 by 600 for an
                // 800 by 600 image, skips this branch and is re-encoded as JPEG.
                if (image.Width < boundWidth || image.Height < boundHeight)//小于宽高
                {
                    image.Save(newPath, image.RawFormat);
                }
                else if (!hasMaxSize)//无最大限制
                {
                    using (Image newImage = Kiss.Utils.Imaging.ImageUtil.GetThumbnailImageWithCutOut(image, boundWidth, boundHeight))
                    {
                        newImage.Save(newPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                else//宽度或长度大于
                {
                    using (Image newImage = Kiss.Utils.Imaging.ImageUtil.GetThumbnailImageEx(image, boundWidth, boundHeight, true))
                    {
                        newImage.Save(newPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }

                return image.Size;

            }
        }

        /// <summary>
        /// Packs only the files directly inside dir, each under its bare file name; subfolders are
        /// not included.
        /// </summary>
        protected bool ZipDirectory(string dir)
        {
            try
            {
                MemoryStream msZip = new MemoryStream();
                // The archive is built in memory and written out only after the zip stream is
                // disposed, which finishes the archive; MemoryStream.ToArray still returns the
                // bytes after the stream is closed.
                using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipout = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(msZip))
                {
                    string[] filenames = Directory.GetFiles(dir);
                    foreach (string file in filenames)
                    {
                        byte[] buffer = System.IO.File.ReadAllBytes(file);
                        var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(Path.GetFileName(file));
                        zipout.PutNextEntry(entry);
                        zipout.Write(buffer, 0, buffer.Length);
                    }
                }

                // The cache zip goes to the folder that Path.GetDirectoryName(dir) resolves,
                // replacing any earlier one.
                string cacheZipPath = Path.Combine(Path.GetDirectoryName(dir), Resources.Texts.CacheZipFile());
                if (File.Exists(cacheZipPath))
                {
                    File.Delete(cacheZipPath);
                }

                using (FileStream fileStream = System.IO.File.Create(cacheZipPath))
                {
                    using (BinaryWriter bw = new BinaryWriter(fileStream))
                    {
                        bw.Write(msZip.ToArray());
                    }
                }

                Common.Log.Write(Resources.Texts.CompressDoneLog());
            }
            catch (Exception exp)
            {
                Common.Log.Write(Resources.Texts.CompressError() + exp.Message);
                return false;
            }
            return true;
        }

        public static bool WaitForFileRelease(String src)
        {
            return WaitForFileMove(src, src, 30);
        }

        /// <summary>
        /// Retries TryMoveFile once a second for up to count attempts (30 if count is zero or
        /// less); with count 30, success after 29 failed tries gives true, while 30 failed tries,
        /// about 30 seconds, give false.
        /// </summary>
        public static bool WaitForFileMove(String file, String move_file, int count)
        {
            var b = false;
            if (count <= 0)
            {
                count = 30;
            }

            var i = 0;
            while (!TryMoveFile(file, move_file))
            {
                Thread.Sleep(1000);
                i++;
                if (i == count)
                {
                    break;
                }
            }

            if (i < count)
            {
                b = true;
            }

            return b;
        }
        /// <summary>
        /// When both paths are equal, the move is only a probe that succeeds if File.Move does not
        /// throw; otherwise the file is copied with overwrite, and the source is deleted only after
        /// the copy succeeds.
        /// </summary>
        private static bool TryMoveFile(string src, string desc)
        {
            bool success = false;
            if (src.Equals(desc))
            {
                try
                {
                    System.IO.File.Move(src, desc);
                    success = true;
                }

                catch (Exception)
                {
                }
            }
             else
            {
                
                    bool success1 = false;
                    try
                    {
                        System.IO.File.Copy(src, desc, true);
                        success1 = true;
                    }
                    catch (Exception)
                    {
                        success1 = false;
                    }

                    if (success1)
                    {
                        // A Delete that throws is not caught here and reaches the caller.
                        System.IO.File.Delete(src);
                        success = true;
                    }

                

            }

            return success;

        }

        /// <summary>
        /// Moves the files, and recursively the subfolders, of srcFolder into dir, then deletes
        /// srcFolder; FileInfo.MoveTo throws if a file of the same name already exists in the
        /// target.
        /// </summary>
        protected void MoveDirectoryContents(String dir, DirectoryInfo srcFolder)
        {
            if (!dir.EndsWith(Resources.Texts.DirectorySeparator()))
            {
                dir = dir + Resources.Texts.DirectorySeparator();
            }

            var descFile = srcFolder.GetFiles();
            for (var i = 0; i < descFile.Length; i++)
            {
                var info = descFile[i];
                info.MoveTo(dir + info.Name);
            }
            var folders = srcFolder.GetDirectories();
            for (var i = 0; i < folders.Length; i++)
            {
                var dirinfo = folders[i];
                var cacheDir = dir + dirinfo.Name + Resources.Texts.DirectorySeparator();
                if (!Directory.Exists(cacheDir))
                {
                    Directory.CreateDirectory(cacheDir);
                }
                // The recursion empties and deletes each subfolder, so the final non-recursive
                // delete of srcFolder finds it empty.
                MoveDirectoryContents(cacheDir, dirinfo);
            }

            //删除当前文件夹
            srcFolder.Delete();
        }

    }



}
