using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Common;

namespace A
{
    /// <summary>
    /// 安全隔离帮助类
    /// </summary>
    internal class OfficeAutomation
    {
        #region 私有变量
        /// <summary>
        /// 要关闭的进程名称
        /// </summary>
        private static string processName;
        /// <summary>
        /// 用于调用方法时参数的转换
        /// </summary>
        protected static CultureInfo comCulture = new CultureInfo(Resources.TextTable.Text24());
        /// <summary>
        /// 调用结果
        /// </summary>
        [ThreadStatic]
        protected static Log result;
        /// <summary>
        /// 方法中的实际参数为缺省值的时候传递这个参数
        /// </summary>
        protected static object missingArg = System.Type.Missing;
        #endregion


        #region 隔离调用
        /// <summary>
        /// 将按两位数字编码的字符串还原为文本
        /// </summary>
        /// <param name="arg">编码字符串</param>
        /// <returns>文本</returns>
        public static string DecodeText(string arg)
        {

            // Each pair of digits becomes one letter: 00-25 give 'a'-'z' and 26-51 give 'A'-'Z',
            // so "0026" gives "aA". An odd length or non-digit pair throws.
            string str = string.Empty;
            for (int i = 0; i < arg.Length; i = i + 2)
            {
                string strAcscii = arg.Substring(i, 2);
                int intA = Convert.ToInt32(strAcscii);
                if (intA >= 26)
                {
                    str = str + Convert.ToChar(intA - 26 + 65).ToString();
                }
                else
                {
                    str = str + Convert.ToChar(intA + 65).ToString().ToLower();
                }
            }
            return str;
        }

