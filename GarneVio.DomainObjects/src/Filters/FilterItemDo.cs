/*
 * Holds one filter, saved both as an XML Filter element and as a data contract.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace GarneVio.DomainObjects.Filters
{
    [ComVisible(false)]
    [Serializable]
    [DataContract]
    [XmlType(TypeName = "Filter")]
    public class FilterItemDo
    {
        #region Properties

        /// <summary>
        /// XML writes Content as attribute Name; the data contract keeps the name Content.
        /// </summary>
        [XmlAttribute("Name")]
        [ComVisible(false)]
        [DataMember]
        public string Content { get; set; }

        [XmlAttribute("Type")]
        [ComVisible(false)]
        [DataMember]
        public FilterItemType Type { get; set; }

        #endregion
    }
}
