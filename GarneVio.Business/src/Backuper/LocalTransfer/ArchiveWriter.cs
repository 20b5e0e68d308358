/*
 * Streams a file into a local zip archive block by block and encrypts each block with an AES key
 * built from the current account's settings. Both encrypting methods hand CustomZipArchive a
 * delegate wrapped in ArchiveWriterAddaper. The archive calls that delegate later with the open
 * entry stream, so all reading, encrypting and writing happens inside the zip update. Between
 * blocks the loop checks ProcessState for cancellation and, when asked, adds each block to the
 * BackupMemento totals through UpdateProcessInfo.
 */
namespace GarneVio.Business.Backuper.LocalTransfer
{
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Entities.Settings;
    using GarneVio.KnownObjects.Framework;
    using GarneVio.Interfaces;
    using System;
    using System.IO;
    using GarneVio.Business.Backuper.Cryptor;
    using GarneVio.Business.Backuper.Service;
    using GarneVio.Business.Backuper.LocalTransfer.Metadata;
    using GarneVio.Business.Common;
    using GarneVio.Client.Shared.IO;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;
    using GarneVio.Plugins;
    using GarneVio.Diagnostics.Interfaces;

    public class ArchiveWriter
    {
        /// <summary>
        /// Building the writer creates the archive at arcivePath at once and deletes any file
        /// already there; blockFileSize sets the buffer size and the length of every block but the
        /// last.
        /// </summary>
        public ArchiveWriter(string arcivePath, BackupProcessState processState, INotifier subject, int blockFileSize)
        {
            this.ProcessState = processState;
            this.Subject = subject;
            this.ZipArchive = new CustomZipArchive(arcivePath);
            this.BlockSizeBytes = blockFileSize;
        }

        private INotifier Subject { get; set; }

        private BackupProcessState ProcessState { get; set; }

        private CustomZipArchive ZipArchive { get; set; }

        private int BlockSizeBytes { get; set; }

        /// <summary>
        /// Copies the stream into the archive as is, with no encryption, cancellation check or
        /// progress.
        /// </summary>
        public void WriteStreamToArchive(Stream inputStream, string fileLocation)
        {
            this.ZipArchive.WriteFileToArchive(fileLocation, inputStream);
        }

