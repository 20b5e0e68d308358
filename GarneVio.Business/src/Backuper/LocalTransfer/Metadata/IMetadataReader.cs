/*
 * Disposable metadata reader that fills a MetadataList supplied by the caller instead of returning
 * a new one.
 */
using System;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public interface IMetadataReader : IDisposable
    {
        void ReadToList(MetadataList metadataList);
        long ReadHeader();
        long Length { get; }
        string Path { get; }
    }
}
