/*
 * XML root Plugins holding one Plugin element per PluginResources; the constructor starts with an
 * empty list so that deserialization can append items to it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.Code
{
	[Serializable]
	[XmlRoot("Plugins")]
	public class PluginResourcesScope
	{
		public PluginResourcesScope()
		{
			StoreItems = new List<PluginResources>();
		}

		[XmlElement("Plugin", Type=typeof(PluginResources))]
		public List<PluginResources> StoreItems
		{
			get; set;
		}
	}
}
