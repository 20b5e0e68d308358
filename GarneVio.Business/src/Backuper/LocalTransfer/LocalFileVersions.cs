using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GarneVio.Business.Backuper.LocalTransfer
{
    /// <summary>
    /// The versions of one file in a local backup, oldest first.
    /// </summary>
    [DataContract]
    public class LocalFileVersions
    {
        public LocalFileVersions(IList<LocalFileVersion> versions)
        {
            FileVersions = versions;
        }

        [DataMember]
        public IList<LocalFileVersion> FileVersions { get; private set; }

        public LocalFileVersion LatestVersion
        {
            get { return FileVersions.LastOrDefault(); }
        }
    }
}
