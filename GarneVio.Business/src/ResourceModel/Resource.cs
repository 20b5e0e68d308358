/*
 * Describes one resource by display name, path and ID strings and a numeric type. Only members
 * marked DataMember are serialized by the data-contract serializer. Clone, Delete and
 * GetResourceDo are virtual, and derived resources such as ServerSQLDatabase override them.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GarneVio.DomainObjects.Resources;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.ResourceModel
{
    /// <summary>
    /// Represents information about the particular Resource.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Resource
    {
        protected uint type;

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Resource name in VSS
        /// </summary>
        [XmlIgnore]
        public string VssName { get; set; }

        [DataMember]
        public string IDPath { get; set; }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public uint Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// One shared instance for every caller, so changing its properties changes it everywhere.
        /// </summary>
        [XmlIgnore]
        public static readonly Resource Empty = new Resource();

        public Resource() { }

        public Resource(string name) { Name = name; }

        public virtual Resource Clone()
        {
            // Shallow copy: reference-type members stay shared with the original.
            return (Resource)MemberwiseClone();
        }

        /// <summary>
        /// Does nothing for the base type; derived resources perform the real deletion.
        /// </summary>
        public virtual void Delete(DeleteCriteria criteria)
        {
        }

        public virtual ResourceDo GetResourceDo()
        {
            return new ResourceDo { Id = ID, Path = IDPath, Name = Name };
        }
    }
}
