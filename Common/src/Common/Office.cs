/*
 * Routes a conversion to Word, Excel or PowerPoint according to the input file's extension. The
 * tests run in that order, so a suffix that fits two groups goes to the first. A suffix that fits
 * none gets back the default Log with code -1.
 */
using System;
using System.Linq;
using System.Text;

namespace Common
{
    /// <summary>
    /// Office公共类
    /// </summary>
    public class Office
    {
        /// <summary>
        /// 转换文件(格式以扩展名为准)
        /// </summary>
        /// <param name="input">输入文件</param>
        /// <param name="output">输出文件</param>
        /// <param name="filetype">输出格式</param>
        /// <returns></returns>
        public static Log Convert(string input, string output, int filetype = 0)
        {
           return ConvertByExtension(input, output, filetype);
        }

        /// <summary>
        /// 转换文件(格式以扩展名为准)
        /// </summary>
        /// <param name="input">输入文件</param>
        /// <param name="output">输出文件</param>
        /// <param name="filetype">输出格式</param>
        /// <returns></returns>
        private static Log ConvertByExtension(string input, string output, int filetype = 0)
        {
            // This log is returned unchanged when no branch matches.
            Log log = new Log() { Code = -1, Msg = Resources.TextTable.Text26() };
            string extension = System.IO.Path.GetExtension(input);
            // For example, "Report.DOCX" gives "docx"; a file without an extension gives an empty
            // suffix.
            string suffix = extension.Length > 0 ? extension.Substring(1).ToLower() : string.Empty;
            // The Contains tests match any suffix that includes the text, not only an exact
            // suffix.
            if (suffix.Contains(Resources.TextTable.Text27()) || suffix == Resources.TextTable.Text28() || suffix == Resources.TextTable.Text29())
            {
                log =  Word.Convert(input, output, filetype);
            }
            else if (suffix.Contains(Resources.TextTable.Text30()) || suffix == Resources.TextTable.Text31() || suffix == Resources.TextTable.Text32())
            {
                log =  Excel.Convert(input, output, filetype);
            }
            else if (suffix.Contains(Resources.TextTable.Text33()) || suffix == Resources.TextTable.Text34() || suffix.Contains(Resources.TextTable.Text35()))
            {
                log =  PowerPoint.Convert(input, output, filetype);
            }

            return log;
        }



    }
}
