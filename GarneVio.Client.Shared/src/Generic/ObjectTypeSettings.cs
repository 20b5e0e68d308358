/*
 * Names an object to create from configuration: its name and its type ("Namespace.Type, Assembly"),
 * read from the "name" and "type" attributes of a configuration node.
 */
using System.Xml;
using GarneVio.Common.XML;

namespace GarneVio.Client.Shared.Generic
{
    public class ObjectTypeSettings
    {
        private const string NameAttribute = "name";
        private const string TypeAttribute = "type";

        public ObjectTypeSettings()
        {
        }

        public ObjectTypeSettings(string fullTypeName, string name)
        {
            Type = fullTypeName;
            Name = name;
        }

        /// <summary>Reads the node's attributes; a missing node leaves both empty.</summary>
        public ObjectTypeSettings(XmlNode configNode)
        {
            if (configNode == null) return;
            Type = XmlInterpretter.GetStringAttribute(configNode, TypeAttribute);
            Name = XmlInterpretter.GetStringAttribute(configNode, NameAttribute);
        }

        public string Name { get; set; }

        public string Type { get; set; }
    }
}
