/*
 * Holds one conversion request and derives every file-system path the converters use from three
 * parts: the base directory, the folder name and the file-name stem. Paths are built by plain
 * string concatenation, so all separators come from the resource strings. TargetType chooses
 * between the public and non-public variants of the output, relative output, named sibling and
 * marker paths. The source path changes only through SetSourcePath, which also refreshes Extension
 * for converter routing.
 */
using System;
using System.IO;

namespace A
{
    public class ConversionTask
    {
        /// <summary>
        /// Backing fields; source has no property, so every change goes through SetSourcePath and
        /// keeps Extension in step with it.
        /// </summary>
        private string source;
        private string baseDirectory;
        private string extension;
        private string fileNameStem;
        private string folderName;
        private long lastWriteStamp;
        private string targetType;

        public ConversionTask(string fileNameStem, string folderName, string sourcePath,
            string baseDirectory, String targetType)
        {
            this.FileNameStem = fileNameStem;
            this.FolderName = folderName;
            this.BaseDirectory = baseDirectory;
            this.TargetType = targetType;
            var fileInfo = new FileInfo(sourcePath);
            // LastWriteStamp is taken once, at construction, as Unix seconds of the UTC write
            // time; for a file that does not exist, FileInfo reports 1601-01-01 UTC, which gives a
            // large negative value.
            this.LastWriteStamp = fileInfo != null ? FileUtil.ToUnixSeconds(fileInfo.LastWriteTimeUtc) : 0;
            this.SetSourcePath(sourcePath);
        }

        public String BuildBackupPath(String name)
        {
            // Passing an empty name returns the backup folder itself with its trailing separator,
            // which BackupOutput uses to test for that folder and create it.
            return BaseDirectory + Resources.Texts.BackupFolder() + FolderName + Resources.Texts.PathSeparator() + name;
        }

        public string BuildBasePath()
        {
            return BaseDirectory + Resources.Texts.FilesFolder() + FolderName;
        }

        public string BuildImagesPath()
        {
            return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.PathSeparator()
                + (Extension.Equals(Resources.Texts.Public()) ? Resources.Texts.PublicImagesFolder() : Resources.Texts.ImagesFolder());
        }

        public string BuildOutputPath()
        {
            if (TargetType.Equals(Resources.Texts.Public()))
            {
                return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.PublicFolder() + FileNameStem + Resources.Texts.ZipExtension();
            }

            else
            {
                return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.NonPublicFolder() + FileNameStem + Resources.Texts.ZipExtension();
            }

        }

        /// <summary>
        /// Same layout as BuildOutputPath but without BaseDirectory, so the result is relative to
        /// the configured root.
        /// </summary>
        public string BuildRelativeOutputPath()
        {
            if (TargetType.Equals(Resources.Texts.Public()))
            {
                return Resources.Texts.FilesFolder() + FolderName + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.PublicFolder() + FileNameStem + Resources.Texts.ZipExtension();
            }

            else
            {
                return Resources.Texts.FilesFolder() + FolderName + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.NonPublicFolder() + FileNameStem + Resources.Texts.ZipExtension();
            }
        }

        /// <summary>
        /// The status log sits in the folder's base path, so every task with the same FolderName
        /// shares one log.
        /// </summary>
        public string BuildStatusLogPath()
        {
            return BuildBasePath() + Resources.Texts.StatusLogFile();
        }

        /// <summary>
        /// CreateMarkerFile writes an empty file here only after compression succeeds; public and
        /// non-public targets use different marker names.
        /// </summary>
        public string BuildMarkerPath()
        {
            return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.PathSeparator()
                + (TargetType.Equals(Resources.Texts.Public()) ? Resources.Texts.PublicDoneMarker() : Resources.Texts.DoneMarker());
        }

        public string BuildTempPath()
        {
            return BaseDirectory + Resources.Texts.TempFolder() + FolderName + Resources.Texts.PathSeparator();
        }

        public string BuildBackupFolderPath()
        {
            return BaseDirectory + Resources.Texts.BackupFolder() + FolderName;
        }

        public string BaseDirectory
        {
            get { return baseDirectory; }
            set { baseDirectory = value; }
        }

        public string Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        public string FileNameStem
        {
            get { return fileNameStem; }
            set { fileNameStem = value; }
        }

        public string FolderName
        {
            get { return folderName; }
            set { folderName = value; }
        }

        public long LastWriteStamp
        {
            get { return lastWriteStamp; }
            set { lastWriteStamp = value; }
        }

        public string GetSourcePath()
        {
            return source;
        }

        public void SetSourcePath(String value)
        {
            source = value;
            // Path.GetExtension returns an empty string for a name without an extension, which
            // leaves Extension empty; RouteConversion then looks that up like any other value.
            this.Extension = Path.GetExtension(value).Replace(Resources.Texts.ExtensionDot(), Resources.Texts.Empty());
        }

        public string TargetType
        {
            get { return targetType; }
            set { targetType = value; }
        }

        /// <summary>
        /// Builds a sibling of the output archive with a caller-chosen file name; BackupOutput uses
        /// it for the hash-named copy.
        /// </summary>
        internal string BuildNamedPath(String name)
        {
            if (TargetType.Equals(Resources.Texts.Public()))
            {
                return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.PublicFolder() + name;
            }

            else
            {
                return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.NonPublicFolder() + name;
            }
        }
    }
}
