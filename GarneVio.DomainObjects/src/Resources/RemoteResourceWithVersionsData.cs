using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Resources
{
    /// <summary>
    /// Remote resource stored data
    /// </summary>
    [DataContract]
    [ComVisible(false)]
    public class RemoteResourceWithVersionsData : RemoteResourceData
    {
        private int _retention;
        private long _versionsCount;
        private List<RemoteResourceVersionData> _versions;

        /// <summary>
        /// Gets or sets the retention.
        /// </summary>
        [DataMember]
        [ComVisible(false)]
        public int Retention
        {
            [ComVisible(false)]
            get => _retention;
            [ComVisible(false)]
            set => _retention = value;
        }

        /// <summary>
        /// Gets or sets the versions count.
        /// </summary>
        [DataMember]
        [ComVisible(false)]
        public long VersionsCount
        {
            [ComVisible(false)]
            get => _versionsCount;
            [ComVisible(false)]
            set => _versionsCount = value;
        }

        /// <summary>
        /// Gets or sets the versions.
        /// </summary>
        [DataMember]
        [ComVisible(false)]
        public List<RemoteResourceVersionData> Versions
        {
            [ComVisible(false)]
            get => _versions;
            [ComVisible(false)]
            set => _versions = value;
        }
    }
}
