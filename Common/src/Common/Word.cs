/*
 * Converts a document through the Word COM application. The steps are: start the application, open
 * the file through Documents under a time limit, then save to output and end the processes. The
 * outcome of each step is the calling thread's result, which Convert returns.
 */
using Common;
using System;
using A;

namespace Common
{
    /// <summary>
    /// Word类
    /// </summary>
    [Log("221518|480813")]
    class Word : OfficeAutomation
    {
        /// <summary>
        /// Word转换为PdF
        /// </summary>
        /// <param name="input">源文件</param>
        /// <param name="output">目标文件</param>
        /// <param name="filetype">文件类型</param>
        /// <returns></returns>
        public static Log Convert(string input, string output, int filetype)
        {
            object wordApplication = CreateComApplication();
            if (wordApplication == null)
                return result;

            object documents = GetComProperty(wordApplication, Resources.TextTable.Text50());
            object appName = GetComName(wordApplication);
            appName.ToString();
            object document = RunWithTimeout(documents, new object[] { input, missingArg, missingArg, missingArg, Resources.TextTable.Text45() });
            // A null document means the open call failed or ran out of time, and result already
            // holds its error code.
            if (document == null)
                return result;

            // The caller's filetype is overwritten, so every Word conversion uses format 17.
            filetype = 17;
            // For Word the arguments are output first, then filetype; the Excel path uses the
            // opposite order.
            RunShutdownWithTimeout(document, new object[] { output, filetype });
            
            return result;
        }
    }
}
