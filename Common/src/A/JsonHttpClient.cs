/*
 * Sends HTTP requests to a configured web API and turns the JSON replies into objects. FetchJson
 * and PostJson build the address the same way. They join apiRoot and ApiPrefix, which are read
 * from configuration once when the class is first used, with the caller's relative url. A url
 * containing Text04() skips ApiPrefix. PostJson adds a request time and a hash to the body.
 * FetchJson lets every exception reach the caller, while PostJson logs it and returns default(T).
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Kiss;
using Kiss.Config;
using Kiss.Json;
using Kiss.Utils;

namespace A
{
    /// <summary>
    /// 用于发送HTTP请求的类
    /// </summary>
    public class JsonHttpClient
    {

        /// <summary>
        /// 转换成JSON字符串
        /// </summary>
        /// <param name="o">对象</param>
        /// <returns>JSON字符串</returns>
        public static string Serialize(object o)
        {
            // A new serializer is created on each call, so no serializer state is shared between
            // calls.
            return new JavaScriptSerializer().Serialize(o);
        }

        /// <summary>
        /// 将JSON字符串反序列化为对象
        /// </summary>
        /// <typeparam name="T">反序列化后的对象类型</typeparam>
        /// <param name="json">JSON字符串</param>
        /// <returns>对象</returns>
        public static T Deserialize<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }

        /// <summary>
        /// 网站接口地址
        /// </summary>
        private static string apiRoot = ConfigBase.GetConfig(Resources.TextTable.Text14())[Resources.TextTable.Text15()];

        /// <summary>
        /// 接口路径前缀
        /// </summary>
        public static string ApiPrefix = ConfigBase.GetConfig(Resources.TextTable.Text14())[Resources.TextTable.Text16()];

        /// <summary>
        /// 发送请求并反序列化返回的JSON
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="url">请求地址</param>
        /// <param name="timeout">超时毫秒数</param>
        /// <returns>对象</returns>
        public static T FetchJson<T>(string url, int timeout = 60000)
        {
            // For example, with apiRoot "R", ApiPrefix "P" and url "x", the address is "RPx".
            string address = apiRoot + ApiPrefix + url;
            if (url.Contains(Resources.TextTable.Text04()))
            {
                // TrimStart removes every leading '/', so "/x" and "//x" both become apiRoot +
                // Text05() + "x".
                address = apiRoot + Resources.TextTable.Text05() + url.TrimStart('/');
            }
            HttpWebRequest request = WebRequest.Create(address) as HttpWebRequest;
            request.Method = Resources.TextTable.Text06();
            // The timeout is in milliseconds and covers GetResponse; the default 60000 is one
            // minute.
            request.Timeout = timeout;
            using (Stream stream = (request.GetResponse() as HttpWebResponse).GetResponseStream())
            {
                // The body is always read as UTF-8, whatever charset the response declares.
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string ret = reader.ReadToEnd();
                return Deserialize<T>(ret);
            }
        }

        /// <summary>
        /// 负责Post请求到指定地址
        /// </summary>
        /// <typeparam name="T">返回类型</typeparam>
        /// <param name="url">地址</param>
        /// <param name="data">传输的数据</param>
        /// <param name="timeout">超时毫秒数</param>
        /// <returns>对象，失败时为默认值</returns>
        public static T PostJson<T>(string url, string data = "", int timeout = 60000)
        {

            try
            {
                string address = apiRoot + ApiPrefix + url;
                if (url.Contains(Resources.TextTable.Text04()))
                {
                    address = apiRoot + Resources.TextTable.Text05() + url.TrimStart('/');
                }

                HttpWebRequest request = WebRequest.Create(address) as HttpWebRequest;
                request.Method = Resources.TextTable.Text07();
                request.ContentType = Resources.TextTable.Text08();
                request.Timeout = timeout;

                // The separator is added only when caller data is present, so an empty body
                // carries only the time fields.
                if (!string.IsNullOrEmpty(data)) data += Resources.TextTable.Text09();

                DateTime dt = DateTime.Now;
                string requestTime = dt.ToString(Resources.TextTable.Text10());
                // The hash covers the formatted local time followed by Text13(), so the same
                // requestTime string must be sent and hashed.
                data += Resources.TextTable.Text11() + requestTime + Resources.TextTable.Text12() + SecurityUtil.MD5_Hash(requestTime + Resources.TextTable.Text13());
              
                // Encoding.ASCII turns any non-ASCII character in data into '?' before sending.
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(buffer, 0, buffer.Length);
                }
                using (Stream stream = (request.GetResponse() as HttpWebResponse).GetResponseStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    string result = reader.ReadToEnd();
                    return Deserialize<T>(result);
                }
            }
            catch (Exception ex)
            {
                // The url comes first in the message, then the exception text; execution then
                // falls through to the default return.
                LogManager.GetLogger<JsonHttpClient>().Error(url + ex.Message);
            }
            // This is null for reference types and zero for value types, so a failure cannot be
            // told apart from a response that deserializes to that value.
            return default(T);
        }
    }
}
