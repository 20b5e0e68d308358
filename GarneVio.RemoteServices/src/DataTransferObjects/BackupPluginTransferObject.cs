/*
 * Carries a backup plugin's display name, identifier and enabled flag to remote clients as a WCF
 * data contract. RemoteService fills it from the plugin manager and reads only Id back in
 * GetChildNodes.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.RemoteServices.DataTransferObjects
{
    [DataContract]
    public class BackupPluginTransferObject
    {
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Boolean IsEnabled { get; set; }

        /// <summary>
        /// Sets only Name; Id and IsEnabled keep their type defaults.
        /// </summary>
        public BackupPluginTransferObject(String displayName)
        {
            Name = displayName;
        }

        public BackupPluginTransferObject(String displayName, Guid id, Boolean isEnabled)
        {
            Name = displayName;
            Id = id;
            IsEnabled = isEnabled;
        }
    }
}
