/*
 * Resource that adds a store item type to the inherited Data and Description; the empty
 * constructor lets serializers create instances.
 */
using System;
using System.Xml.Serialization;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;

namespace GarneVio.Plugins.Common.Implementation
{
    [Serializable]
    public class DataContainerResource : BaseResourceDo
    {
        public DataContainerResource()
        {
        }

        public DataContainerResource(string data, DataContainerStoreItemType type, string description = null)
        {
            Data = data;
            Type = type;
            Description = description;
        }

        /// <summary>
        /// Written as an XML attribute named type rather than as a child element.
        /// </summary>
        [XmlAttribute("type")]
        public DataContainerStoreItemType Type { get; set; }
    }
}
