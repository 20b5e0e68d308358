/*
 * Describes one remote item (its computer, plugin, type, path, name and whether it is a container)
 * as a data contract for serialization.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace GarneVio.DomainObjects.Resources
{
    [ComVisible(false)]
    [DataContract]

    public class RemoteResourceData
    {
        #region Properties

        [DataMember]
        [ComVisible(false)]
        public string Computer { get; set; }

        [DataMember]
        [ComVisible(false)]
        public string PluginId { get; set; }

        [DataMember]
        [ComVisible(false)]
        public string Type { get; set; }

        [DataMember]
        [ComVisible(false)]
        public string Path { get; set; }

        [DataMember]
        [ComVisible(false)]
        public string Name { get; set; }

        [DataMember]
        [ComVisible(false)]
        public bool IsContainer { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts every string as empty rather than null; DataContractSerializer does not run this
        /// constructor, so a member absent from incoming data can still come back null.
        /// </summary>
        public RemoteResourceData()
        {
            Computer = string.Empty;
            PluginId = string.Empty;
            Type = string.Empty;
            Path = string.Empty;
            Name = string.Empty;
            IsContainer = false;
        }
        #endregion
    }
}
