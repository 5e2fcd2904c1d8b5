namespace Resources
{
    /// <summary>
    /// Texts of the converter part: folder and file names, extensions, separators, log and status
    /// messages, the convert command's name and parameter keys, and setting keys. Paths are joined
    /// with "/".
    /// </summary>
    internal class Texts
    {
        // DocumentConversion: the short-name buffer's fill and the trailing separator it strips.
        public static string ShortPathFill() { return " "; }
        public static string TrailingSeparator() { return "/"; }

        // ConversionTask: folders under the base directory and the names inside them.
        public static string BackupFolder() { return "/backup/"; }
        public static string PathSeparator() { return "/"; }
        public static string FilesFolder() { return "/files/"; }
        public static string Public() { return "public"; }
        public static string ImagesFolder() { return "images"; }
        public static string PublicImagesFolder() { return "public_images"; }
        public static string PublicFolder() { return "/public/"; }
        public static string ZipExtension() { return ".zip"; }
        public static string NonPublicFolder() { return "/"; }
        public static string StatusLogFile() { return "/status.json"; }
        public static string DoneMarker() { return "done"; }
        public static string PublicDoneMarker() { return "public_done"; }
        public static string TempFolder() { return "/temp/"; }
        public static string ExtensionDot() { return "."; }
        public static string Empty() { return ""; }

        // FileUtil: the hash's hex format, its error text, the folders ClearDirectory spares and the
        // path separator.
        public static string HexFormat() { return "x2"; }
        public static string Md5Error() { return "计算文件MD5出错："; }
        public static string DotSvnFolder() { return ".svn"; }
        public static string UnderscoreSvnFolder() { return "_svn"; }
        public static string DirectorySeparator() { return "/"; }

        // ConvertCommand: the command's name and its parameter keys.
        public static string ConvertCommandName() { return "convert"; }
        public static string PathKey() { return "path"; }
        public static string IdKey() { return "id"; }
        public static string PublicKey() { return "public"; }

        // ConversionRouter: the extension that every converter takes, and the error when none does.
        public static string AnyExtension() { return "*"; }
        public static string NoConverterError() { return "没有可以转换该文件的转换器："; }

        // ConverterBase: log and status messages, file names and setting keys.
        public static string SourceMissingLog() { return "源文件不存在："; }
        public static string SourceMissingStatus() { return "源文件不存在"; }
        public static string StartedStatus() { return "开始转换"; }
        public static string CompressFailedStatus() { return "压缩失败"; }
        public static string DoneStatus() { return "转换完成"; }
        public static string BackupFailedStatus() { return "备份失败"; }
        public static string BackupStartLog() { return "开始备份："; }
        public static string TextExtension() { return ".txt"; }
        public static string BackupError() { return "备份出错："; }
        public static string StatusLabel() { return "状态："; }
        public static string FileLabel() { return "，文件："; }
        public static string ConverterTool() { return "~/tools/converter.exe"; }
        public static string ConverterToolArguments() { return "\"{0}\" \"{1}\""; }
        public static string PageSeparator() { return "/"; }
        public static string JpegExtension() { return ".jpg"; }
        public static string ThumbnailTool() { return "~/tools/thumbnail.exe"; }
        public static string ThumbnailToolArguments() { return "\"{0}\" \"{1}\" {2} {3} {4}"; }
        public static string ThumbnailWidthKey() { return "thumbnail_width"; }
        public static string ThumbnailHeightKey() { return "thumbnail_height"; }
        public static string ToolUserName() { return ""; }
        public static string CacheZipFile() { return "cache.zip"; }
        public static string CompressDoneLog() { return "压缩完成"; }
        public static string CompressError() { return "压缩出错："; }
        public static string NullStatusError() { return "状态为空，未写入状态日志"; }
        public static string RootKey() { return "root"; }

        // ImageConverter and BitmapConverter: messages, the output file and the one extension that
        // takes the configured bound.
        public static string ImageStartLog() { return "开始转换图片："; }
        public static string FirstPageFile() { return "/1.jpg"; }
        public static string GifExtension() { return ".gif"; }
        public static string ImageDoneLog() { return "图片转换完成"; }

        // OfficeConverter: messages, the PDF copy's name and the extension that skips Office.
        public static string DocumentStartLog() { return "开始转换文档："; }
        public static string SourcePdfFile() { return "source.pdf"; }
        public static string PdfExtension() { return "pdf"; }
        public static string OfficeFailedLog() { return "Office转换失败："; }
        public static string OfficeFailedStatus() { return "Office转换失败"; }
        public static string PdfPagesFailedStatus() { return "PDF页面转换失败"; }
        public static string DocumentDoneLog() { return "文档转换完成"; }
    }
}
