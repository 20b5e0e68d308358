/*
 * Stores backup file versions under a local backup location. AddVersion builds a directory from
 * the backup root, the account user name, the computer name and the client path. It passes that
 * directory through CreateFolder, which shortens paths that would pass MaxPathSize by replacing
 * their middle with a hashed folder and records the mapping in folder metadata. It then appends a
 * metadata record whose file id becomes the stored file's name. The EncryptAndWrite methods read
 * the source stream in blocks of BackupService's block size, encrypt each block with an AES256 key
 * from the account settings, write it to that path and report progress into the shared
 * BackupMemento and BackupProcessState.
 */
using System;
using System.IO;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Backuper.LocalTransfer.Metadata;
using GarneVio.Business.Backuper.Plugins.ExchangeVss;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Common;
using GarneVio.Client.Shared.IO;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Interfaces;

namespace GarneVio.Business.Backuper.LocalTransfer
{
    /// <summary>
    /// Represents local backup service.
    /// </summary>
    public class LocalBackupService
    {
        #region Constants

        /// <summary>
        /// Limit, in characters, for the path as it would look under ServerFileLocation;
        /// TruncatePath shortens any longer path and also looks for its cut point at or before this
        /// index.
        /// </summary>
        private const int MaxPathSize = 230;
        /// <summary>
        /// Name of the folder inserted after the computer name in a shortened path; it holds the
        /// hashed folder.
        /// </summary>
        private const string PrefixTruncatePath = "[Truncated]";

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalBackupService"/> class.
        /// </summary>
        public LocalBackupService()
        {
        }

        #region AddVersion

