/*
 * List of resource entries in which each item is written as a Computer, File or Folder element,
 * chosen by its runtime type, and read back as that type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarneVio.ScheduleTask4Fromat.Base;

namespace GarneVio.ScheduleTask4Fromat.Code
{
	[Serializable]
	public class Resources
	{
		public Resources()
		{
            Items = new List<BaseResource>();
		}
        
        [XmlElement("Computer", Type = typeof(ComputerResource))]
        [XmlElement("File", Type = typeof(FileResource))]
        [XmlElement("Folder", Type = typeof(FolderResource))]
        public List<BaseResource> Items { get; set; }
	}
}
