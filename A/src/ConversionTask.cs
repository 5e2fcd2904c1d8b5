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
            return BaseDirectory + aw.ax.B() + FolderName + aw.ax.b() + name;
        }

        public string BuildBasePath()
        {
            return BaseDirectory + aw.ax.C() + FolderName;
        }

        public string BuildFileName()
        {
            // The folder suffix depends on the source extension, while the output, log and named
            // paths below depend on TargetType instead.
            return BuildBasePath() + aw.ax.b() + FileNameStem + aw.ax.b()
                + (Extension.Equals(aw.ax.c()) ? aw.ax.d() : aw.ax.D());
        }

        public string BuildOutputPath()
        {
            if (TargetType.Equals(aw.ax.c()))
            {
                return BuildBasePath() + aw.ax.b() + FileNameStem + aw.ax.E() + FileNameStem + aw.ax.e();
            }

            else
            {
                return BuildBasePath() + aw.ax.b() + FileNameStem + aw.ax.F() + FileNameStem + aw.ax.e();
            }

        }

        /// <summary>
        /// Same layout as BuildOutputPath but without BaseDirectory, so the result is relative.
        /// </summary>
        public string BuildTempOutputPath()
        {
            if (TargetType.Equals(aw.ax.c()))
            {
                return aw.ax.C() + FolderName + aw.ax.b() + FileNameStem + aw.ax.E() + FileNameStem + aw.ax.e();
            }

            else
            {
                return aw.ax.C() + FolderName + aw.ax.b() + FileNameStem + aw.ax.F() + FileNameStem + aw.ax.e();
            }
        }

        public string BuildFolderPath()
        {
            return BuildBasePath() + aw.ax.f();
        }

        public string BuildLogPath()
        {
            return BuildBasePath() + aw.ax.b() + FileNameStem + aw.ax.b()
                + (TargetType.Equals(aw.ax.c()) ? aw.ax.g() : aw.ax.G());
        }

        public string BuildRootPath()
        {
            return BaseDirectory + aw.ax.H() + FolderName + aw.ax.b();
        }

        public string BuildSubPath()
        {
            return BaseDirectory + aw.ax.B() + FolderName;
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
            this.Extension = Path.GetExtension(v).Replace(aw.ax.h(), aw.ax.I());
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
            if (TargetType.Equals(aw.ax.c()))
            {
                return BuildBasePath() + aw.ax.b() + FileNameStem + aw.ax.E() + j;
            }

            else
            {
                return BuildBasePath() + aw.ax.b() + FileNameStem + aw.ax.F() + j;
            }
        }
    }
}