        /// <param name="filePath">The file path (relational part of client file path).</param>
        /// <param name="fileLocation">The server file location.</param>
        private static FileVersion AddVersionCore(string filePath, string fileLocation, MetadataInfo metadataInfo, BackupMemento information, string fileName, string fileType, int keyUsedType, int compressed, int compressionType, int compressionLevel, int encryptionType, string clientVersion)
        {
            // A path already ending in '/' is left as it is, so it keeps the forward slash instead
            // of getting a backslash.
            if (!filePath.EndsWith("/") && !filePath.EndsWith(@"\"))
            {
                filePath += @"\";
            }
            string effectiveServerDirectory = fileLocation + @"\" + filePath;
            string folder = CreateFolder(effectiveServerDirectory, information);
            if (!folder.EndsWith(@"\"))
            {
                folder += @"\";
            }
            // CreateFolder never creates the returned directory, so it is created here before
            // MetadataManager opens it.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // The next file id is taken and the record is appended inside one using scope, so both
            // come from the same folder's metadata before the manager is disposed.
            using (MetadataManager manager = new MetadataManager(folder))
            {
                FileVersionTypeConverter.FileTypeFromString(fileType);
                // The id handed out by the folder's metadata becomes the stored file's name,
                // joined to the folder in relativePath below.
                metadataInfo.FileId = manager.GetNextFileId();
                metadataInfo.ClientFileName = fileName;
                metadataInfo.FileType = FileVersionTypeConverter.FileTypeFromString(fileType);
                // Any positive key-used type counts as true, while only a compressed value of
                // exactly 1 counts as compressed; the returned FileVersion keeps the raw int
                // values.
                metadataInfo.KeyUsed = keyUsedType > 0;
                metadataInfo.Compressed = compressed == 1;
                metadataInfo.CompressionType = (short)compressionType;
                metadataInfo.CompressionLevel = (short)compressionLevel;
                metadataInfo.EncryptionType = (short)encryptionType;
                metadataInfo.IsPending = false;
                metadataInfo.ClientVersion = clientVersion;
                metadataInfo.Version = 1;
                // The retention value comes from the BackupService singleton, so that service must
                // be running before a version is added.
                metadataInfo.RetentionValue = BackupService.Instance.NewRetentionValue;
                manager.AppendMetadata(metadataInfo);
            }
            // Removing the root makes the folder relative; a shortened path keeps its leading
            // part, including fileLocation, so this replacement still applies.
            folder = folder.Replace(fileLocation + @"\", "");

            FileVersion backupedFile = new FileVersion();
            string relativePath = folder + metadataInfo.FileId;
            backupedFile.SizeOnServer = 0;
            string fullfilename = Path.Combine(fileLocation, relativePath);
            // SizeOnServer stays 0 unless a file with this id already exists at the combined path.
            if (File.Exists(fullfilename))
            {
                FileInfo fileInfo = new FileInfo(fullfilename);
                backupedFile.SizeOnServer = fileInfo.Length;
            }
            backupedFile.FileID = metadataInfo.FileId;
            backupedFile.ClientVersion = clientVersion;
            backupedFile.KeyUsed = keyUsedType;
            backupedFile.Compressed = compressed;
            backupedFile.isPending = true;
            backupedFile.dateCreated = metadataInfo.CreationDate;
            backupedFile.dateChanged = metadataInfo.ModificationDate;
            backupedFile.Size = metadataInfo.Size;
            backupedFile.CompressionType = compressionType;
            backupedFile.CompressionLevel = compressionLevel;
            backupedFile.EncryptionType = encryptionType;
            backupedFile.versionNumber = 1;
            // fullName is relative to the computer root; EncryptAndWriteFileToDisk rebuilds the
            // absolute path by putting the backup location, user name and computer name in front
            // of it.
            backupedFile.fullName = relativePath;
            return backupedFile;
        }

        /// <summary>
        /// Adds physical file server version (for directories watching)
        /// </summary>
        public static FileVersion AddVersion(BackupMemento information, CustomFileInfo localFile, string computerName, string FileType, int keyUsedType, int compressed, int compressionType, int compressionLevel, int encryptionType, string clientVersion, string location, ResourceFileType resourceFileType)
        {
            // The computer root is the local backup location, then the account user name, then the
            // computer name, so each user and computer gets its own tree.
            string computerRoot = Path.Combine(information.LocalBackupLocation, ServiceSettingsEngine.Instance.Settings.Account.UserName + @"\" + computerName);
            // Turns the drive colon into a plain folder name, so C:\Data becomes C_Root\Data under
            // the computer root.
            string filePath = localFile.Directory.OriginalPath.Replace(":", "_Root");

            // System state and Exchange VSS plug-in files ignore the local directory and go into a
            // fixed System State folder or the Exchange plug-in's current server path.
            if (resourceFileType == ResourceFileType.PluginSystemstate)
                filePath = @"System State" + @"\";
            else if (resourceFileType == ResourceFileType.PluginVssExchange)
                filePath = ExchangeVssBackupPlugin.CurrentFileServerPath + @"\";

            MetadataInfo metadataInfo = new MetadataInfo()
            {
                Size = localFile.Length,
                CreationDate = localFile.CreationTimeUtc,
                ModificationDate = localFile.LastWriteTimeUtc
            };
            return AddVersionCore(filePath, computerRoot, metadataInfo, information, localFile.Name, FileType, keyUsedType, compressed, compressionType, compressionLevel, encryptionType, clientVersion);

        }

        /// <summary>
        /// Adds logical file server version (files, mail boxes or local mail profiles)
        /// </summary>
        public static FileVersion AddVersion(BackupMemento information, FileInformation backupedFile, string computerName, string FileType, int keyUsedType, int compressed, int compressionType, int compressionLevel, int encryptionType, string clientVersion, string location)
        {
            string computerRoot = Path.Combine(information.LocalBackupLocation, ServiceSettingsEngine.Instance.Settings.Account.UserName + @"\" + computerName);
            // Logical items use the supplied path as it is; unlike the physical overload, no colon
            // is replaced and no plug-in folder is chosen.
            string filePath = backupedFile.Path;
            MetadataInfo metadataInfo = new MetadataInfo()
            {
                Size = backupedFile.Size,
                CreationDate = backupedFile.dateCreated,
                ModificationDate = backupedFile.dateChanged
            };
            return AddVersionCore(filePath, computerRoot, metadataInfo, information, backupedFile.Name, FileType, keyUsedType, compressed, compressionType, compressionLevel, encryptionType, clientVersion);

        }

        #endregion

        #region CreateFolder

        /// <summary>
        /// Creates the folder in all versions.
        /// </summary>
        /// <param name="fullPath">The file path (relational part of client file path).</param>
        public static string CreateFolderEx(string fullPath, BackupMemento information)
        {
            string folderPathAboveTruncatedPart;
            string folderToBeTruncated;
            string hashedFolderName;
            // TruncatePath returns the folder to use. When it shortened the path, it also returns
            // the parent in the original path, the name of the folder it cut and the hashed name
            // that replaces it.
            var truncatedPath = TruncatePath(fullPath, information, out folderPathAboveTruncatedPart, out folderToBeTruncated, out hashedFolderName);

            // Mapping metadata is written only when the target folder doesn't exist yet, so a
            // folder made for an earlier version is reused without writing its entry again.
            if (!Directory.Exists(truncatedPath))
            {
                if (!truncatedPath.EndsWith(@"\"))
                {
                    truncatedPath += @"\";
                }
                if (!fullPath.EndsWith(@"\"))
                {
                    fullPath += @"\";
                }
                // Both paths get a trailing backslash first, so a path TruncatePath left untouched
                // compares equal and writes no metadata; a difference means the path was
                // shortened.
                if (truncatedPath != fullPath)
                {
                    if (!Directory.Exists(folderPathAboveTruncatedPart))
                    {
                        // Unlike CreateFolder, this variant makes sure the parent directory exists
                        // before FolderMetadataManager writes into it.
                        Directory.CreateDirectory(folderPathAboveTruncatedPart);
                    }
                    // The record maps the original folder name to its hash, so the shortened
                    // location can be tied back to the real folder.
                    var folderMetadata = new FolderMetadataInfo
                    {
                        Name = folderToBeTruncated,
                        FolderId = hashedFolderName
                    };
                    var manager = new FolderMetadataManager(folderPathAboveTruncatedPart);
                    manager.Write(folderMetadata);
                }
            }
            return truncatedPath;
        }

        /// <summary>
        /// Same as CreateFolderEx except that the parent folder isn't created here; AddVersionCore
        /// creates only the returned folder.
        /// </summary>
        public static string CreateFolder(string fullPath, BackupMemento information)
        {
            string folderPathAboveTruncatedPart;
            string folderToBeTruncated;
            string hashedFolderName;
            var truncatedPath = TruncatePath(fullPath, information, out folderPathAboveTruncatedPart, out folderToBeTruncated, out hashedFolderName);

            if (!Directory.Exists(truncatedPath))
            {
                if (!truncatedPath.EndsWith(@"\"))
                {
                    truncatedPath += @"\";
                }
                if (!fullPath.EndsWith(@"\"))
                {
                    fullPath += @"\";
                }
                if (truncatedPath != fullPath)
                {
                    var folderMetadata = new FolderMetadataInfo
                    {
                        Name = folderToBeTruncated,
                        FolderId = hashedFolderName
                    };
                    var manager = new FolderMetadataManager(folderPathAboveTruncatedPart);
                    manager.Write(folderMetadata);
                }
            }
            return truncatedPath;
        }

        /// <summary>
        /// Encrypts the content of the file and writes it using provided file version.
        /// </summary>
        /// <param name="inputStream">The input stream.</param>
        public static void EncryptAndWriteFileEx(Stream inputStream, string fileLocation, MetadataInfo metadata, BackupProcessState processState, BackupMemento information, INotifier subject, bool countSize)
        {
            // When the backup writes straight into an archive, the archive writer handles
            // encryption and storage, and nothing is written to disk here.
            if (BackupService.Instance.IsDirectCompressionBackup)
            {
                BackupService.Instance.ArchiveWriter.EncryptAndWriteToArchiveEx(inputStream, fileLocation, metadata, information, countSize);
                return;
            }

            EncryptAndWriteFileToDiskEx(inputStream, fileLocation, metadata, processState, information, subject, countSize);
        }

        /// <summary>
        /// Encrypts the content of the file and writes it using provided file version.
        /// </summary>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="inputStream">The input stream.</param>
        /// <param name="fileVersion">The file version.</param>
        public static void EncryptAndWriteFile(Stream inputStream, FileVersion fileVersion, string computerName, BackupMemento information, BackupProcessState processState, INotifier subject, bool countFileSize)
        {
            EncryptAndWriteFileToDisk(inputStream, fileVersion, computerName, information, processState, subject, countFileSize);
        }

        /// <summary>
        /// Encrypts the content of the file and writes it to disk using provided file version.
        /// </summary>
        /// <param name="inputStream">The input stream.</param>
        public static void EncryptAndWriteFileToDiskEx(Stream inputStream, string fileLocation, MetadataInfo metadata, BackupProcessState processState, BackupMemento information, INotifier subject, bool countSize)
        {
            int blockSizeByte = BackupService.Instance.GetBlockSizeByte();
            long fileLength = inputStream.Length;
            byte[] buffer = new byte[blockSizeByte];
            // Index of the last block. Example: a 10000-byte stream with 4096-byte blocks gives
            // (9999)/4096 = 2, so blocks 0, 1 and 2 are written, the last one holding 1808 bytes,
            // and only block 2 is flagged as final to EncryptBlock. An empty stream gives 0 and an
            // empty output file.
            int maxCounter = (int)((fileLength - 1) / blockSizeByte);
            int counter = 0;
            // The returned instance is discarded, so the call is made only for its effect on
            // BackupCryptography; it comes before any EncryptBlock call.
            BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(ServiceSettingsEngine.Instance.Settings.Account, EncryptionTypeDefinition.AES256));
            #region write
            // Reading starts from the beginning even if the caller left the stream elsewhere, so
            // the stream must be seekable and report its Length.
            inputStream.Seek(0, SeekOrigin.Begin);
            long ts;
            // fileLocation is joined to the file id without a separator, so it must already end
            // with one.
            using (FileStream fileStream = File.Create(fileLocation + metadata.FileId))
            {
                while (fileLength > 0)
                {
                    ts = Environment.TickCount;
                    // A cancel with a CancelReason stops the write by throwing that exception, and
                    // the partly written file stays on disk; a cancel without a reason lets the
                    // loop go on.
                    if (processState.IsCanceled)
                    {
                        if (processState.CancelReason != null)
                            throw processState.CancelReason;
                    }
                    int readBlockSize = blockSizeByte;
                    // The last partial block gets a buffer of exactly its size, so EncryptBlock
                    // receives no leftover bytes from the previous block.
                    if (fileLength < blockSizeByte)
                    {
                        readBlockSize = (int)fileLength;
                        buffer = new byte[fileLength];
                    }
                    inputStream.Read(buffer, 0, readBlockSize);
                    // Every block is encrypted here, whatever the metadata's encryption type.
                    buffer = BackupCryptography.EncryptBlock(buffer, maxCounter == counter);
                    fileLength -= readBlockSize;
                    // The encrypted block's own length is written, which may differ from the plain
                    // block size.
                    fileStream.Write(buffer, 0, buffer.Length);
                    // Progress counts plain bytes read, not encrypted bytes written; Ticks adds
                    // the milliseconds each block took.
                    if (countSize)
                    {
                        ts = Environment.TickCount - ts;
                        information.CurrentFileBeingProcessed.ProcessedBytes += readBlockSize;
                        information.Ticks += ts;
                        information.FullFileSendBytes += readBlockSize;
                        information.CurrentFileBeingProcessed.Retries = 0;
                        // A block written without error clears the retry counters and the
                        // lost-connection time.
                        processState.ConnectionLostTime = DateTime.MinValue;
                        processState.RetryCount = 0;
                        if (!information.SkipProgressNotifications)
                        {
                            BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, false, BackupService.ProcessType.Backup));
                        }
                    }
                    counter++;
                }
            }
            #endregion
        }

        /// <summary>
        /// Encrypts the content of the file and writes it to disk using provided file version.
        /// </summary>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="inputStream">The input stream.</param>
        /// <param name="fileVersion">The file version.</param>
        public static void EncryptAndWriteFileToDisk(Stream inputStream, FileVersion fileVersion, string computerName, BackupMemento information, BackupProcessState processState, INotifier subject, bool countFileSize)
        {
            string backupLocation = FileSystemHelper.NormalizePath(information.LocalBackupLocation);
            // Built by plain concatenation, so the normalized location must end with a separator.
            string fullFilePath = backupLocation + ServiceSettingsEngine.Instance.Settings.Account.UserName + @"\" + computerName + @"\";

            int blockSizeByte = BackupService.Instance.GetBlockSizeByte();
            long length = inputStream.Length;
            int maxCounter = (int)((length - 1) / blockSizeByte);
            int counter = 0;
            byte[] buffer = new byte[blockSizeByte];

            inputStream.Seek(0, SeekOrigin.Begin);
            long ts;
            string remoteFileName = fullFilePath + fileVersion.fullName;
            // System state files keep only their last path segment and go directly under System
            // State, ignoring any folders in fullName.
            if (processState.ResourceFileType == ResourceFileType.PluginSystemstate)
            {
                string[] fileName = fileVersion.fullName.Split('\\');
                remoteFileName = fullFilePath + @"System State\" + fileName[fileName.Length - 1];
            }

            // The parent directory is created when missing, so File.Create can succeed.
            string filePath = new FileInfo(remoteFileName).DirectoryName;
            if (!Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);

            using (FileStream fileStream = File.Create(remoteFileName))
            {
                BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(ServiceSettingsEngine.Instance.Settings.Account, EncryptionTypeDefinition.AES256));
                while (length > 0)
                {
                    ts = Environment.TickCount;
                    // Cancellation is checked only when a process state is given; counting
                    // progress through UpdateProcessState needs one as well.
                    if (processState != null)
                    {
                        if (processState.IsCanceled)
                        {
                            if (processState.CancelReason != null)
                                throw processState.CancelReason;
                        }
                    }
                    int readBlockSize;
                    if (length > blockSizeByte)
                    {
                        readBlockSize = blockSizeByte;
                    }
                    else
                    {
                        // The last block's buffer is shrunk to the remaining length, so the output
                        // covers only real data; Read then overwrites the copied bytes.
                        readBlockSize = (int)length;
                        byte[] oldBuffer = buffer;
                        buffer = new byte[length];
                        Array.Copy(oldBuffer, 0, buffer, 0, Math.Min(oldBuffer.Length, buffer.Length));
                    }
                    inputStream.Read(buffer, 0, readBlockSize);

                    // Unlike EncryptAndWriteFileToDiskEx, encryption is skipped when the version's
                    // encryption type is None, and the plain block is written as read.
                    if (fileVersion.EncryptionType != (int)EncryptionTypeDefinition.None)
                        buffer = maxCounter == counter ? BackupCryptography.EncryptBlock(buffer, true) : BackupCryptography.EncryptBlock(buffer, false);

                    length -= readBlockSize;

                    fileStream.Write(buffer, 0, buffer.Length);
                    if (countFileSize)
                    {
                        ts = Environment.TickCount - ts;
                        UpdateProcessState(information, processState, readBlockSize, ts, subject);
                    }                    
                    counter++;
                }
            }
        }

        /// <summary>
        /// Does the same per-block accounting as the inline code in EncryptAndWriteFileToDiskEx. It
        /// adds the block to the current file and to the total sent bytes, adds its time, clears
        /// retry state and raises a progress update unless notifications are suppressed.
        /// </summary>
        private static void UpdateProcessState(BackupMemento information, BackupProcessState processState, int blockSize, long ticks, INotifier subject)
        {
            information.CurrentFileBeingProcessed.ProcessedBytes += blockSize;
            information.Ticks += ticks;
            information.FullFileSendBytes += blockSize;
            information.CurrentFileBeingProcessed.Retries = 0;
            processState.ConnectionLostTime = DateTime.MinValue;
            processState.RetryCount = 0;

            if (!information.SkipProgressNotifications)
            {
                BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, false, BackupService.ProcessType.Backup));
            }
        }

        /// <summary>
        /// Returns the folder path to store under. A path that fits comes back unchanged, minus any
        /// trailing backslash; a longer one comes back shortened. Null or empty input returns null,
        /// with all out values empty.
        /// </summary>
        private static string TruncatePath(string fullPath, BackupMemento information, 
            out string folderPathAboveTruncatedPart, out string folderToBeTruncated, out string hashedFolderName)
        {
            folderPathAboveTruncatedPart = string.Empty;
            folderToBeTruncated = string.Empty;
            hashedFolderName = string.Empty;
            if (string.IsNullOrEmpty(fullPath))
            {
                return null;
            }
            if (fullPath.EndsWith(@"\"))
            {
                fullPath = fullPath.Substring(0, fullPath.Length - 1);
            }
            // The first two characters, a drive such as E:, are replaced with ServerFileLocation
            // only to measure how long the path would be there; the returned paths keep the
            // original drive.
            var deviceNameToReplace = fullPath.Substring(0, 2);
            var fullBackupPath = fullPath.Replace(deviceNameToReplace, information.ServerFileLocation);
            if (fullBackupPath.Length > MaxPathSize)
            {
                // The cut keeps everything up to the computer-name folder. For remote MAPI backups
                // made for another machine, the MAPI computer name is searched for instead of the
                // local one.
                var computerName = Environment.MachineName;
                if (information.MAPI != null
                    && ServiceSettingsEngine.Instance.Settings.RemoteMAPI
                    && information.ForMAPI
                    && information.MAPI.ComputerName != computerName
                    && information.MAPI.ComputerName != null)
                {
                    computerName = information.MAPI.ComputerName;
                }
                // cutAfterComputerNamePart ends with the backslash after the first occurrence of
                // the computer name.
                var lastIndex = fullPath.IndexOf(computerName + @"\") + computerName.Length;
                var cutAfterComputerNamePart = fullPath.Substring(0, lastIndex + 1);

                // The last backslash at or before index MaxPathSize in the server-form path marks
                // the cut; the first folder after it is replaced by a hash, and any deeper folders
                // are kept.
                lastIndex = fullBackupPath.LastIndexOf(@"\", MaxPathSize);
                string cutOnServerPart = fullBackupPath.Substring(lastIndex + 1);
                if (cutOnServerPart.EndsWith(@"\"))
                {
                    cutOnServerPart = cutOnServerPart.Substring(0, cutOnServerPart.Length - 1);
                }
                if (cutOnServerPart.IndexOf(@"\") > 0)
                {
                    folderToBeTruncated = cutOnServerPart.Substring(0, cutOnServerPart.IndexOf(@"\"));
                    cutOnServerPart = cutOnServerPart.Substring(folderToBeTruncated.Length + 1);
                }
                else
                {
                    folderToBeTruncated = cutOnServerPart;
                }
                // Maps the server-form index back to the original path. Since the two-character
                // drive was replaced by ServerFileLocation, the index shifts by that length minus
                // 2, and one more character keeps the backslash. Example: C:\a\b with D:\srv gives
                // D:\srv\a\b; the backslash before b sits at 8, and 8 - 6 + 3 = 5 keeps C:\a\.
                folderPathAboveTruncatedPart = fullPath.Substring(0, lastIndex - information.ServerFileLocation.Length + 3);
                if (!folderPathAboveTruncatedPart.EndsWith(@"\"))
                {
                    folderPathAboveTruncatedPart = folderPathAboveTruncatedPart + @"\";
                }
                string truncatedFolderPath = folderPathAboveTruncatedPart.Replace(deviceNameToReplace, information.ServerFileLocation + @"\");

                // The hash input is the parent in server form plus the cut folder name, lowercased
                // and with doubled backslashes collapsed, so paths differing only in case get the
                // same name; int.ToString may give a leading minus sign.
                hashedFolderName = (truncatedFolderPath + folderToBeTruncated).Replace(@"\\", @"\").ToLower().GetHashCode().ToString();
                string restoredPath;
                // A cut folder that was the last segment ends the result at the hashed folder;
                // otherwise the remaining segments follow it. Everything between the computer name
                // and the cut folder is dropped from the returned path.
                if (folderToBeTruncated == cutOnServerPart)
                {
                    restoredPath = cutAfterComputerNamePart + PrefixTruncatePath + @"\" + hashedFolderName + @"\";
                }
                else
                {
                    restoredPath = cutAfterComputerNamePart + PrefixTruncatePath + @"\" + hashedFolderName + @"\" + cutOnServerPart;
                }
                return restoredPath;
            }
            return fullPath;
        }

        #endregion
    }
}
