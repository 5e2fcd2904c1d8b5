namespace aw
{
    /// <summary>
    /// Texts of the converter part: folder and file names, extensions, separators, log and status
    /// messages, the convert command's name and parameter keys, and setting keys. Paths are joined
    /// with "/".
    /// </summary>
    internal class ax
    {
        // DocumentConversion: the short-name buffer's fill and the trailing separator it strips.
        public static string A() { return " "; }
        public static string a() { return "/"; }

        // ConversionTask: folders under the base directory and the names inside them.
        public static string B() { return "/backup/"; }
        public static string b() { return "/"; }
        public static string C() { return "/files/"; }
        public static string c() { return "public"; }
        public static string D() { return "images"; }
        public static string d() { return "public_images"; }
        public static string E() { return "/public/"; }
        public static string e() { return ".zip"; }
        public static string F() { return "/"; }
        public static string f() { return "/status.json"; }
        public static string G() { return "done"; }
        public static string g() { return "public_done"; }
        public static string H() { return "/temp/"; }
        public static string h() { return "."; }
        public static string I() { return ""; }

        // FileUtil: the hash's hex format, its error text, the folders ClearDirectory spares and the
        // path separator.
        public static string i() { return "x2"; }
        public static string J() { return "计算文件MD5出错："; }
        public static string j() { return ".svn"; }
        public static string K() { return "_svn"; }
        public static string k() { return "/"; }

        // ConvertCommand: the command's name and its parameter keys.
        public static string L() { return "convert"; }
        public static string l() { return "path"; }
        public static string M() { return "id"; }
        public static string m() { return "public"; }

        // ConversionRouter: the extension that every converter takes, and the error when none does.
        public static string N() { return "*"; }
        public static string n() { return "没有可以转换该文件的转换器："; }

        // ConverterBase: log and status messages, file names and setting keys.
        public static string aD() { return "源文件不存在："; }
        public static string ad() { return "源文件不存在"; }
        public static string aE() { return "开始转换"; }
        public static string aF() { return "压缩失败"; }
        public static string af() { return "转换完成"; }
        public static string aG() { return "备份失败"; }
        public static string ag() { return "开始备份："; }
        public static string aH() { return ".txt"; }
        public static string ah() { return "备份出错："; }
        public static string aI() { return "状态："; }
        public static string ai() { return "，文件："; }
        public static string aJ() { return "~/tools/converter.exe"; }
        public static string aj() { return "\"{0}\" \"{1}\""; }
        public static string aK() { return "/"; }
        public static string ak() { return ".jpg"; }
        public static string aL() { return "~/tools/thumbnail.exe"; }
        public static string al() { return "\"{0}\" \"{1}\" {2} {3} {4}"; }
        public static string aM() { return "thumbnail_width"; }
        public static string am() { return "thumbnail_height"; }
        public static string aN() { return ""; }
        public static string an() { return "cache.zip"; }
        public static string aO() { return "压缩完成"; }
        public static string ao() { return "压缩出错："; }
        public static string ap() { return "状态为空，未写入状态日志"; }
        public static string aQ() { return "root"; }

        // ImageConverter and BitmapConverter: messages, the output file and the one extension that
        // takes the configured bound.
        public static string aR() { return "开始转换图片："; }
        public static string ar() { return "/1.jpg"; }
        public static string aS() { return ".gif"; }
        public static string @as() { return "图片转换完成"; }

        // OfficeConverter: messages, the PDF copy's name and the extension that skips Office.
        public static string aT() { return "开始转换文档："; }
        public static string at() { return "source.pdf"; }
        public static string aU() { return "pdf"; }
        public static string au() { return "Office转换失败："; }
        public static string aV() { return "Office转换失败"; }
        public static string av() { return "PDF页面转换失败"; }
        public static string aW() { return "文档转换完成"; }
    }
}
