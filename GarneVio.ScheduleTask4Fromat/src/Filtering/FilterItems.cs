using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.Filtering
{
	/// <summary>
	/// FilterScope contains collection of FilterItems of items
	/// </summary>
    [Serializable]
    [XmlRoot(ElementName = "FilterItems")]
	public class FilterItems : List<FilterItem>
	{		
		public new FilterItem this[int index] { get { return base[index]; } }
	}
}
