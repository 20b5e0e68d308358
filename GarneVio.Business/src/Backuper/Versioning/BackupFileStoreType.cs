using System;

namespace GarneVio.Business.Backuper.Versioning
{
    /// <summary>
    /// File version types
    /// </summary>
    [Flags]
    public enum BackupFileStoreType
    {
        /// <summary>
        /// Normal file
        /// </summary>
        Normal = 0x00,
        /// <summary>
        /// File not actually uploaded yet
        /// </summary>
        Pending = 0x01,
        /// <summary>
        /// Patch file
        /// </summary>
        Patch = 0x04,
        /// <summary>
        /// Source file
        /// </summary>
        Source = 0x08,
        /// <summary>
        /// Checksum file
        /// </summary>
        CheckSum = 0x10,
        /// <summary>
        /// File indexes
        /// </summary>
        Index = 0x20,

        Full = 0x48,
        Diff = 0x84,
        Unknown = 0xFF,
        Special = 0xFC
    }
}
