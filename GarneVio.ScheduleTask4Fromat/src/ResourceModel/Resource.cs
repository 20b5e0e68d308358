using System;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
    /// <summary>
    /// Represents information about the particular Resource .
    /// </summary>
    [Serializable]
    public class Resource
    {
        protected uint type;

        /// <summary>
        /// Name of the Resource
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Resource name in VSS
        /// </summary>
        [XmlIgnore]
        public string VssName { get; set; }

        private string _idPath;
        public string IDPath { get => _idPath; set => _idPath = value; }

        private string _id;
        public string ID { get => _id; set => _id = value; }

        /// <summary>
        /// Resource Type
        /// </summary>
        public uint Type
        {
            get { return type; }
            set { type = value; }
        }

        [XmlIgnore]
        public static readonly Resource Empty = new Resource();

        public Resource() { }

        public Resource(string name) { Name = name; }

        /// <summary>
        /// Clone self
        /// </summary>
        public virtual Resource Clone()
        {
            Resource clone;
            try { clone = (Resource)Activator.CreateInstance(GetType(), Name); }
            catch { clone = new Resource(Name); }
            clone.VssName = VssName;
            clone.IDPath = _idPath;
            clone.ID = _id;
            clone.type = type;
            return clone;
        }
    }
}
