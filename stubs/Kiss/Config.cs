// Stand-in for the Kiss framework's settings: each ConfigBase reads one child node of the <kiss>
// section in the running program's .config file; the node's attributes are its values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Kiss.Utils;

namespace Kiss.Config
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigNodeAttribute : Attribute
    {
        public ConfigNodeAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigPropAttribute : Attribute
    {
        public enum DataType
        {
            String,
            Int,
        }

        public ConfigPropAttribute(string name, DataType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public DataType Type { get; private set; }
        public object DefaultValue { get; set; }
    }

    public class ConfigBase
    {
        private static readonly Dictionary<string, ConfigBase> configs = new Dictionary<string, ConfigBase>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The attribute of the node with this name, null when it is not set.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value;
                return values.TryGetValue(key, out value) ? value : null;
            }
        }

        public static T GetConfig<T>() where T : ConfigBase
        {
            var node = (ConfigNodeAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ConfigNodeAttribute));
            return (T)Load(node.Name, typeof(T));
        }

        public static ConfigBase GetConfig(string name)
        {
            return Load(name, typeof(ConfigBase));
        }

        private static ConfigBase Load(string name, Type type)
        {
            lock (configs)
            {
                ConfigBase config;
                string key = type.FullName + "/" + name;
                if (!configs.TryGetValue(key, out config))
                {
                    config = (ConfigBase)Activator.CreateInstance(type, true);
                    // Runs for an absent node too, so a subclass can set itself up from defaults.
                    config.LoadValuesFromConfigurationXml(FindNode(name));
                    configs[key] = config;
                }
                return config;
            }
        }

        private static XmlNode FindNode(string name)
        {
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;

            var doc = new XmlDocument();
            doc.Load(file);
            XmlNode section = doc.DocumentElement == null ? null : doc.DocumentElement["kiss"];
            return section == null ? null : section[name];
        }

        protected virtual void LoadValuesFromConfigurationXml(XmlNode node)
        {
            if (node != null && node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                    values[attribute.Name] = attribute.Value;
            }

            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var prop = (ConfigPropAttribute)Attribute.GetCustomAttribute(property, typeof(ConfigPropAttribute));
                if (prop == null)
                    continue;

                string text = this[prop.Name];
                object value = prop.DefaultValue;
                if (text != null)
                    value = prop.Type == ConfigPropAttribute.DataType.Int ? (object)text.ToInt(Convert.ToInt32(prop.DefaultValue)) : text;
                property.SetValue(this, value, null);
            }
        }
    }
}
