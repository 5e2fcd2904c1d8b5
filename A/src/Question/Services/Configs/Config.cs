/*
 * Loads the service configuration node and builds the converter registry, pairing each of three
 * converter instances with the list of file extensions it accepts, split from a comma-separated
 * key. Instance returns the config object from ConfigBase.GetConfig, and Converters is filled only
 * when LoadValuesFromConfigurationXml runs. AreaConfig reads a second node the same way but adds
 * no values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Kiss;
using Kiss.Config;
using Kiss.Utils;

namespace Question.Services.Configs
{
    [ConfigNode("service")]
    public class Config : ConfigBase
    {
        public static Config Instance
        {
            get { return ConfigBase.GetConfig<Config>(); }
        }

        public List<ConverterConfig> Converters { get; private set; }

        /// <summary>
        /// Registers the three converters with the extensions each accepts; router lookup walks
        /// this list in insertion order.
        /// </summary>
        protected override void LoadValuesFromConfigurationXml(XmlNode node)
        {
            base.LoadValuesFromConfigurationXml(node);

            // A new list replaces the old one on each load, so entries from an earlier load are
            // dropped rather than added to.
            Converters = new List<ConverterConfig>();
            // Keyed by the whole extension string, so adding two identical extension lists would
            // throw on the duplicate key.
            var converters = new Dictionary<string, A.ConverterBase>();
            // PDF is listed with the Office formats, and OfficeConverter copies it straight
            // through instead of converting it.
            converters.Add("pdf,doc,docx,docm,dot,dotx,dotm,pps,ppt,pptm,ppsx,ppsm,potm,ppam,pptx,xls,xlsx,xltx,xlsm,xltm,xlsb,xlam", new A.OfficeConverter());
            converters.Add("jpg,jpeg,png,tif,tiff,gif", new A.ImageConverter());
            converters.Add("bmp", new A.BitmapConverter());

            foreach (var converter in converters)
            {
                var config = new ConverterConfig()
                {
                    Extensions = new List<string>(StringUtil.Split(converter.Key, ",", true, true)),
                    converter = converter.Value
                };
                Converters.Add(config);
            }
        }
    }

    public class ConverterConfig
    {
        public List<string> Extensions { get; set; }
        public A.ConverterBase converter { get; set; }
    }

    [ConfigNode("area")]
    public class AreaConfig : ConfigBase
    {
        public static AreaConfig Instance
        {
            get { return ConfigBase.GetConfig<AreaConfig>(); }
        }
    }

}