        /// <summary>
        /// 判断COM对象的指定属性是否包含指定标记
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public static bool HasVersionTag(object ob)
        {
            // The property name is decoded in InvokeComMember. A null property value throws on
            // ToString.
            string s = InvokeComMember(ob, Resources.TextTable.Text17(), BindingFlags.GetProperty).ToString();

            if (s.ToLower().Contains(DecodeText(Resources.TextTable.Text18())))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 创建实例，隔离的主函数
        /// </summary>
        /// <returns></returns>
        public static object CreateComApplication()
        {
            // Frame 1 is the caller, so the ProgID comes from the class whose method called this
            // one (Word, Excel, PowerPoint). Inlining of that caller would change which frame this
            // is.
            StackTrace st = new StackTrace(true);
            StackFrame sf = st.GetFrame(1);
            MethodBase oMethod = sf.GetMethod();
            Type callerType = oMethod.DeclaringType;
            Type type = System.Type.GetTypeFromProgID(callerType.Name + Resources.TextTable.Text19() + DecodeText(Resources.TextTable.Text20()));

            object instance = System.Activator.CreateInstance(type);
            object[] attrs = callerType.GetCustomAttributes(typeof(Log), true);

            // Without a Log attribute, processName keeps whatever an earlier call set (null at
            // first).
            if (attrs.Length == 0)
                return instance;

            Log log = attrs[0] as Log;
            // Attr holds one or two '|'-separated encoded names. The first is used when
            // HasVersionTag matches; otherwise the second, if present, is put before the class
            // name.
            string[] names = log.Attr.Split('|');

            if (HasVersionTag(instance))
            {
                processName = DecodeText(names[0]);
            }
            else
            {
                if (names.Length == 2)
                    processName = DecodeText(names[1]) + callerType.Name;
                else
                    processName = callerType.Name.Replace(Resources.TextTable.Text21(), Resources.TextTable.Text22());
            }

            return instance;
        }

        /// <summary>
        /// 结束要关闭的进程
        /// </summary>
        /// <returns></returns>
        public static void KillOfficeProcesses()
        {
            // Kills every process with this name on the machine, not only the instance created
            // here. processName is one static shared by all subclasses, so the last
            // CreateComApplication decides the target.
            Process[] processes = Process.GetProcessesByName(processName);

            foreach (Process process in processes)
            {
                process.Kill();
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// 设置调用结果
        /// </summary>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static Log MakeResult(int code, string msg)
        {
            // result belongs to the calling thread and is a new instance each time, so neither a
            // Log already returned nor another conversion's thread sees the change.
            result = new Log() { Code = code, Msg = msg };
            return result;
        }

        /// <summary>
        /// 负责调用反射
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <param name="propertyName"></param>
        /// <param name="bindingFlags"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static object InvokeComMember(object applicationObject, string propertyName, BindingFlags bindingFlags, object[] args = null)
        {

            // Member names arrive in the two-digit encoded form and are decoded only here.
            propertyName = DecodeText(propertyName);
            Type applicationObjectType = applicationObject.GetType();

            // comCulture fixes how InvokeMember converts arguments, whatever the thread's culture.
            return applicationObjectType.InvokeMember(propertyName, bindingFlags, null, applicationObject, args, comCulture);
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <param name="propertyName"></param>
        /// <param name="args"></param>
        public static void SetComProperty(object applicationObject, string propertyName, object[] args)
        {
            InvokeComMember(applicationObject, propertyName, BindingFlags.SetProperty, args);
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static object GetComProperty(object applicationObject, string propertyName)
        {
            return InvokeComMember(applicationObject, propertyName, BindingFlags.GetProperty);
        }
        /// <summary>
        /// 调用方法
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static object InvokeComMethod(object applicationObject, string propertyName, object[] args)
        {
            return InvokeComMember(applicationObject, propertyName, BindingFlags.InvokeMethod, args);
        }

        /// <summary>
        /// 在限定时间内调用方法并返回结果
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <param name="args"></param>
        public static object RunWithTimeout(object applicationObject, params object[] args)
        {
            // Returns null on failure or timeout. Callers then return this thread's result, which
            // the worker's outcome is handed to only when it ends in time.
            object invokeResult = null;
            Log outcome = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    invokeResult = InvokeComMethod(applicationObject, Resources.TextTable.Text38(), args);
                }
                catch (Exception ex)
                {
                    outcome = MakeResult(-1002, (ex.InnerException ?? ex).Message);
                    // -1001 replaces -1002 when the message contains the marker text.
                    if ((ex.InnerException ?? ex).Message.Contains(Resources.TextTable.Text39()))
                    {
                        outcome = MakeResult(-1001, (ex.InnerException ?? ex).Message);
                    }
                }
            });
            thread.Start();
            // The open call gets 30 seconds; a timeout fails with -1002. A thread blocked inside
            // COM code does not react to Abort until it returns to managed code.
            if (!thread.Join(30000))
            {
                thread.Abort();
                MakeResult(-1002, new TimeoutException().Message);
                return null;
            }
            result = outcome ?? new Log();
            return invokeResult;
        }

        /// <summary>
        /// 在限定时间内调用方法，随后结束进程
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <param name="args"></param>
        public static void RunShutdownWithTimeout(object applicationObject, object[] args)
        {
            Log outcome = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    InvokeComMethod(applicationObject, Resources.TextTable.Text40(), args);
                    // Processes are killed after the call returned without throwing, or on a
                    // timeout. On an exception they are left running.
                    KillOfficeProcesses();
                    outcome = MakeResult(1, Resources.TextTable.Text41());
                }
                catch (Exception ex)
                {
                    outcome = MakeResult(-1003, (ex.InnerException ?? ex).Message);
                }
            });
            thread.Start();
            // Five minutes for this step. result holds 1 on success and -1003 on error or timeout.
            if (!thread.Join(300000))
            {
                thread.Abort();
                KillOfficeProcesses();
                MakeResult(-1003, new TimeoutException().Message);
                return;
            }
            result = outcome;
        }

        /// <summary>
        /// 在限定时间内调用导出方法，随后结束进程
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <param name="args"></param>
        public static void RunExportWithTimeout(object applicationObject, params object[] args)
        {
            Log outcome = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    // Same pattern as RunShutdownWithTimeout, with code 2 on success and -1004 on
                    // error or timeout.
                    InvokeComMethod(applicationObject, Resources.TextTable.Text42(), args);
                    KillOfficeProcesses();
                    outcome = MakeResult(2, Resources.TextTable.Text43());
                }
                catch (Exception ex)
                {
                    outcome = MakeResult(-1004, (ex.InnerException ?? ex).Message);
                }
            });
            thread.Start();
            if (!thread.Join(300000))
            {
                thread.Abort();
                KillOfficeProcesses();
                MakeResult(-1004, new TimeoutException().Message);
                return;
            }
            result = outcome;
        }

        /// <summary>
        /// 获取COM对象的名称属性
        /// </summary>
        /// <param name="ob"></param>
        public static object GetComName(object ob)
        {
            return GetComProperty(ob, Resources.TextTable.Text23());
        }
        #endregion         
    }  
    
}
