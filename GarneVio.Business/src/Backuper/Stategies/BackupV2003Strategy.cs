/*
 * Backs up a single file either to the online service or to a local backup folder, keeping
 * bandwidth, progress and skip counters in the shared BackupInformation and ProcessState. For
 * online backups it fetches the server's metadata for the file and compares it with the local one.
 * An identical file is only registered for retention. A changed file is checked against the upload
 * limit, registered as a new version, and then encrypted and streamed, incrementally against the
 * last version's checksums where possible. A file that fails the limit check is logged, counted as
 * skipped and reported as a warning. The local path registers a version in the backup folder and
 * then encrypts and writes the file there.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.CheckSum;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Transfer;
using GarneVio.Client.Shared.Text;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using Backup = GarneVio.Business.Backuper.Service.BackupService;

namespace GarneVio.Business.Backuper.Stategies{
    /// <summary>
    /// implements strategies to backup files for version 2003
    /// </summary>
    public class BackupV2003Strategy : BackupStrategyBase{
        #region Constructors and Destructors

        public BackupV2003Strategy(INotifier subject, BackupProcessState processState, ISkipResouresCollector collector)
            : base(subject, processState, collector){}

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the server created a new version and the file was sent. An
        /// unchanged or skipped file returns false.
        /// </summary>
        protected override bool DoBackupFile(CustomFileInfo file, bool isFirstTry, long originalSize, ResourceFileType resourceFileType){
            FileVersion fileVersion = null;

            // Only retries record the file in BackupedFiles, and the Contains check keeps a name
            // from being added twice.
            if (!isFirstTry && !BackupedFiles.Contains(file.FullName)){
                BackupedFiles.Add(file.FullName);
            }

            ProcessState.ResourceFileType = resourceFileType;

            FileInformation fileInfo = FormServerFileInformation(file, ProcessState.ResourceFileType);

			BackupInformation.AdjustBandwidth();

            long sent;
            // The bytes sent for the metadata request and the response length are both added to
            // the bandwidth totals.
            FileMetadata serverFileMetadata = RetryProcessHelper.GetFileMetadata(fileInfo, ComputerName, fileInfo.Path, out sent);

            BackupInformation.Bandwidth_ByteSend += sent;
            BackupInformation.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("GetFileMetadata");

            TransferFile transferFile = new TransferFile(fileInfo, serverFileMetadata);
                       
            bool incremental = BackupInformation.Incremental;
            FileMetadataInfo lastVersion = null;
            bool isFileOverLimit;

            // When the files are identical, no version is created and fileVersion stays null.
            // Setting isFileOverLimit to true keeps the later else-if from sending a skip warning
            // for this file.
            if (transferFile.AreClientAndServerFilesIdentical){
                Backup.Instance.Retention.AddItem(fileInfo, serverFileMetadata);

                isFileOverLimit = true;
                BackupInformation.NoNeedFileProcessedFiles++;
                BackupInformation.NoNeedFileProcessedBytes += file.Length;

                if (!BackupInformation.SkipProgressNotifications){
                    Backup.Instance.OnProgressUpdate(new Backup.ProgressUpdateNotificationArgs(BackupInformation, true, Backup.ProcessType.Backup));
                    Subject.Notify("backuped-unchangedfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                }
            } else{
                // A true result from VerifyUpload lets the upload go ahead. A false result takes
                // the file-too-large branch below.
                isFileOverLimit = VerifyUpload(file.Length);

                if (isFileOverLimit){
                    transferFile = new TransferFile(transferFile.LocalInfo, serverFileMetadata);
                    // An incremental transfer is only possible when the server already holds
                    // content. For example, a server source size of 0 forces a full transfer even
                    // if incremental backup is enabled.
                    incremental = incremental && transferFile.ServerInfo.Source.Size > 0;

                    if (incremental){
                        lastVersion = transferFile.LastVersion;
                    }

                    BackupInformation.AdjustBandwidth();

					long bytesSent;
                    // Registers the new version on the server with the current retention start
                    // time and value. A null result means nothing is transferred below.
                    fileVersion = CommunicationService.Service.AddVersionExWithByteInformation(out bytesSent, transferFile.LocalInfo, ComputerName, null, 0, 0, 0, 0, 1, null, Backup.Instance.Retention.ServerBackupStartTime, Backup.Instance.Retention.RetentionValue);
                    BackupInformation.Bandwidth_ByteSend += bytesSent;
					BackupInformation.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("AddVersionExWithByteInformation");
                } else{
                    EventLogWriter.WriteWarning(ResourceStrings.GetString("FILE_TOO_LARGE") + ": " + VssNameCorrector.CorrectName(file.FullName), LogAction.Backup, LogType.File);

                    BackupInformation.SkippedFileProcessedFiles++;
                    BackupInformation.SkippedFileProcessedBytes += file.Length;

                    if (!BackupInformation.SkipProgressNotifications){                        
                        Backup.Instance.OnProgressUpdate(new Backup.ProgressUpdateNotificationArgs(BackupInformation, true, Backup.ProcessType.Backup));
                    }

                    // Only a SuccessfullyCompleted status is lowered to Completed, so a skipped
                    // file marks the run as finished but not fully successful. Any other status is
                    // left as it is.
                    if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted){
                        ProcessState.Status = BackuperStateStatus.Completed;
                    }

                    Subject.Notify("backup-warning", new Entities.Logging.SkipInfo(BackupInformation.CurrentFileBeingProcessed.Fullname, typeof(CustomFileInfo), SkipGroup.VerifyUploadFailed));
                    isFileOverLimit = true;
                }
            }

            if (fileVersion != null){
                // With no last version, for example in a non-incremental run, an empty name is
                // passed on and no remote checksums are fetched.
                string lastVersionFileName = lastVersion == null
                                                 ? ""
                                                 : lastVersion.FileName;
                int blockSize = BackupService.Instance.GetBlockSizeByte();

                RemoteCheckSums remoteCheckSums = null;
                if (incremental){
                    // Checksums of the previous version's blocks, at the configured block size,
                    // let EncryptAndTransferFile send only the changed blocks.
                    remoteCheckSums = ChecksumCounter.GetRemoteCheckSums(lastVersionFileName, blockSize);
                }

            	// A fresh CustomFileInfo checks that the file still exists before it is opened. A
            	// missing file raises an IOException instead of sending an empty version.
            	var checkFile = new CustomFileInfo(file.FullName);

            	if (!checkFile.Exists){
            		throw new IOException(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_NOT_EXISTS"), checkFile.FullName));
            	}

				// The stream is read-only and is disposed once the encryption and transfer finish.
				using (var fileStream = new FileStream(checkFile.FullName, FileMode.Open, FileAccess.Read)) {
					EncryptAndTransferFile(fileStream, new FileMetadata(fileVersion), lastVersionFileName, incremental, remoteCheckSums, isFileOverLimit);
				}
                
                if (!ProcessState.ProcessInformation.SkipInitialNotifications) {
                    // Corrects the processed byte count when the backed-up file differs in size
                    // from the original. For example, with originalSize 1000 and file.Length 600,
                    // another 400 bytes are counted. A value of -1 means no original size was
                    // given.
                    if (originalSize > -1 && !BackupInformation.UseOriginalSize) {
                        ProcessState.ProcessInformation.FullFileProcessedBytes += originalSize - file.Length;
                    }
                    Subject.Notify("backuped-newfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                }
            } else if (!isFileOverLimit){
                if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted){
                    ProcessState.Status = BackuperStateStatus.Completed;
                }

                Subject.Notify("backup-warning", new Entities.Logging.SkipInfo(BackupInformation.CurrentFileBeingProcessed.Fullname, typeof(CustomFileInfo), SkipGroup.VerifyUploadFailed));
            }
            return fileVersion != null;
        }

        /// <summary>
        /// Registers a version in BackupInformation.LocalBackupLocation, then encrypts and writes
        /// the file there. Returns true only if a version was created.
        /// </summary>
        protected override bool DoBackupFileLocally(CustomFileInfo file, ResourceFileType resourceFileType){
            FileVersion fileVersion = LocalBackupService.AddVersion(BackupInformation, file, ComputerName, null, 1, 0, 0, 0, 1, Application.ProductVersion, BackupInformation.LocalBackupLocation, resourceFileType);

            if (fileVersion != null){
                var checkFile = new CustomFileInfo(file.FullName);

                if (!checkFile.Exists){
                    throw new IOException(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_NOT_EXISTS"), checkFile.FullName));
                }

                // The file is opened read-only for the encrypted write, and EncryptAndWriteFile
                // receives the process state and notifier to report progress.
                using (var fileStream = new FileStream(checkFile.FullName, FileMode.Open, FileAccess.Read)){
                    LocalBackupService.EncryptAndWriteFile(fileStream, fileVersion, ComputerName, BackupInformation, ProcessState, Subject, true);
                }
            }

            return fileVersion != null;         
        }

        #endregion
    }
}
