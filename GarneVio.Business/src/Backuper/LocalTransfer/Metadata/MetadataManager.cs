/*
 * Holds the metadata model and its file access for one backup folder. MetadataInfo describes one
 * stored file version. MetadataList tracks added and deleted records so the binary writer can
 * choose between appending and a full rewrite. MetadataManager opens "Files.bin" in the folder to
 * read the list, save it, append one record, or find the next free file id. Reads open the file
 * for shared reading with retries. Writes open it exclusively, lock its first byte, and end by
 * clearing the list's change tracking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public class MetadataInfo
    {
        // NOTE:
        //      If removing or adding one metadata field do next:
        //      1. Increment [GarneVio.Business.Backuper.LocalTransfer.Metadata.MetadataBinaryWriter.FormatVersion]
        //      2. Update code in [GarneVio.Business.Backuper.LocalTransfer.Metadata.MetadataBinaryReader]
        //      3. Update this class

        public long FileId;
        /// <summary>
        /// Fields start with defaults so a record built with the empty constructor can still be
        /// serialized. Null strings are avoided because BinaryWriter.Write(string) rejects null.
        /// </summary>
        public FileVersionType FileType = FileVersionType.Unknown;
        public int Version;
        public string ClientFileName = string.Empty;
        public string ClientVersion = string.Empty;
        public long Size;
        public DateTime CreationDate = DateTime.MinValue;
        public DateTime ModificationDate = DateTime.MinValue;
        public bool Compressed;
        public short CompressionLevel;
        public short CompressionType;
        public bool KeyUsed;
        public short EncryptionType;
        public bool IsPending;
        /// <summary>
        /// Defaults to the moment the record is created.
        /// </summary>
        public DateTime BackupDate = DateTime.Now;
        public int RetentionValue;

        /// <summary>
        /// For example, ClientFileName "a.doc" with Version 3 gives "a.doc.3." followed by the
        /// converter's text for the type.
        /// </summary>
        public string FullName { get { return ClientFileName + "." + Version + "." + FileVersionTypeConverter.FileVersionTypeToString(FileType); } }

        public override string ToString()
        {
            return String.Format("Version: {0}; Name: {1}; Type: {2}; RetentionValue: {3}", Version, ClientFileName, FileType, RetentionValue);
        }

        public MetadataInfo() { }
        // NOTE: change parameters count than edit creation to support all parameters count
        public MetadataInfo(long fileId, FileVersionType fileType, int version, string clientFileName, string clientVersion, long size, DateTime creationDate, DateTime modificationDate, DateTime backupDate, int retentionValue, bool compressed, short compressionLevel, short compressionType, bool keyUsed, short encryptionType, bool isPending)
        {
            FileId = fileId;
            FileType = fileType;
            Version = version;
            ClientFileName = clientFileName;
            ClientVersion = clientVersion;
            Size = size;
            CreationDate = creationDate;
            ModificationDate = modificationDate;
            BackupDate = backupDate;
            RetentionValue = retentionValue;
            Compressed = compressed;
            CompressionLevel = compressionLevel;
            CompressionType = compressionType;
            KeyUsed = keyUsed;
            EncryptionType = encryptionType;
            IsPending = isPending;
        }

        /// <summary>
        /// Copies every field, FileId included. The object reference stays the same, so lists that
        /// hold this instance see the new values.
        /// </summary>
        public void Update(MetadataInfo source)
        {
            FileId = source.FileId;
            FileType = source.FileType;
            Version = source.Version;
            ClientFileName = source.ClientFileName;
            ClientVersion = source.ClientVersion;
            Size = source.Size;
            CreationDate = source.CreationDate;
            ModificationDate = source.ModificationDate;
            BackupDate = source.BackupDate;
            RetentionValue = source.RetentionValue;
            Compressed = source.Compressed;
            CompressionLevel = source.CompressionLevel;
            CompressionType = source.CompressionType;
            KeyUsed = source.KeyUsed;
            EncryptionType = source.EncryptionType;
            IsPending = source.IsPending;
        }
    }

    /// <summary>
    /// Wraps a list of records and tracks changes separately from it. Add, AddRange and Insert
    /// record additions; Remove, RemoveAt and Clear record deletions. Load and LoadRange add
    /// records without tracking and are used when filling the list from disk. No member of this
    /// class adds to Updated.
    /// </summary>
    public class MetadataList : IList<MetadataInfo>
    {
        private List<MetadataInfo> list = new List<MetadataInfo>();

        private List<MetadataInfo> added = new List<MetadataInfo>();
        public List<MetadataInfo> Added { get { return added; } }

        private List<MetadataInfo> updated = new List<MetadataInfo>();
        public List<MetadataInfo> Updated { get { return updated; } }

        private List<MetadataInfo> deleted = new List<MetadataInfo>();
        public List<MetadataInfo> Deleted { get { return deleted; } }
        public long NextFileId { get; set; }

        /// <summary>
        /// True while any change list is non-empty, that is, until AcceptChanges runs.
        /// </summary>
        public bool IsModified { get { return Added.Count > 0 || Updated.Count > 0 || Deleted.Count > 0; } }

        /// <summary>
        /// Set by the reader when the stored format differs from the current one. It forces the
        /// writer to rewrite all records.
        /// </summary>
        public bool IsFormatChanged { get; set; }

        /// <summary>
        /// Filling the list through the reader leaves every change list empty.
        /// </summary>
        public MetadataList(IMetadataReader metadataReader)
        {
            metadataReader.ReadToList(this);
        }

        public MetadataList(long nextFileId)
        {
            this.NextFileId = nextFileId;
        }

        public bool Remove(MetadataInfo item)
        {
            var removed = list.Remove(item);
            if (removed)
                deleted.Add(item);
            return removed;
        }

        public void AddRange(IEnumerable<MetadataInfo> items)
        {
            LoadRange(items);
            added.AddRange(items);
        }

        public void Load(MetadataInfo item)
        {
            list.Add(item);
        }

        public void LoadRange(IEnumerable<MetadataInfo> items)
        {
            list.AddRange(items);
        }

        /// <summary>
        /// Called after a save. An empty list resets NextFileId to 1, so ids restart once every
        /// record is gone.
        /// </summary>
        public void AcceptChanges()
        {
            if (list.Count == 0)
                NextFileId = 1;

            added.Clear();
            updated.Clear();
            deleted.Clear();
        }

        public IEnumerator<MetadataInfo> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Add(MetadataInfo item)
        {
            Load(item);
            added.Add(item);
        }

        /// <summary>
        /// Moves every record to the deleted list. A later save then writes a header with count 0
        /// and truncates the records away.
        /// </summary>
        public void Clear()
        {
            deleted.AddRange(list);
            list.Clear();
        }

        public bool Contains(MetadataInfo item)
        {
            return list.Contains(item);
        }

        public void CopyTo(MetadataInfo[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(MetadataInfo item)
        {
            return list.IndexOf(item);
        }

        public void Insert(int index, MetadataInfo item)
        {
            list.Insert(index, item);
            added.Add(item);
        }

        public void RemoveAt(int index)
        {
            // The record is read before removal so it can be tracked as deleted.
            var removed = list[index];
            list.RemoveAt(index);
            deleted.Add(removed);
        }

        public MetadataInfo this[int index]
        {
            get
            {
                return list[index];
            }
            set
            {
                // Replacing an item through the indexer is not recorded in any change list.
                list[index] = value;
            }
        }
    }

    /// <summary>
    /// The folder constructor reads and writes "Files.bin" in that folder. The stream constructor
    /// writes to the given stream, which Dispose then closes, and leaves FolderPath null, so
    /// path-based members throw there because Path.Combine rejects null.
    /// </summary>
    public class MetadataManager : IDisposable
    {
        public string FolderPath { get; private set; }

        public MetadataManager(string folderPath)
        {
            FolderPath = folderPath;
        }

        public MetadataManager(Stream outputStream)
        {
            this.OutputStream = outputStream;
        }

        protected void CloseStreams()
        {
            if (inputStream != null)
                inputStream.Close();
            if (OutputStream != null)
                OutputStream.Close();
        }

        public void Dispose()
        {
            CloseStreams();
        }

        private FileInfo inputFileInfo;

        /// <summary>
        /// Built lazily and refreshed on every access, so Exists reflects the disk at the time of
        /// the call.
        /// </summary>
        public FileInfo InputFileInfo
        {
            get
            {
                if (inputFileInfo == null)
                    inputFileInfo = new FileInfo(GetMetadataFileFullName());
                else
                    inputFileInfo.Refresh();
                return inputFileInfo;
            }
        }

        private FileStream inputStream;

        protected string InputMetadataFullPath
        {
            get
            {
                return GetMetadataFileFullName();
            }
        }

        private FileStream OpenInputStream()
        {
            // Returns null for a missing file; ReadMetadata and GetNextFileId check that the file
            // exists before they get here.
            if (!File.Exists(InputMetadataFullPath))
                return null;
            // Retries up to 50 times, 50 ms apart, while the file is in use. A missing directory
            // is rethrown at once, and the final throw is reached only after every attempt failed.
            for (var i = 0; i < 50; i++) 
            {
                try
                {
                    // FileShare.Read lets other readers in but blocks writers while the file is
                    // open.
                    inputStream = new FileStream(InputMetadataFullPath, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, FileOptions.SequentialScan);
                    if (inputStream.CanSeek)
                        inputStream.Seek(0, SeekOrigin.Begin);
                    return inputStream;
                }
                catch (DirectoryNotFoundException) {
                    throw;
                }
                catch (IOException)
                {
                    if (i < 49)
                        Thread.Sleep(50);
                }
            }

            throw new Exception("Should never reach this code");
        }

        private FileInfo outputFileInfo;
        
        /// <summary>
        /// Unlike InputFileInfo, this value is cached and not refreshed on later accesses.
        /// </summary>
        public FileInfo OutputFileInfo
        {
            get 
            {
                GetOutputFileInfo(false); 
                return outputFileInfo; 
            }
        }

        private void GetOutputFileInfo(bool force)
        {
            if (force || outputFileInfo == null)
                outputFileInfo = new FileInfo(GetMetadataFileFullName());
        }

        protected string OutputFileName
        {
            get
            {
                return "Files.bin";
            }
        }

        protected string OutputMetadataFullPath
        {
            get
            {
                return GetMetadataFileFullName();
            }
        }

        protected Stream OutputStream;

        private FileStream OpenOutputStream()
        {
            FileStream fileStream;
            var fileName = GetMetadataFileFullName();
            var attempt = 0;

            while (true)
            {
                try
                {
                    // FileShare.None gives exclusive access. OpenOrCreate keeps the existing
                    // bytes, which the writer overwrites and truncates. Any exception is retried
                    // up to three more times without delay and then rethrown.
                    fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None, 65536);
                }
                catch
                {
                    if (attempt < 3)
                        attempt++;
                    else
                        throw;
                    continue;
                }
                break;
            }

            for (var i = 0; i < 50; i++)
            {
                try
                {
                    // Tries the first-byte lock up to 50 times, 50 ms apart, matching the locking
                    // used by the other metadata writers.
                    fileStream.Lock(0, 1);
                    return fileStream;
                }
                catch (IOException)
                {
                    if (i < 49) {
                        Thread.Sleep(50);
                    }
                }
            }

            throw new Exception("Should never reach this code");
        }
        
        protected string GetMetadataFileFullName()
        {
            return Path.Combine(FolderPath, "Files.bin");
        }

        protected IMetadataReader GetMetadataReader()
        {
            return new MetadataBinaryReader(OpenInputStream());
        }

        protected IMetadataWriter GetMetadataWriter()
        {
            return new MetadataBinaryWriter(OutputStream);
        }

        /// <summary>
        /// A missing file yields an empty list whose next id is 1.
        /// </summary>
        public MetadataList ReadMetadata()
        {
            if (!InputFileInfo.Exists)
                return new MetadataList(1L);
            using (var reader = GetMetadataReader())
            {
                return new MetadataList(reader);
            }
        }

        public void SaveMetadata(MetadataList list)
        {
            // Writes only when there is something to store or something was deleted. In every
            // case, AcceptChanges clears the change lists afterwards.
            if (list.Count > 0 || list.Deleted.Count > 0)
            {
                // Disposing the writer closes OutputStream, so on the next call CanWrite is false
                // and the file is opened again.
                if (OutputStream == null || !OutputStream.CanWrite)
                {
                    OutputStream = OpenOutputStream();
                }

                using (var writer = GetMetadataWriter())
                {
                    writer.Write(list);
                }
            }
            
            list.AcceptChanges();
        }

        public void AppendMetadata(MetadataInfo metadataInfo)
        {
            // Opens the file exclusively for each call; disposing the writer closes it again.
            using (this.OutputStream = this.OpenOutputStream())
            using (var writer = this.GetMetadataWriter())
            {
                writer.Append(metadataInfo);
            }
        }

        /// <summary>
        /// Starts from the next id stored in the header, or 1 if there is no file, and skips
        /// numbers already used by subdirectories. For example, header 7 with directories "7" and
        /// "8" present returns 9. Only directories are checked here, not files.
        /// </summary>
        public long GetNextFileId()
        {
            var fileId = 1L;
            if (InputFileInfo.Exists)
            {
                using (var reader = GetMetadataReader())
                {
                    fileId = reader.ReadHeader();
                }
            }

            while (Directory.Exists(Path.Combine(FolderPath, fileId.ToString())))
                fileId++;

            return fileId;
        }
    }
}