        /// <summary>
        /// Writes the contents of a stream to a zip file.
        /// </summary>
        /// <param name="inputStream">The stream to reads data from.</param>
        /// <param name="fileLocation">The zip file where all to write to.</param>
        public void EncryptAndWriteToArchiveEx(Stream inputStream, string fileLocation, MetadataInfo metadata, BackupMemento information, bool countSize)
        {
            long bytesLeftInFile = inputStream.Length;
            byte[] content = new byte[this.BlockSizeBytes];
            // Integer division gives the index of the block that gets the final flag. For 2500
            // bytes in 1000-byte blocks it is 2: blocks 0, 1 and 2 hold 1000, 1000 and 500 bytes,
            // and only block 2 is encrypted as final.
            int guessedBlockCount = (int)((bytesLeftInFile - 1) / this.BlockSizeBytes);
            int totalBlockCount = 0;

            //actual block count may be 
            //one block greater than estimated

            var secret = SecretKeyService.GenerateSecretKeyBytes(Singleton<ServiceSettingsEngine>.Instance.Settings.Account, EncryptionTypeDefinition.AES);
            // The returned instance is not kept; the call runs with the account key before the
            // static EncryptBlock calls below.
            BackupCryptography.GetInstance(null, secret);

            inputStream.Seek(0, SeekOrigin.Begin);
            // Nothing is read yet: the lambda runs when the archive writes the entry and passes
            // its output stream s and the event session. The entry is named fileLocation with the
            // file id appended.
            this.ZipArchive.WriteFileToArchive(fileLocation + metadata.FileId, new ArchiveWriterAddaper((s, session) =>
            {
                long ticks = 0;
                int report = 0;
                while (bytesLeftInFile > 0)
                {
                    ticks = Environment.TickCount;
                    // Cancellation only takes effect once a reason exception is set; that
                    // exception leaves through the zip update, and CustomMemoryFile then deletes
                    // the entry it created.
                    if (this.ProcessState.IsCanceled && this.ProcessState.CancelReason != null)
                    {
                        throw this.ProcessState.CancelReason;
                    }

                    int blockSize = this.BlockSizeBytes;
                    if (bytesLeftInFile < this.BlockSizeBytes)
                    {
                        blockSize = (int)bytesLeftInFile;
                        content = new byte[bytesLeftInFile];
                    }

                    int readCount = inputStream.Read(content, 0, blockSize);
                    // Progress to the session lags one block, because each block's read count is
                    // reported only after the next block has been read.
                    if (report > 0)
                        session.OnBytesProcessed(report);
                    report = readCount;

                    // The encrypted block replaces content and is written whole, so its length,
                    // not blockSize, decides how many bytes reach the entry.
                    content = BackupCryptography.EncryptBlock(content, guessedBlockCount == totalBlockCount);

                    bytesLeftInFile -= blockSize;

                    s.Write(content, 0, content.Length);

                    if (countSize)
                    {
                        UpdateProcessInfo(information, blockSize, ticks);
                    }

                    totalBlockCount++;
                }
            }));
        }
        /// <summary>
        /// Writes the contents of a stream to a zip file.
        /// </summary>
        /// <param name="inputStream">The stream to reads data from.</param>
        public void EncryptAndWriteFileToArchive(Stream inputStream, FileVersion fileVersion, string computerName, BackupMemento information, bool countFileSize)
        {
            string localBackupPath = FileSystemHelper.NormalizePath(information.LocalBackupLocation);
            string backup = localBackupPath + Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName + @"\" + computerName + @"\";
            long bytesLeftInFile = inputStream.Length;
            int guessedBlockCount = (int)((bytesLeftInFile - 1) / this.BlockSizeBytes);
            int totalBlockCount = 0;
            byte[] content = new byte[this.BlockSizeBytes];

            inputStream.Seek(0, SeekOrigin.Begin);
            string fileName = backup + fileVersion.fullName;
            // System State files keep only their last path segment, so a fullName of a\b\c.dat is
            // stored as backup + System State\c.dat.
            if (ProcessState.ResourceFileType == ResourceFileType.PluginSystemstate)
            {
                string[] names = fileVersion.fullName.Split(new char[] { '\\' });
                fileName = backup + "System State\\" + names[names.Length - 1];
            }
            this.ZipArchive.WriteFileToArchive(fileName, new ArchiveWriterAddaper((s, session) =>
            {
                int readCount = 0;
                int report = 0;
                // Here the key is built inside the lambda, from the account settings in force when
                // the archive writes the entry.
                var secret = SecretKeyService.GenerateSecretKeyBytes(Singleton<ServiceSettingsEngine>.Instance.Settings.Account, EncryptionTypeDefinition.AES);
                BackupCryptography.GetInstance(null, secret);

                long ticks = 0;
                while (bytesLeftInFile > 0)
                {
                    ticks = Environment.TickCount;
                    if (this.ProcessState.IsCanceled && this.ProcessState.CancelReason != null)
                    {
                        throw this.ProcessState.CancelReason;
                    }

                    int blockSize;
                    if (bytesLeftInFile > this.BlockSizeBytes)
                    {
                        blockSize = this.BlockSizeBytes;
                    }
                    else
                    {
                        blockSize = (int)bytesLeftInFile;

                        // The last buffer is cut to the bytes left; the copy carries over the head
                        // of the previous buffer, which Read then overwrites.
                        byte[] newContent = content;

                        content = new byte[bytesLeftInFile];
                        Array.Copy(newContent, 0, content, 0, Math.Min(newContent.Length, content.Length));
                    }


                    readCount = inputStream.Read(content, 0, blockSize);
                    if (report > 0)
                        session.OnBytesProcessed(report);
                    report = readCount;

                    // Versions whose EncryptionType is 4 are written exactly as read; all others
                    // pass through EncryptBlock with the same final-block rule as
                    // EncryptAndWriteToArchiveEx.
                    if (fileVersion.EncryptionType != (int)EncryptionTypeDefinition.None)
                    {
                        content = guessedBlockCount == totalBlockCount ? BackupCryptography.EncryptBlock(content, true) : BackupCryptography.EncryptBlock(content, false);
                    }

                    bytesLeftInFile -= blockSize;

                    s.Write(content, 0, content.Length);
                    if (countFileSize)
                    {
                        UpdateProcessInfo(information, blockSize, ticks);
                    }

                    totalBlockCount++;
                }
            }));
        }


        /// <summary>
        /// Called once per block with the tick count taken at the top of the loop, which it turns
        /// into the elapsed time for that block.
        /// </summary>
        private void UpdateProcessInfo(BackupMemento information, int blockSize, long ticks)
        {
            ticks = Environment.TickCount - ticks;
            information.CurrentFileBeingProcessed.ProcessedBytes += blockSize;
            information.Ticks += ticks;
            information.FullFileSendBytes += blockSize;
            // A block that reached the archive counts as success, so the retry counters and the
            // connection-lost time are reset.
            information.CurrentFileBeingProcessed.Retries = 0;

            this.ProcessState.ConnectionLostTime = DateTime.MinValue;
            this.ProcessState.RetryCount = 0;

            if (!information.SkipProgressNotifications)
            {
                BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, false, BackupService.ProcessType.Backup));
            }
        }
    }
}
