/*
 * Downloads backed-up MAPI files from the server to local paths and rebuilds their content. Each
 * public DownloadMapiFile overload reduces its input to one FileVersion: the first by version
 * number, restore date or a specific version, the second by taking the newest, and the third by
 * receiving it directly. The FileVersion overload names the local file and either downloads it as
 * is or downloads a patch plus its source and applies the patch. The private overload transfers
 * block by block into a memory or temp-file buffer chosen by size, then unzips or copies into the
 * local file, checking for cancellation before the transfer and after each block.
 */
using GarneVio.ZipLib;
using System;
using System.IO;
using System.Threading;

using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Backuper.Patching;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.Common;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.Shared.IO;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Settings;
using GarneVio.Service.Communication;
using GarneVio.ZipLib.Common;

namespace GarneVio.Business.Backuper.Plugins.MAPI
{
    internal class MapiLoader
    {
        public MapiLoader(IBackupService backupService, ServiceSettings settings)
        {
            this.Diagnostics = DiagnosticsService.Instance;
            this.BackupStrategy = new BackupStrategyBase(backupService.Subject, backupService.ProcessState, backupService.SkipResouresCollector);
            this.Settings = settings;
        }

        protected DiagnosticsService Diagnostics
        {
            get;
            set;
        }

        private BackupStrategyBase BackupStrategy { get; set; }

        private ServiceSettings Settings { get; set;}

        /// <summary>
        /// versionNumber is 1-based: 3 selects versions[2], and fewer than 3 versions throws. A
        /// restoreDate other than DateTime.MinValue replaces it with the version
        /// SelectRestoreVersion picks, and information.SpecificVersion, when set, overrides both;
        /// information must therefore not be null here.
        /// </summary>
        public string DownloadMapiFile(string serverFolderPath, string fileName, uint versionNumber, string toLocalDirectory, string computerName, RestoreMemento information, DateTime restoreDate)
        {
            this.Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Extended, new object[] { 
                    serverFolderPath,
                    fileName,
                    versionNumber,
                    toLocalDirectory,
                    computerName
                }, Thread.CurrentThread.Name);

            FileInformation info = new FileInformation() { Path = serverFolderPath, Name = fileName };
            FileVersion[] versions = RetryProcessHelper.GetFileObject(info, computerName);

            int currentVersion = (int)versionNumber;
            if (restoreDate != DateTime.MinValue)
                currentVersion = this.BackupStrategy.SelectRestoreVersion(information, versions, restoreDate).versionNumber;

            if (information.SpecificVersion != null)
                currentVersion = information.SpecificVersion.versionNumber;

            if (versions.Length < currentVersion)
                throw new Exception(String.Format("GetFileObject failed for '{0}{1}'(version {2})", info.Path, info.Name, currentVersion));

            return this.DownloadMapiFile(info.Path, toLocalDirectory, versions[currentVersion - 1], information);
        }

        /// <summary>
        /// Takes the last entry of the version list as the newest and throws when the server holds
        /// none.
        /// </summary>
        public string DownloadMapiFile(string serverFolderPath, string fileName, string toLocalDirectory, string computerName, RestoreMemento information)
        {
            this.Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Extended, new object[] { 
                    serverFolderPath,
                    fileName,
                    toLocalDirectory,
                    computerName
                }, Thread.CurrentThread.Name);

            FileInformation info = new FileInformation() { Path = serverFolderPath, Name = fileName };
            FileVersion[] versions = RetryProcessHelper.GetFileObject(info, computerName);
            if (versions.Length == 0)
                throw new Exception(String.Format("GetFileObject failed for '{0}{1}'", info.Path, info.Name));

            string localFilePath = this.DownloadMapiFile(info.Path, toLocalDirectory, versions[versions.Length - 1], information);

