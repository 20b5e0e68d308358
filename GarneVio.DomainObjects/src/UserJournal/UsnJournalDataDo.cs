/*
 * Holds per-volume USN journal positions for XML persistence. A UsnJournal root carries an Updated
 * timestamp and a set of Volume entries, each recording a volume name, the next USN to read and
 * the journal id. Both classes have a parameterless constructor that chains to the full one, so
 * XmlSerializer can create empty instances and then fill them from attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace GarneVio.DomainObjects.UserJournal
{
    [Serializable]
    [XmlType("UsnJournal")]
    [ComVisible(false)]
    public class UsnJournalDataDo
    {
        public UsnJournalDataDo()
            : this(DateTime.MinValue)
        { }

        public UsnJournalDataDo(DateTime lastAccessDate)
        {
            LastAccessTime = lastAccessDate;
            // The set compares entries by reference, because the volume class does not override
            // Equals or GetHashCode, so two entries with the same volume name can coexist.
            Volumes = new HashSet<UsnJournalVolumeStateDo>();
        }

        [XmlAttribute("Updated")]
        public DateTime LastAccessTime { get; set; }

        [XmlElement("Volume", typeof(UsnJournalVolumeStateDo))]
        public HashSet<UsnJournalVolumeStateDo> Volumes { get; set; }
    }

    [Serializable]
    [XmlType("Volume")]
    [ComVisible(false)]
    public class UsnJournalVolumeStateDo
    {
        public UsnJournalVolumeStateDo()
            : this(String.Empty, 0, 0)
        { }

        public UsnJournalVolumeStateDo(string volumeName, long nextUsn, ulong usnJournalId)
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
    }
}
