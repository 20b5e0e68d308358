/*
 * Writes the binary Files.bin layout. The header holds long.MaxValue, a format byte, the next file
 * id and the record count, and is followed by each record's fields in the fixed order
 * MetadataBinaryReader expects. Write(MetadataList) rewrites the header and then either appends
 * only the newly added records or rewrites all of them. Append patches the next-id field in place
 * and adds one record at the end.
 */
using System.IO;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public class MetadataBinaryWriter : BinaryWriter, IMetadataWriter
    {
        /// <summary>
        /// A stream at least this long is treated as already holding a header.
        /// </summary>
        public const long HeaderSize = 25;
        public MetadataBinaryWriter(Stream s)
            : base(s)
        {
        }

        /// <summary>
        /// Compared by MetadataBinaryReader against the stored byte. A mismatch marks the list as
        /// format-changed.
        /// </summary>
        public static byte FormatVersion { get { return 1; } }
        public void Append(MetadataInfo metadataInfo)
        {
            if (BaseStream.Length >= HeaderSize)
            {
                // Offset 9 skips the 8-byte marker and the 1-byte format version, landing on the
                // next-id long.
                var nextFileIdOffset = 9;
                BaseStream.Seek(nextFileIdOffset, SeekOrigin.Begin);
                // For example, appending FileId 41 sets the stored next id to 42.
                Write(metadataInfo.FileId + 1);
                BaseStream.Seek(0, SeekOrigin.End);
                Write(metadataInfo);
                BaseStream.Flush();
                BaseStream.SetLength(BaseStream.Position);
            }
            else
            {
                // An empty or short stream gets a full header written through a one-record list.
                Write(new MetadataList(metadataInfo.FileId + 1) { metadataInfo });
            }
        }

        /// <summary>
        /// Field order and types must match MetadataBinaryReader.ReadInfo exactly. The last two
        /// fields are read back only when the format version is 1.
        /// </summary>
        public void Write(MetadataInfo metadataInfo)
        {
            Write(metadataInfo.FileId);
            WriteFileVersionType(metadataInfo.FileType);
            Write(metadataInfo.Version);
            Write(metadataInfo.ClientFileName);
            Write(metadataInfo.ClientVersion);
            Write(metadataInfo.Size);
            WriteDateTime(metadataInfo.CreationDate);
            WriteDateTime(metadataInfo.ModificationDate);
            Write(metadataInfo.Compressed);
            Write(metadataInfo.CompressionLevel);
            Write(metadataInfo.CompressionType);
            Write(metadataInfo.KeyUsed);
            Write(metadataInfo.EncryptionType);
            Write(metadataInfo.IsPending);
            WriteDateTime(metadataInfo.BackupDate);
            Write(metadataInfo.RetentionValue);
        }

        public void Write(MetadataList metadataList)
        {
            BaseStream.Seek(0, SeekOrigin.Begin);
            Write(long.MaxValue);
            Write(FormatVersion);
            Write(metadataList.NextFileId);
            Write(metadataList.Count);
            // Fast path: when the format is unchanged and the only changes are additions, the
            // header is overwritten in place and just the added records are appended after the
            // existing bytes. Any update, deletion or format change rewrites every record right
            // after the header.
            if (!metadataList.IsFormatChanged && metadataList.Added.Count > 0 && metadataList.Updated.Count == 0 && metadataList.Deleted.Count == 0)
            {
                BaseStream.Seek(0, SeekOrigin.End);
                foreach (var metadataInfo in metadataList.Added)
                    Write(metadataInfo);
            }
            else
            {
                foreach (var fileVersion in metadataList)
                    Write(fileVersion);
            }
            BaseStream.Flush();
            // Truncates at the current end so stale bytes are dropped when a full rewrite is
            // shorter, for example after records were deleted.
            BaseStream.SetLength(BaseStream.Position);
        }

        public void WriteFileVersionType(FileVersionType type)
        {
            Write((short)type);
        }
        public void WriteVersion(System.Version version)
        {
            Write(version.ToString());
        }
        public void WriteDateTime(System.DateTime dt)
        {
            Write(dt.Ticks);
        }

        public void Dispose()
        {
            if (BaseStream != null)
                BaseStream.Close();
        }
    }
}