            return localFilePath;
        }

        public string DownloadMapiFile(string fromServerDirectory, string toLocalDirectory, FileVersion fileInfo, RestoreMemento information)
        {
            this.Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Extended, new object[] { 
                    fromServerDirectory,
                    toLocalDirectory,
                    fileInfo
                }, Thread.CurrentThread.Name);

            string localFilePath;
            string extension = Path.GetExtension(fileInfo.fullName);
            // The local name is the server file name without its last two dot-separated parts:
            // "a.b.c.d" splits into four parts, and the loop appends only part 1, giving "a.b".
            string[] temp = Path.GetFileName(fileInfo.fullName).Split(new char[] { '.' });
            string fileName = temp[0];
            for (int i = 1; i < temp.Length - 2; i++)
            {
                fileName += "." + temp[i];
            }

            // A source file is downloaded straight to the target name; for a patch file, the patch
            // and its source version are downloaded as .PATCH and .SRC siblings. Any other
            // extension throws.
            if (extension != null && extension.Equals(BackupFileTypeConstants.SOURCE_FILE_EXT, StringComparison.OrdinalIgnoreCase))
            {
                localFilePath = String.Format("{0}{1}", toLocalDirectory, fileName);
                this.DownloadMapiFile(localFilePath, fileInfo, information);
            }
            else
                if (extension != null && extension.Equals(BackupFileTypeConstants.PATCH_FILE_EXT, StringComparison.OrdinalIgnoreCase))
                {
                    //Patch
                    string localPatchFilePath = String.Format("{0}{1}", toLocalDirectory, fileName + ".PATCH");
                    this.DownloadMapiFile(localPatchFilePath, fileInfo, information);

                    //Source
                    FileVersion sourceFileVersion = PatchingUtils.GetSourceFileVersion(fileInfo);

                    string localSrcFilePath = String.Format("{0}{1}", toLocalDirectory, fileName + ".SRC");
                    
                    this.DownloadMapiFile(localSrcFilePath, sourceFileVersion, information);
                    
                    localFilePath = String.Format("{0}{1}", toLocalDirectory, fileName);
                    using (FileStream localFile = new FileStream(localFilePath, FileMode.Create))
                    {
                        // ApplyPatch writes the rebuilt content into the newly created local file,
                        // using the source size and the client version stored with the patch.
                        PatchingUtils.ApplyPatch(ref localSrcFilePath, new PatchFile(localPatchFilePath), localFile, false, fileInfo.ClientVersion, sourceFileVersion.Size);
                    }
                }
                else
                    throw new Exception(String.Format("Unknown MAPI file type: {0}", extension));

            return localFilePath;
        }

        /// <summary>
        /// Small downloads are buffered in memory and larger ones in a temp file: with a threshold
        /// of 100 MB, a file over 104,857,600 bytes goes to disk.
        /// </summary>
        private Stream GetPstStream(long fileSize, string pstTempFileName)
        {
            if (fileSize > (Settings.ThresholdFileSystemUsageForCS_MB * 1024L * 1024L))
                return new FileStream(pstTempFileName, FileMode.Create);
            else
                return new MemoryStream();            
        }

        private void DownloadMapiFile(string localFileFullName, FileVersion fileInfo, RestoreMemento information)
        {
                // Account is required because the secret key below is derived from it.
                if (null == Settings)
                    throw new Exception("Settings is not initialized");

                if (null == Settings.Account)
                    throw new Exception("Account is not initialized");

                this.Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Extended, new object[] { 
                    localFileFullName,
                    fileInfo
                }, Thread.CurrentThread.Name);

            // A cancelled process returns before the local file is created.
            var canContinue = this.BackupStrategy.CheckProcessCanceled();
            if (!canContinue)
                return;
            using (FileStream localFile = new FileStream(localFileFullName, FileMode.Create))
                {
                    // A fresh GUID gives each download its own temp file name; the finally block
                    // deletes it whether or not the buffer used it.
                    string pstTempFileName = Settings.TempDirectoryPath + @"\" + Guid.NewGuid();

                    try
                    {
                    using (Stream pstStream = GetPstStream(fileInfo.Size, pstTempFileName))
                    {
                        // Block 0 is requested only for its blockCount and blockSize, which drive
                        // the loop over data blocks 1 through blockCount.
                        FileBlock block = CommunicationService.Service.DownloadFile(fileInfo.fullName, 0, BackupService.Instance.GetBlockSizeByte(), false, false);
                        BackupCryptography cryptor = BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(Settings.Account, (EncryptionTypeDefinition)fileInfo.EncryptionType));

                        for (int index = 1; index <= block.blockCount; index++)
                        {
                            FileBlock dataBlock = CommunicationService.Service.DownloadFile(fileInfo.fullName, index, block.blockSize, false, true);
                            // The flags mark the last block and a first block that is not also the
                            // last, so a one-block file is decrypted as a last block only.
                            dataBlock.Data = BackupCryptography.DecryptBlock(dataBlock.Data, index == block.blockCount, index == 1 && index != block.blockCount);
                            pstStream.Write(dataBlock.Data, 0, dataBlock.Data.Length);

                            var canContinueAfterBlock = this.BackupStrategy.CheckProcessCanceled();
                            // Leaving here on cancellation still disposes both streams and deletes
                            // the temp file.
                            if (!canContinueAfterBlock)
                                return;
                        }

                        // Counts buffered bytes, before decompression, and only when the restore
                        // is marked ForMAPI.
                        if (information != null && information.ForMAPI)
                            information.FullFileSendBytes += pstStream.Length;

                        if (fileInfo.Compressed == 1)
                        {
                            // The expected size is passed only for names ending in ".src";
                            // otherwise -1 is passed.
                            ZipHelper.UnzipStream64(pstStream, localFile, fileInfo.ClientVersion, fileInfo.fullName.EndsWith(".src") ? fileInfo.Size : -1);
                        }
                        else
                        {
                            // Writing left the buffer positioned at its end, so it is rewound
                            // before the copy.
                            pstStream.Seek(0, SeekOrigin.Begin);
                            GarneVio.Client.Shared.IO.Streaming.CopyStream(pstStream, localFile, BackupService.Instance.GetBlockSizeByte());
                        }
                    }
                    }
                    finally
                    {
                        FileSystemHelper.DeleteFile(pstTempFileName);
                    }
                }

        }
    }
}
