/*
 * Carries the id, path and name of one resource to back up, serialized by XmlSerializer as a
 * Resource element.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Resources
{
    [ComVisible(false)]
    [Serializable]
    [XmlType(TypeName = "Resource")]
    public class ResourceDo
    {
        #region Properties

        /// <summary>
        /// Stored as attributes; a null value writes no attribute.
        /// </summary>
        [XmlAttribute("Id")]
        [ComVisible(false)]
        public string Id { get; set; }

        [XmlAttribute("Path")]
        [ComVisible(false)]
        public string Path { get; set; }

        [XmlAttribute("Name")]
        [ComVisible(false)]
        public string Name { get; set; }

        #endregion
    }
}
