/*
 * XML helpers shared by the updater: build an element that holds only text, read a value by XPath,
 * and turn a node into an object with XmlSerializer.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ClientUpdater.Common
{
    public static class XmlHelper
    {
        public static XmlElement CreateXmlElement(XmlDocument xmlDocument, string tagName, string tagValue)
        {
            XmlElement element = xmlDocument.CreateElement(tagName);
            XmlText text = xmlDocument.CreateTextNode(tagValue ?? string.Empty);
            element.AppendChild(text);
            return element;
        }

        /// <summary>
        /// Returns null when the node is missing or has no children, and also when its first child
        /// is an element, whose Value is null. Callers treat null as "not present".
        /// </summary>
        public static string GetValue(XmlDocument xmlDocument, string xPath)
        {
            XmlNode node = xmlDocument.SelectSingleNode(xPath);
            string result = null;
            if (node != null && node.FirstChild != null)
                result = node.FirstChild.Value;
            return result;
        }

        /// <summary>
        /// Writes the node's OuterXml into a memory stream for XmlSerializer to read. The root
        /// element name must match T's XmlType, for example Update for UpdaterSettings, or
        /// Deserialize throws.
        /// </summary>
        public static T ConvertNode<T>(XmlNode node) where T : class
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(node.OuterXml);
            writer.Flush();
            stream.Position = 0;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return serializer.Deserialize(stream) as T;
        }
    }
}
