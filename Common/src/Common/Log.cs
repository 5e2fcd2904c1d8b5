using System;
using System.IO;

namespace Common
{
    /// <summary>
    /// 错误日志信息
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class Log : Attribute
    {
        /// <summary>
        /// Log serves both as the class attribute whose Attr carries the encoded process names and
        /// as the Code/Msg result of a conversion.
        /// </summary>
        private int m_code;
        private string m_message;
        private string m_attr;
        private static string logPath;
        /// <summary>
        /// 状态码
        /// </summary>
        public int Code
        {
            get { return this.m_code; }
            set { this.m_code = value; }
        }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string Msg
        {
            get { return this.m_message; }
            set { this.m_message = value; }
        }

        public string Attr
        {
            get { return this.m_attr; }
            set { this.m_attr = value; }
        }

        /// <summary>
        /// 日志路径
        /// </summary>
        private static string LOG_PATH
        {
            get { return logPath; }
            set { logPath = value; }
        }

        /// <summary>
        /// 初始化Log
        /// </summary>
        public Log()
        { }
        
        /// <summary>
        /// 初始化Log
        /// </summary>
        /// <param name="attr">附加属性</param>
        public Log(string attr)
        {
            this.Attr = attr;
        }

        /// <summary>
        /// 写日志
        /// </summary> 
        public static void Write(string text)
        {
             Log.Write(LOG_PATH, text);
        }
        /// <summary>
        /// 写文本
        /// </summary>
        /// <param name="path">地址</param>
        /// <param name="text">要写入的文本</param>
        public static void Write(string path, string text)
        {

            // Every call replaces the static path, and the one-argument Write reuses the last one.
            // Before any call here the path is null and nothing is written; a bare file name is
            // written in the working folder.
            LOG_PATH = path;
            if (string.IsNullOrEmpty(LOG_PATH))
                return;
            string folder = Path.GetDirectoryName(LOG_PATH);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // Opens in append mode, so existing log lines are kept.
            using (StreamWriter sw = new StreamWriter(LOG_PATH, true))
            {
                sw.WriteLine(DateTime.Now.ToString() + Resources.TextTable.Text25() + text);
                sw.Close();
            }
        }


    }

   

}
