using System;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    /// <summary>
    /// Interface for creation of local metadata
    /// </summary>
    public interface IMetadataWriter : IDisposable
    {        
        void Append(MetadataInfo metadataInfo);
        void Write(MetadataList metadataList);
    }
}
