/*
 * Resource list tied to one plugin, whose Guid is written as the uid attribute of its element.
 */
using System;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.Code
{
	[Serializable]
	public class PluginResources : Resources
	{
		public PluginResources()
		{
		}

		public PluginResources(Guid uid)
		{
			Uid = uid;			
		}

		[XmlAttribute("uid")]
		public Guid Uid
		{
			get; set;
		}
	}
}
