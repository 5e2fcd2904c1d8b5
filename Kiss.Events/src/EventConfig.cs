/*
 * Holds the settings under the "message" config node: broker addresses and two timeouts in
 * milliseconds. ConfigBase fills the values from the attributes, and the defaults apply when a key
 * is absent. Both addresses default to a local AMQP endpoint, and the timeouts default to 1000 ms
 * and 5000 ms.
 */
using System;
using Kiss.Config;

namespace Kiss.Events
{
    /// <summary>
    /// 消息队列配置类。
    /// </summary>
    [ConfigNode("message")]
    public class EventConfig : ConfigBase
    {
        public static EventConfig Instance
        {
            get
            {
                // Each read goes through ConfigBase.GetConfig and not through a field held in this
                // class.
                return ConfigBase.GetConfig<EventConfig>();
            }
        }

        /// <summary>
        /// 消息队列通信地址。
        /// </summary>
        [ConfigProp("addr", ConfigPropAttribute.DataType.String, DefaultValue = "amqp://127.0.0.1:5672")]
        public string Addr { get; private set; }

        /// <summary>
        /// 消息队列通信绑定地址。
        /// </summary>
        [ConfigProp("addr_bind", ConfigPropAttribute.DataType.String, DefaultValue = "amqp://127.0.0.1:5672")]
        public string Addr_Bind { get; private set; }

        /// <summary>
        /// 消息队 列默认通信超时时间。
        /// 单位为：毫秒。
        /// </summary>
        [ConfigProp("timeout", ConfigPropAttribute.DataType.Int, DefaultValue = 1000)]
        public int Timeout { get; private set; }

        /// <summary>
        /// 消息队 列默认Request调用的通信超时时间。
        /// 单位为：毫秒。
        /// </summary>
        [ConfigProp("timeout_request", ConfigPropAttribute.DataType.Int, DefaultValue = 5000)]
        public int Timeout_Request { get; private set; }
    }
}
