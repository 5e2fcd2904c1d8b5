/*
 * Converts a workbook through the Excel COM application in three steps: start the application,
 * open the file through Workbooks under a time limit, then save and close it while the processes
 * are ended. Each step leaves its outcome in the calling thread's result, which is what Convert
 * returns.
 */
using Common;
using System;
using A;

namespace Common
{
    /// <summary>
    /// Excel类
    /// </summary>
    [Log("0419")]
    class Excel : OfficeAutomation
    {
        /// <summary>
        /// Excel文件转换
        /// </summary>
        /// <param name="input">源文件</param>
        /// <param name="output">目标文件</param>
        /// <param name="filetype">文件类型</param>
        /// <returns></returns>
        public static Log Convert(string input, string output, int filetype)
        {
            object excelApplication = CreateComApplication();
            if (excelApplication == null)
                return result;
 
            object workbooks = GetComProperty(excelApplication, Resources.TextTable.Text44());
            // A null workbook means the open call failed or ran out of time, and result already
            // holds the error code.
            object workbook = RunWithTimeout(workbooks, new object[] { input, missingArg, missingArg, missingArg, Resources.TextTable.Text45() });
            if (workbook == null)
                return result;

            // For Excel the arguments are passed as filetype first, then output; Word passes them
            // the other way round.
            RunShutdownWithTimeout(workbook, new object[] { filetype, output });

            return result;
        }
    }
}
