/*
 * Holds per-volume USN change-journal positions for XML serialization. The root element has an
 * Updated timestamp and one Volume child per entry, and each entry carries name, next USN and
 * journal id attributes. The parameterless constructors, which XmlSerializer needs, start from
 * DateTime.MinValue, or from an empty name and zero values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.UsnJournal
{
    [Serializable]
    [XmlRoot("UsnJournalState")]
    public class UsnJournalData
    {
        public UsnJournalData() : this(DateTime.MinValue)
        {
        }

        public UsnJournalData(DateTime lastAccessDate)
        {
            LastAccessTime = lastAccessDate;
            // Volumes starts as an empty set, not null. UsnJournalVolumeState does not override
            // Equals, so the set compares entries by reference, and two entries with the same
            // volume name are both kept.
            Volumes = new HashSet<UsnJournalVolumeState>();
        }

        [XmlAttribute(AttributeName = "Updated")]
        public DateTime LastAccessTime { get; set; }

        [XmlElement(ElementName = "Volume", Type = typeof (UsnJournalVolumeState))]
        public HashSet<UsnJournalVolumeState> Volumes { get; set; }
    }

    [Serializable]
    [XmlRoot("Volume")]
    public class UsnJournalVolumeState
    {
        public UsnJournalVolumeState() : this(string.Empty, 0L, 0L)
        {
        }

        public UsnJournalVolumeState(string volumeName, long nextUsn, ulong usnJournalId)
        {
            VolumeName = volumeName;
            NextUsn = nextUsn;
            UsnJournalId = usnJournalId;
        }

        [XmlAttribute("Name")]
        public string VolumeName { get; set; }

        [XmlAttribute("NextUsn")]
        public long NextUsn { get; set; }

        [XmlAttribute("Id")]
        public ulong UsnJournalId { get; set; }

        /// <summary>
        /// True for a null or empty VolumeName, so a default-constructed entry reads as empty;
        /// XmlIgnore keeps it out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty => string.IsNullOrEmpty(VolumeName);
    }
}
