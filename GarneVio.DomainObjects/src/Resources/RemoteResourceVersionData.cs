/*
 * Describes one stored version of a remote item: its size, creation and change times, and version
 * number, as a data contract.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace GarneVio.DomainObjects.Resources
{
    [ComVisible(false)]
    [DataContract]
    public class RemoteResourceVersionData
    {
        #region Properties

        [DataMember]
        [ComVisible(false)]
        public long Size { get; set; }

        [DataMember]
        [ComVisible(false)]
        public DateTime Created { get; set; }

        [DataMember]
        [ComVisible(false)]
        public DateTime Changed { get; set; }

        [DataMember]
        [ComVisible(false)]
        public int Number { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Size and Number start at -1 and both dates at DateTime.MinValue, so an empty file's size
        /// of 0 differs from an unset one.
        /// </summary>
        public RemoteResourceVersionData()
        {
            Size = -1;
            Created = default(DateTime);
            Changed = default(DateTime);
            Number = -1;
        }
        #endregion
    }
}
