/*
 * Extends FileVersion with a string file id, a retention value and a link to the version a patch
 * was made from, all serialized as data-contract members.
 */
using System.Runtime.Serialization;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper.LocalTransfer
{
    [DataContract]
    public class LocalFileVersion : FileVersion
    {
        [DataMember]
        public string fileID = string.Empty;
        [DataMember]
        public int RetentionValue;
        [DataMember]
        public LocalFileVersion sourceVersionOfPatch;
    }
}
