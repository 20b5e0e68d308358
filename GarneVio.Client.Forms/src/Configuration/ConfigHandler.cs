using System;
using System.Configuration;
using System.Globalization;
using System.Xml;

namespace GarneVio.Client.Forms.Configuration
{

	/// <summary>
	/// Configuration Handler for UI
	/// </summary>
	public class ConfigHandler : IConfigurationSectionHandler
	{
		/// <summary>
		/// Initialize the <see cref="ConfigHandler"/> instance
		/// </summary>
		public ConfigHandler()
		{
		}

		/// <summary>
		/// Creates the settings object for the configuration section
		/// </summary>
		/// <param name="parent">The parent element</param>
		/// <param name="input">A reserved parameter in the System.Configuration.IConfigurationSectionHandler interface</param>
		/// <param name="section">The element in the configuration file</param>
		/// <returns>The settings read from the section</returns>
		public object Create(object parent, object input, XmlNode section)
		{
			return Create(parent, input, section, CultureInfo.CurrentCulture);
		}

		public object Create(object parent, object input, XmlNode section, IFormatProvider formatProvider)
		{
			return new ConfigSettings(section, formatProvider);
		}
	}
}
