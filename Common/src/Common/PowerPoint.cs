using Common;
using System;
using System.IO;
using A;

namespace Common
{
    /// <summary>
    /// Power Point类
    /// </summary>
    [Log("221515")]
    class PowerPoint : OfficeAutomation
    {
        /// <summary>
        /// 转换文件(格式以扩展名为准)
        /// </summary>
        /// <param name="input">输入文件</param>
        /// <param name="output">输出文件</param>
        /// <param name="filetype">输出格式</param>
        /// <returns></returns>
        public static Log Convert(string input, string output, int filetype)
        {
            // A fixed text is appended to the input path before it is opened.
            input = input + Resources.TextTable.Text47();

            object pptApplication = CreateComApplication();
            if (pptApplication == null)
                return result;

            object presentations = GetComProperty(pptApplication, Resources.TextTable.Text46());
            // The last open argument is 2 or 0 depending on HasVersionTag of the application.
            object presentation = RunWithTimeout(presentations, new object[] { input, 1, -1, HasVersionTag(pptApplication) ? 2 : 0 });
            if (presentation == null)
                return result;

            string ext = Path.GetExtension(output).ToLower().TrimStart('.');
            // The output extension chooses the format: 11 or 32 for the two recognized extensions,
            // else filetype, also for an output without an extension.
            int fileType = ext == DecodeText(Resources.TextTable.Text48()) ? 11 : ext == DecodeText(Resources.TextTable.Text49()) ? 32 : filetype;
            
            RunExportWithTimeout(presentation, new object[] { output, fileType});

            return result;
        }
    }
}
