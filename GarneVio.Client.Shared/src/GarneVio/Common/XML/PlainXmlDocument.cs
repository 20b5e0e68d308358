/*
 * Wraps an XmlDocument so it can pass through binary serialization. The document itself is
 * skipped, its markup is copied into a string just before serializing, and it is parsed back into
 * a new document after deserializing.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace GarneVio.Common.XML
{
    [Serializable()]
    public class PlainXmlDocument
    {
        [NonSerialized]
        [XmlIgnore]    
        private XmlDocument doc;
    
        string docTxt;

        [OnSerializing()]
        internal void OnSerializingMethod(StreamingContext context)
        {
            this.docTxt = this.doc.InnerXml;
        }

        [OnDeserialized()]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // A new document is built even when no markup was stored, so Document is not null
            // after deserialization.
            this.doc = new XmlDocument();
            if (!string.IsNullOrEmpty(this.docTxt))
            {
                this.doc.LoadXml(this.docTxt);
            }
        }

        public PlainXmlDocument()
        {
            this.doc = new XmlDocument();
        }

        public PlainXmlDocument(XmlNameTable nt)
        {
            this.doc = new XmlDocument(nt);
        }

        public XmlDocument Document
        {
            get { return doc; }
            set { doc = value; }
        }
    }
}
