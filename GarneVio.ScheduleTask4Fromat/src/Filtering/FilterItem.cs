/*
 * Value type pairing a filter type with its content. Type is written as an XML attribute and
 * Content as a child element, and ToString returns the content, which is null for a default
 * instance.
 */
using System;
using System.Xml.Serialization;
using GarneVio.DomainObjects.Filters;

namespace GarneVio.ScheduleTask4Fromat.Filtering
{
	/// <summary>
	/// Represent one scope item, containing name and type
	/// </summary>
    [Serializable]
	public struct FilterItem
	{
		[XmlIgnore]
		private FilterItemType type;
		[XmlIgnore]
		private string content;

        
		[XmlAttribute]
		public FilterItemType Type { get { return type; } set { type = value; } }
		public string Content { get { return content; } set { content = value; } }

		public override string ToString()
		{
			return content;
		}
	}
}
