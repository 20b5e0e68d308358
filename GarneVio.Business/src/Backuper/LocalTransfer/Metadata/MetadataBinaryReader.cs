/*
 * Reads the binary Files.bin layout produced by MetadataBinaryWriter: an optional header followed
 * by fixed-order records up to the end of the stream. A header that starts with long.MaxValue
 * carries a format byte and the next id. In any other header the first long is itself the next id.
 * Records stored in format 1 carry a backup date and a retention value, and older records get
 * defaults for these.
 */
using System;
using System.IO;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public class MetadataBinaryReader : BinaryReader, IMetadataReader
    {
        /// <summary>
        /// Shared with the writer so both sides agree on the minimum stream length that counts as
        /// having a header.
        /// </summary>
        public const long HeaderSize = MetadataBinaryWriter.HeaderSize;
        protected FileStream FileStream { get; set; }
        /// <summary>
        /// Stays 0 unless a marked header was read, and 0 selects the older record layout in
        /// ReadInfo.
        /// </summary>
        public byte FormatVersion { get; set; }
        public string Path
        {
            get
            {
                if (FileStream != null)
                    return FileStream.Name;
                return string.Empty;
            }
        }

        public long Length
        {
            get
            {
                if (BaseStream == null)
                    return 0;
                return BaseStream.Length;
            }
        }

        public MetadataBinaryReader(FileStream fileStream)
            : base(fileStream)
        {
            FileStream = fileStream;
        }

        /// <summary>
        /// Reads from a memory stream while keeping the file stream for Path and Dispose.
        /// </summary>
        protected MetadataBinaryReader(FileStream fileStream, MemoryStream memoryStream)
            : base(memoryStream)
        {
            FileStream = fileStream;
        }

        public virtual void ReadToList(MetadataList metadataList)
        {
            // Rewinds before reading, so the header is always read first. IsFormatChanged is set
            // when the stored version differs from the writer's, which makes the next save rewrite
            // every record.
            BaseStream.Seek(0, SeekOrigin.Begin);
            metadataList.NextFileId = ReadHeader();
            metadataList.IsFormatChanged = !(FormatVersion == MetadataBinaryWriter.FormatVersion);

            while (BaseStream.Position < BaseStream.Length)
                metadataList.Load(ReadInfo());
        }

        public long ReadHeader()
        {
            var nextFileId = 1L;
            // A stream shorter than 25 bytes is treated as having no header. It returns next id 1
            // without moving the position.
            if (BaseStream.Length >= HeaderSize)
            {
                var magic1 = ReadInt64();
                if (magic1 == long.MaxValue)
                {
                    FormatVersion = ReadByte();
                    nextFileId = ReadInt64();
                }
                else
                {
                    // A header without the marker holds the next id directly in its first eight
                    // bytes.
                    nextFileId = magic1;
                }

                // The stored record count is skipped; the number of records comes from the stream
                // length instead.
                ReadInt32();
            }

            return nextFileId;
        }

        public virtual MetadataInfo ReadInfo()
        {
            try
            {
                var fileId = ReadInt64();
                var fileType = ReadFileVersionType();
                var version = ReadInt32();
                var clientFileName = ReadString();
                var clientVersion = ReadString();
                var size = ReadInt64();
                var creationDate = ReadDateTime();
                var modificationDate = ReadDateTime();
                var compressed = ReadBoolean();
                var compressionLevel = ReadInt16();
                var compressionType = ReadInt16();
                var keyUsed = ReadBoolean();
                var encryptionType = ReadInt16();
                var isPending = ReadBoolean();
                // Format 1 records end with the backup date and the retention value. For other
                // formats, BackupDate is set to the time of reading and RetentionValue to 0.
                if (FormatVersion == 1)
                {
                    var backupDate = ReadDateTime();
                    var retentionValue = ReadInt32();
                    return new MetadataInfo(fileId, fileType, version, clientFileName, clientVersion, size, creationDate, modificationDate, backupDate, retentionValue, compressed, compressionLevel, compressionType, keyUsed, encryptionType, isPending);    
                }

                return new MetadataInfo(fileId, fileType, version, clientFileName, clientVersion, size, creationDate, modificationDate, DateTime.Now, 0, compressed, compressionLevel, compressionType, keyUsed, encryptionType, isPending);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public FileVersionType ReadFileVersionType()
        {
            // The file type is stored as a 16-bit integer and cast back to the enum without any
            // range check.
            return (FileVersionType) ReadInt16();
        }

        public override string ReadString()
        {
            return base.ReadString();
        }
        public override bool ReadBoolean()
        {
            return base.ReadBoolean();
        }
        public virtual Version ReadVersion()
        {
            return new Version(ReadString());
        }

        public virtual DateTime ReadDateTime()
        {
            // Rebuilds the date from ticks, mirroring MetadataBinaryWriter.WriteDateTime.
            return new DateTime(ReadInt64());
        }

        /// <summary>
        /// With the public constructor, FileStream and BaseStream are the same stream, so the
        /// second Close call acts on a stream that is already closed.
        /// </summary>
        public virtual void Dispose()
        {
            if (FileStream != null)
                FileStream.Close();
            if (BaseStream != null)
                BaseStream.Close();
        }
    }
}
