/*
 * Whole-document variant of the fragment serializer: it keeps the XML declaration, indents only
 * when asked, and parses input as a complete document instead of a fragment. Encoding and the
 * namespace option come from the base class, and the protected SerializeObject overload in the
 * base does the actual writing.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace GarneVio.Plugins.Common.Implementation
{
    public class DocumentSerializer<T> : FragmentSerializer<T>
    {
        public DocumentSerializer(Encoding encoding = null, bool disableNamespaces = false,
                                  bool indent = false)
            : base(encoding, disableNamespaces)
        {
            Indent = indent;
        }

        /// <summary>
        /// Defaults to false here, unlike the base class, which always indents.
        /// </summary>
        private bool Indent { get; set; }

        public override string SerializeObject(T toSerialize)
        {
            using (var stringwriter = new StringWriter())
            {
                var settings = new XmlWriterSettings
                               {
                                   Indent = Indent,
                                   Encoding = Encoding
                               };

                using (XmlWriter writer = XmlWriter.Create(stringwriter, settings))
                {
                    // Built from the runtime type, so a derived object is written under its own
                    // root element; a null argument throws NullReferenceException.
                    var serializer = new XmlSerializer(toSerialize.GetType());
                    SerializeObject(serializer, writer, toSerialize);
                }

                return stringwriter.ToString();
            }
        }

        public override T DeserializeObject(string toDeserialize)
        {
            // The string is turned into bytes with Encoding and decoded back with the same
            // Encoding before parsing, so both steps must agree on Encoding.
            using (var reader = new StreamReader(new MemoryStream(Encoding.GetBytes(toDeserialize)), Encoding))
            {
                using (XmlReader xmlReader = XmlReader.Create(reader))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
        }
    }
}
