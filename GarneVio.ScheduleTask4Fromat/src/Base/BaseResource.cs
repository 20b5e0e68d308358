/*
 * Base for resource entries whose Data and Description are written as the data and description XML
 * attributes; IsMissed is kept only in memory.
 */
using System;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.Base
{
	[Serializable]
	public class BaseResource
	{
		public BaseResource()
		{
		}
		
		[XmlAttribute("data")]
		public string Data { get; set; }

		[XmlAttribute("description")]
		public string Description { get; set; }

		[XmlIgnore]
		public bool IsMissed { get; set; }
		
	}
}
