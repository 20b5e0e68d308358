/*
 * Maps a custom configuration section onto typed objects. The section holds a plugins collection,
 * and each plugin entry has a required class name and a required assembly name, both read from
 * attributes.
 */
using System.Configuration;

namespace GarneVio.Service.ManagementService.Configuration
{
	public class PluginElement : ConfigurationElement
	{
		private const string ClassAttributeName = "class";
		private const string AssemblyAttributeName = "assembly";

		[ConfigurationProperty(ClassAttributeName, DefaultValue = "", IsKey = true, IsRequired = true)]
		public string Class {
			get { return (string)base[ClassAttributeName]; }
			set { base[ClassAttributeName] = value; }
		}

		[ConfigurationProperty(AssemblyAttributeName, DefaultValue = "", IsKey = true, IsRequired = true)]
		public string Assembly
		{
			get { return (string)base[AssemblyAttributeName]; }
			set { base[AssemblyAttributeName] = value; }
		}
	}

	[ConfigurationCollection(typeof(PluginElement), AddItemName = "plugin")]
	public class PluginsCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new PluginElement();
		}

		/// <summary>
		/// The collection identifies each entry by its class attribute alone.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((PluginElement)element).Class;
		}

		/// <summary>
		/// Positional access in declaration order. It wraps BaseGet and casts the result to
		/// PluginElement.
		/// </summary>
		public PluginElement this[int idx]
		{
			get { return (PluginElement)BaseGet(idx); }
		}
	}

	public class ServiceManagementConfiguration : ConfigurationSection {

		private const string PluginsElementName = "plugins";

		/// <summary>
		/// Bound to the plugins child element of the section.
		/// </summary>
		[ConfigurationProperty(PluginsElementName)]
		public PluginsCollection Plugins
		{
			get { return (PluginsCollection)this[PluginsElementName]; }
		}
	}
}
