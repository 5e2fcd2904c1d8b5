/*
 * Sends notices that objects of one type were inserted, updated or deleted. SyncDataBroker frames
 * the change as a single string and hands it to Broker. The async path pushes it to
 * "datasync_push_queue", while the sync path makes a request to "datasync_rpc_queue" that waits up
 * to 10000 ms and discards the reply. SyncDataHandlerAttribute marks a plugin class with the model
 * type it handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kiss.Config;
using Kiss.Json;
using Kiss.Plugin;

namespace Kiss.Events
{
    public class SyncDataBroker
    {
        /// <summary>
        /// Serialized by the JavaScriptSerializer inside the header.
        /// </summary>
        public enum ActionType
        {
            Insert = 0,
            Update,
            Delete,
        }

        public class SyncData
        {
            public string TypeName { get; set; }
            public ActionType Action { get; set; }
        }

        public static void Send<T>(ActionType action, List<T> list, bool async = true)
        {
            var js = new JavaScriptSerializer();
            var data = new SyncData
            {
                TypeName = typeof(T).FullName,
                Action = action,
            };
            // The frame is "0", then the header's JSON length as 8 digits, then the header JSON,
            // then the list JSON. For example, a 45-character header gives "0" + "00000045" +
            // header + list, so a reader can split header from body without parsing.
            StringBuilder sb = new StringBuilder("0");
            var dataStr = js.Serialize(data);
            sb.Append(dataStr.Length.ToString("00000000"));
            sb.Append(dataStr);
            sb.Append(js.Serialize(list));

            if (async)
            {
                Broker.Push(EventConfig.Instance.Addr, sb.ToString(), 1000, "datasync_push_queue");
            }
            else
            {
                Broker.Request(EventConfig.Instance.Addr, sb.ToString(), "datasync_rpc_queue", 10000);
            }
        }

        /// <summary>
        /// Wraps the single item in a one-element list, so receivers always get a JSON array.
        /// </summary>
        public static void Send<T>(ActionType action, T item, bool async = true)
        {
            SyncDataBroker.Send<T>(action, new List<T> { item }, async);
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class SyncDataHandlerAttribute : PluginAttribute
    {
        public Type ModelType { get; set; }
    }
}
