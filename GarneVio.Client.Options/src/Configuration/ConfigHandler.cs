/*
 * Builds the options ConfigSettings from a configuration section. The interface's three-argument
 * entry point uses the current culture as the format provider.
 */
using System;
using System.Configuration;
using System.Xml;

namespace GarneVio.Client.Options.Configuration
{
    public class ConfigHandler : IConfigurationSectionHandler
    {
        public object Create(Object parent, Object input, XmlNode section)
        {
            return Create(parent, input, section, System.Globalization.CultureInfo.CurrentCulture);
        }

        public object Create(Object parent, Object input, XmlNode section, IFormatProvider formatProvider)
        {
            return new ConfigSettings(section, formatProvider);
        }
    }
}
