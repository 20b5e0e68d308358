/*
 * Converts objects of type T to and from XML strings with XmlSerializer, writing fragments without
 * an XML declaration and always indented. The same Encoding turns input strings into bytes and
 * back when reading, defaulting to UTF-16 when none is given. Subclasses reuse the protected
 * SerializeObject overload so that the namespace option applies to the writers they create.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation
{
    public class FragmentSerializer<T> : ISerializer<T, string>
    {
        public FragmentSerializer(Encoding encoding = null, bool disableNamespaces = false)
        {
            // Encoding.Unicode is UTF-16 little-endian.
            Encoding = encoding ?? Encoding.Unicode;
            DisableNamespaces = disableNamespaces;
        }

        public Encoding Encoding { get; set; }
        /// <summary>
        /// Set only by the constructor; when true, the xsi and xsd namespace declarations
        /// XmlSerializer normally adds are left out.
        /// </summary>
        private bool DisableNamespaces { get; set; }

        public virtual string SerializeObject(T toSerialize)
        {
            using (var stringwriter = new StringWriter())
            {
                var settings = new XmlWriterSettings
                               {
                                   OmitXmlDeclaration = true,
                                   Indent = true,
                                   Encoding = Encoding
                               };

                using (XmlWriter writer = XmlWriter.Create(stringwriter, settings))
                {
                    // Uses the object's runtime type, so T may be a base type; reading below uses
                    // typeof(T) instead.
                    var serializer = new XmlSerializer(toSerialize.GetType());
                    SerializeObject(serializer, writer, toSerialize);
                }

                return stringwriter.ToString();
            }
        }

        public virtual T DeserializeObject(string toDeserialize)
        {
            using (var reader = new StreamReader(new MemoryStream(Encoding.GetBytes(toDeserialize)), Encoding))
            {
                var settings = new XmlReaderSettings
                               {
                                   ConformanceLevel = ConformanceLevel.Fragment
                               };

                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
        }

        protected void SerializeObject(XmlSerializer serializer, XmlWriter writer, T toSerialize)
        {
            if (DisableNamespaces)
            {
                // Mapping an empty prefix to an empty namespace stops XmlSerializer from adding
                // its default namespace declarations to the root element.
                var namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);
                serializer.Serialize(writer, toSerialize, namespaces);
            }
            else
            {
                serializer.Serialize(writer, toSerialize);
            }
        }
    }
}
