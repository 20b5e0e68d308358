/*
 * Collects metadata records for the files placed in one folder and, when disposed, saves them as
 * "Files.bin" in that folder. The record is written either straight to disk or, in direct
 * compression mode, into a memory stream that is passed to the archive writer. AddMetadata moves
 * each record's id past any file or directory already using that number and keeps the list's next
 * id one above it. Nothing is written if no record was added.
 */
using System;
using System.IO;
using System.Threading;
using GarneVio.Business.Backuper.LocalTransfer.Metadata;
using GarneVio.Business.Backuper.Service;

namespace GarneVio.Business.Backuper.LocalTransfer
{
    public class LocalMetadataWriter : IDisposable
    {
        public string FolderPath { get; private set; }
        private Stream stream;

        public long NextFileId { get { return metadataList.NextFileId; } }
        public int RetentionValue { get; private set; }
        private ArchiveWriter archiveWriter;
        private bool isWriteToArchive;
        private string metadataFullFilePath;
        private MetadataList metadataList = new MetadataList(1);

        public LocalMetadataWriter(ArchiveWriter archiveWriter, string folderPath, int retentionValue)
        {
            FolderPath = folderPath;
            // Ensures FolderPath always ends with a backslash, so "C:\b" becomes "C:\b\".
            if (!FolderPath.EndsWith("\\"))
                FolderPath += "\\";

            this.archiveWriter = archiveWriter;
            RetentionValue = retentionValue;
            // The mode is read once from the service singleton, so later changes to it do not
            // affect this writer.
            isWriteToArchive = BackupService.Instance.IsDirectCompressionBackup;
            metadataFullFilePath = Path.Combine(FolderPath, "Files.bin");
        }

        public void Dispose()
        {
            if (metadataList.Count <= 0) return;

            // In archive mode the list is serialized into memory, and metadataFullFilePath is used
            // as the archive entry path instead of being opened on disk.
            this.stream = !isWriteToArchive ? CreateFileStream() : new MemoryStream();
            using (var mm = new MetadataManager(stream))
            {
                mm.SaveMetadata(metadataList);
            }
            if (isWriteToArchive)
                archiveWriter.WriteStreamToArchive(stream, metadataFullFilePath);
        }

        public void AddMetadata(MetadataInfo metadataInfo)
        {
            var filePath = Path.Combine(FolderPath, metadataInfo.FileId.ToString());
            // Skips ids whose numeric name already exists. For example, FileId 5, with "5"
            // existing as a file and "6" as a directory, ends at 7 and sets NextFileId to 8. The
            // caller's MetadataInfo object is changed in place.
            while (File.Exists(filePath) || System.IO.Directory.Exists(filePath))
            {
                metadataInfo.FileId++;
                filePath = Path.Combine(FolderPath, metadataInfo.FileId.ToString());
            }

            metadataList.Add(metadataInfo);
            metadataList.NextFileId = metadataInfo.FileId + 1;
        }

        private FileStream CreateFileStream()
        {
            FileStream fileStream = null;
            int attempt = 0;

            while (true)
            {
                try
                {
                    fileStream = new FileStream(metadataFullFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 65536);
                }
                catch (IOException)
                {
                    // An open failure is retried up to three more times, but only while the file
                    // does not exist. If the file exists, or the retries run out, the IOException
                    // propagates.
                    if (attempt < 3 && !File.Exists(metadataFullFilePath))
                        attempt++;
                    else
                        throw;
                    continue;
                }
                break;
            }

            //Try to lock first byte for 50 x 50 ms

            for (var i = 0; i < 50; i++)
            {
                try
                {
                    // Takes a lock on the first byte so that other writers using the same scheme
                    // wait. It tries 50 times with 50 ms sleeps between tries, about 2.45 s in
                    // total, then closes the stream and throws.
                    fileStream.Lock(0, 1);
                    return fileStream;
                }
                catch (IOException)
                {
                    if (i < 49)
                        Thread.Sleep(50);
                }
            }

            fileStream.Close();
            throw new Exception("Undefined IOException with creating file stream on metadataFile :" + metadataFullFilePath);
        }
    }
}
