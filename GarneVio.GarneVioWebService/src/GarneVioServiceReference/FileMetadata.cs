/*
 * Adds client-side state to the FileMetadata contract. A constructor copies a FileVersion's
 * encryption type and full name and keeps the version itself. None of these carry DataMember, so
 * they are not serialized.
 */

namespace GarneVio.GarneVioWebService.GarneVioServiceReference
{
    public partial class FileMetadata
    {
        public FileMetadata()
        {
        }

        public FileMetadata(FileVersion newVersion)
        {
            EncryptionType = newVersion.EncryptionType;
            ServerFileName = newVersion.fullName;
            FileVersion = newVersion;
        }

        public int EncryptionType { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public FileVersion FileVersion { get; private set; }

        public string ServerFileName { get; set; }        
    }
}
