using System;
using System.IO;

namespace A
{
    /// <summary>
    /// Describes one file to convert and builds every path used for it from the base directory,
    /// folder name and file stem.
    /// </summary>
    public class ConversionTask
    {
        private string source;
        private string baseDirectory;
        private string extension;
        private string fileNameStem;
        private string folderName;
        private long lastWriteStamp;
        private string targetType;

        public ConversionTask(string lessonId, string accesserid, string sourcePath, string access,
            String catalog)
        {
            this.FileNameStem = lessonId;
            this.FolderName = accesserid;
            this.BaseDirectory = access;
            this.TargetType = catalog;
            var fileInfo = new FileInfo(sourcePath);
            // The stamp is whole seconds since 1970 of the source's last write; a missing file
            // gives FileInfo's placeholder time rather than an exception.
            this.LastWriteStamp = fileInfo != null ? FileUtil.ToUnixSeconds(fileInfo.LastWriteTimeUtc) : 0;
            this.SetSourcePath(sourcePath);
        }

        public String BuildTimestampedPath(String name)
        {
            return BaseDirectory + Resources.Texts.BackupFolder() + FolderName + Resources.Texts.PathSeparator() + name;
        }

        public string BuildBasePath()
        {
            return BaseDirectory + Resources.Texts.FilesFolder() + FolderName;
        }

        public string BuildFileName()
        {
            // The folder suffix depends on the source extension, while the output, log and named
            // paths below depend on TargetType instead.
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
        /// Same layout as BuildOutputPath but without BaseDirectory, so the result is relative.
        /// </summary>
        public string BuildTempOutputPath()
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

        public string BuildFolderPath()
        {
            return BuildBasePath() + Resources.Texts.StatusLogFile();
        }

        public string BuildLogPath()
        {
            return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.PathSeparator()
                + (TargetType.Equals(Resources.Texts.Public()) ? Resources.Texts.PublicDoneMarker() : Resources.Texts.DoneMarker());
        }

        public string BuildRootPath()
        {
            return BaseDirectory + Resources.Texts.TempFolder() + FolderName + Resources.Texts.PathSeparator();
        }

        public string BuildSubPath()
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

        /// <summary>
        /// Setting the source also recomputes Extension, so the two must always be changed together
        /// through this method.
        /// </summary>
        public void SetSourcePath(String v)
        {
            source = v;
            this.Extension = Path.GetExtension(v).Replace(Resources.Texts.ExtensionDot(), Resources.Texts.Empty());
        }

        public string TargetType
        {
            get { return targetType; }
            set { targetType = value; }
        }

        /// <summary>
        /// Builds a sibling of the output archive with a caller-chosen file name; BackupSource uses
        /// it for the hash-named copy.
        /// </summary>
        internal string BuildNamedPath(String j)
        {
            if (TargetType.Equals(Resources.Texts.Public()))
            {
                return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.PublicFolder() + j;
            }

            else
            {
                return BuildBasePath() + Resources.Texts.PathSeparator() + FileNameStem + Resources.Texts.NonPublicFolder() + j;
            }
        }
    }
}
