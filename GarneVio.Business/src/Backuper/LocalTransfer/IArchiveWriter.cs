using System.IO;
using Xceed.FileSystem;

namespace GarneVio.Business.Backuper.LocalTransfer
{
    /// <summary>
    /// Interface for different writers (archives, local storages, etc)
    /// </summary>
    public interface IArchiveWriter
    {
        /// <summary>
        /// Writes the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        void Write(Stream stream, FileSystemEventsSession session);
    }
}
