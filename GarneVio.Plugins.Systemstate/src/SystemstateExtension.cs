/*
 * Defines XML-serializable records of a writer and its files, plus an enum of plugin option keys.
 * A writer's id and name become attributes of a writer element, and each file becomes a fileInfo
 * element with its name as text and its modification time as an attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVio.Plugins.Systemstate
{
    [Serializable]
    [XmlRoot(ElementName = "writer")]
    public class WriterContext
    {
        [XmlAttribute("id")]
        public Guid WriterId { get; set; }

        [XmlAttribute("name")]
        public string WriterName { get; set; }

        /// <summary>
        /// Without a wrapper element, each list item is written as a fileInfo child directly under
        /// writer.
        /// </summary>
        [XmlElement("fileInfo", typeof(WriterContextFileInfo))]
        public List<WriterContextFileInfo> Files { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves Files null.
        /// </summary>
        public WriterContext()
        {
        }

        public WriterContext(Guid writerId, string writerName)
        {
            WriterId = writerId;
            WriterName = writerName;
            Files = new List<WriterContextFileInfo>();
        }
    }

    [Serializable]
    [XmlRoot(ElementName = "fileInfo")]
    public class WriterContextFileInfo
    {
        [XmlText]
        public string Name { get; set; }
        [XmlAttribute("modified")]
        public DateTime ModificationDate { get; set; }

        public WriterContextFileInfo()
        {
        }

        public WriterContextFileInfo(string fileName, DateTime modificationDate)
        {
            Name = fileName;
            ModificationDate = modificationDate;
        }
    }

    public enum SystemstatePluginOptions
    {
        Version,
        RestoreLocation,
        RestoreLocationType,
        ProviderId,
        RestoreBeforeDate,
        /// <summary>
        /// These aliases share the integer value of the member they name, so they compare equal to
        /// it.
        /// </summary>
        LocalFileRevision = Version,
        LocalLocationPath = RestoreLocation,
        LocalRestoreLocationType = RestoreLocationType,
        RestoreDataTime = RestoreBeforeDate
    }
}
