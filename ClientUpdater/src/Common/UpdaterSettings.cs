/*
 * Holds one Update entry of the update feed, filled by XML deserialization of an Update element.
 * The updater then overwrites Id from the entry's position and IsAvalable from the installed
 * framework version.
 */
using System;
using System.Xml.Serialization;

namespace ClientUpdater.Common
{
    [Serializable]
    [XmlType("Update")]
    public class UpdaterSettings
    {
        public int Id { get; set; }
    
        public string AvailableVersion { get; set; }
        
        public string ReleaseNotes { get; set; }

        public string Framework { get; set; }

        [XmlIgnore]
        public string Requirement
        {
            get { return string.Format("Required framework : {0}", Framework); }
        }

        public string AppFileURL { get; set; }
    
        public bool IsAvalable { get; set; }
    }
}
