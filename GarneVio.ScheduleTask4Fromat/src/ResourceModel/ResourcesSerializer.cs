using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ResourceSerializer.
	/// </summary>
	public class ResourcesSerializer
	{
		/// <summary>
		/// Serialize object to xml and constructs xml document.
		/// </summary>
		/// <param name="obj">Object to serialize.</param>
		/// <returns>Constructed xml document.</returns>
		public static XmlDocument SerializeObject(object obj)
		{
			using (MemoryStream memStream = new MemoryStream()) 
			{
				XmlSerializer serializer = new XmlSerializer(obj.GetType());            
				serializer.Serialize(memStream, obj);
				XmlDocument doc = new XmlDocument();
				memStream.Position = 0;
				doc.Load(memStream);
				return doc;
			}
		}

		public static void SerializeObject(object instance, string filePath)
		{
			using (FileStream f = new FileStream(filePath, FileMode.Create))
			{
				XmlDocument doc = SerializeObject(instance);
				doc.Save(f);
				f.Close();
			}
		}

		/// <summary>
		/// Serialize object instance to node defined by document with name nodeName, appended to root node.
		/// </summary>
		/// <param name="instance">Object instance to serialize.</param>
		/// <param name="document">Document created via as XmlDocumentClass.</param>
		/// <param name="root">Root node to append result to. If not applicable, document.DocumentElement can be used.</param>
		/// <param name="nodeName">Name to use for node.</param>
		/// <returns>Result node that contains serialized object.</returns>
		public static XmlElement SerializeObject(object instance, XmlDocument document, XmlElement root, string nodeName)
		{            
			XmlDocument objDoc = SerializeObject(instance);
			XmlElement resultNode = document.CreateElement(nodeName);            
			foreach (XmlAttribute attr in objDoc.DocumentElement.Attributes)
				resultNode.Attributes.Append((XmlAttribute)document.ImportNode(attr, true));
			resultNode.InnerXml = objDoc.DocumentElement.InnerXml;
			root.AppendChild(resultNode);
			return resultNode;
		}

        /// <summary>
        /// Deserialize document to object instance of class type statrted from document element name.
        /// </summary>
        /// <param name="document">Xml document.</param>
        /// <param name="type">Class type.</param>
        /// <returns>Serialized object instance.</returns>
        public static object DeserializeObject(XmlDocument document, Type type)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                document.Save(memStream);
                XmlSerializer serializer = new XmlSerializer(type);
                memStream.Position = 0;                
                return serializer.Deserialize(memStream);
            }
        }

		/// <summary>
		/// Deserialize file to object instance of class type statrted from document element name.
		/// </summary>
		/// <param name="type">Class type.</param>
        /// <param name="filePath">Path to file.</param>
		/// <returns>Serialized object instance.</returns>
        public static object DeserializeObject(Type type, string filePath)
		{
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists)
                return Activator.CreateInstance(type);
            
            using (var f = new FileStream(filePath, FileMode.Open))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(f);
				f.Close();
				return DeserializeObject(doc, type);
			}
		}
	}
}
