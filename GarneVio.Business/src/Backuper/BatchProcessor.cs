/*
 * Collects small files from a backup walk into batches, encrypts them and uploads each batch to
 * the server in one call, while larger or changed files go out through a backuper or a patching
 * strategy. ProcessFolderForBatch walks a folder tree, asks the server for each folder's file
 * metadata and passes every visible, unfiltered file to ProcessServerFilesForBatch or
 * ProcessFileForBatch. Those methods add files to the shared BackupBatch, whose UploadBatchAction
 * is wired to the parameterless UploadBatch, so SetBackupMemento must be called before files are
 * added. UploadBatchThreadSafe turns each batch file into a 13-slot item with PrepareBatchFile and
 * sends the items. It classifies failures with ProcessBackupBatchException, retrying, skipping or
 * aborting while it updates the shared ProcessState. Server answers are handled by
 * ProcessBatchResult, which can queue quota-rejected files again with a higher retry count.
 */
namespace GarneVio.Business.Backuper
{
	#region Namespaces

	using static GarneVio.Business.Backuper.Service.BackupService;
	using GarneVio.Interfaces;
	using GarneVio.Business.Helpers.Implementation;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
	using System.Web.Services.Protocols;
	using System.Windows.Forms;

	using GarneVio.Business.Helpers;
	using GarneVio.Entities.Filtering;
	using GarneVio.Entities.Settings;
	using GarneVio.KnownObjects.Framework;
	using GarneVio.Business.Backuper.Common;
	using GarneVio.Business.Backuper.Cryptor;
	using GarneVio.Business.Backuper.Service;
	using GarneVio.Business.Backuper.Stategies;
	using GarneVio.Business.Backuper.Transfer;
	using GarneVio.Business.Backuper.Versioning;
	using GarneVio.Business.Common;
	using GarneVio.Business.Scheduler;
	using GarneVio.GarneVioWebService.GarneVioServiceReference;
	using GarneVio.Client.Shared.Text;
	using GarneVio.Client.Shared.IO;
	using GarneVio.Diagnostics.Interfaces;
	using GarneVio.DomainObjects.Filters;
	using GarneVio.Entities;
	using GarneVio.Entities.Logging;
	using GarneVio.Entities.Logging.Groups;
	using GarneVio.KnownObjects;
	using GarneVio.Logging;
	using GarneVio.Plugins.MAPI;
	using GarneVio.Resources;
	using GarneVio.Service.Communication;
	using GarneVio.Business.Backuper.BackupEntities;
	using Alphaleonis.Win32.Filesystem;
	using FileAttributes = System.IO.FileAttributes;
	using GarneVio.Business.Backuper.ReparsePoints;
	using System.Collections.Concurrent;
	using GarneVio.Business.Backuper.ProducerConsumer;

	#endregion

	/// <summary>
	/// Class BatchProcessor
	/// </summary>
	public class BatchProcessor : IDisposable
	{
		#region Implementation

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BatchProcessor"/> class.
		/// </summary>
		public BatchProcessor(IBackupService backupService) 
		{
			// Diagnostics is set first because InitializeBatch, called at the end of the
			// constructor, reports through it.
			Diagnostics = DiagnosticsService.Instance;	

			// Subject and ProcessState come from the backup service, so notifications and status
			// changes made here are seen by that service and by anything else that reads its
			// state.
			Subject = backupService.Subject;
			ProcessState = backupService.ProcessState;
			BackupStrategyFactory = new BackupStrategyFactory(Subject, ProcessState);

			// Creates the BackupBatch and connects its UploadBatchAction to UploadBatch(), so the
			// batch can start uploads on its own once it is fed.
			InitializeBatch();


		}
		#endregion Constructors

		/// <summary>
		/// Files smaller than this size (in bytes) are included in the batch file.
		/// </summary>
		public const int ZipFileMinSize = 80 * 1024;

		/// <summary>
		/// Batch files larger than this size (in bytes) are sent separately.
		/// </summary>
		public const int BatchFileMaxSize = 300 * 1024;

		/// <summary>
		/// The maximum number of batch files in a block.
		/// </summary>
		public const int BatchFilesInBlockMaxCount = 63;

		/// <summary>
		/// The max size of batch (in bytes).
		/// </summary>
		public static int BatchBlockMaxSize = 7 * 1024 * 1024;

		#region Fields		
		/// <summary>
		/// Copy of the caller's filter list made in SetFilters; stays null until then, and
		/// IsItemFiltered treats null or empty as no filtering.
		/// </summary>
		private IList<FilterItem> filters;

		/// <summary>
		/// Current backup operation record. Holds data like files backuped, skipped etc.
		/// </summary>
		private BackupMemento backupMementoInfo;

		/// <summary>
		/// Data for one batch.
		/// Manages and stores information about files for batch processing.
		/// </summary>
		private BackupBatch batch;
		#endregion Fields

		/// <summary>
		/// Gets or sets the Diagnostics Service instance.
		/// </summary>
		/// <value>Diagnostics Service instance.</value>
		protected DiagnosticsService Diagnostics { get; set; }

		/// <summary>
		/// Receives the string-keyed notifications sent here, such as "backup-warning",
		/// "backuped-newfile" and "backuped-unchangedfile".
		/// </summary>
		private INotifier Subject { get; set; }

		/// <summary>
		/// Shared status of the backup run. Skips and failures lower SuccessfullyCompleted to
		/// Completed, an abort sets Failed and Canceled, and RetryCount drives the retry limits.
		/// </summary>
		private BackupProcessState ProcessState { get; set; }

		/// <summary>
		/// Supplies the PatchingBackupStrategy for files too large for a batch, and the strategy
		/// whose CheckProcessCanceled gates batch-triggered uploads.
		/// </summary>
		private BackupStrategyFactory BackupStrategyFactory { get; set; }

		#region Public functions.

		/// <summary>
		/// Initialize batch.
		/// </summary>
		public void InitializeBatch()
		{			
			// Logs the calling thread's name, since batches are filled and uploaded from more than
			// one thread.
			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{string.Empty}, "Thread name: " + Thread.CurrentThread.Name);
			// Create a new batch or reset the existing one.
			if (batch == null)
			{
				// Create the batch.
				batch = new BackupBatch(BatchFilesInBlockMaxCount, BatchBlockMaxSize, BatchFileMaxSize);
				// Subscribed only when the batch is first created; the Reset path keeps the same
				// instance, so repeated calls do not add the handler twice.
				batch.UploadBatchAction += this.UploadBatch;
			}
			else
			{
				// Reuses the existing batch instead of replacing it, keeping the UploadBatchAction
				// subscription.
				batch.Reset();
			}

		}

		/// <summary>
		/// Resets the maximum size of a batch block.
		/// </summary>
		/// <param name="blockSize">The new block size (in bytes).</param>
		public void ResetBatchBlockMaxSize(int blockSize)
		{			
			// Changes only the current batch instance; the static BatchBlockMaxSize stays as it is
			// and is used again only if a new batch is created.
			batch.MaximumBatchSize = blockSize;
		}
		/// <summary>
		/// Sets the BackupMemento.
		/// </summary>
		public void SetBackupMemento(BackupMemento information)
		{																   
			// The parameterless UploadBatch uploads only while this memento is non-null, so
			// uploads started by the batch do nothing until it is set.
			backupMementoInfo = information;
		}
		#region VerifyUpload
		private bool VerifyUpload(long oldSize, long newSize)
		{
			#pragma warning disable 612,618
			if (Common.BackupHelper.CompareVersions(Singleton<ServerService>.Instance.Version.ToString(), new[] { 3, 10, 2, 0 }) < 0)
			{
				return CommunicationService.Service.VerifyUpload(oldSize, newSize);
			}
			else
			{
				#pragma warning restore 612,618
				long usedSizeCurrentUserFromDomain;
				var result = CommunicationService.Service.VerifyUploadEx(out usedSizeCurrentUserFromDomain, oldSize, newSize);

				// A value of -1 or lower means no used size was returned, so the account-size
				// notification is sent only for values of 0 or more.
				if (usedSizeCurrentUserFromDomain > -1)
				{
					this.Subject.Notify("new-account-usedsize", usedSizeCurrentUserFromDomain);
				}

				return result;
			}			
		}
		#endregion

		/// <summary>
		/// Sets the filters.
		/// </summary>
		/// <param name="filterList">The filter list.</param>
		public void SetFilters(IList<FilterItem> filterList)
		{
			// Copies the list so later changes to the caller's list do not affect filtering in a
			// run that is already going.
			this.filters = new List<FilterItem>(filterList);			
		}		
		/// <summary>
		/// Determines whether the item is filtered.
		/// </summary>
		/// <param name="directoryInfo">The directory.</param>
		/// <returns>
		/// <c>true</c> if [is item filtered] [the specified directory]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsItemFiltered(CustomDirectoryInfo directoryInfo)
		{
			bool result = false;

			string originalPath = directoryInfo.OriginalPath;

			// Anything under the service's temporary directory is never filtered, so staged files
			// such as MAPI exports are always backed up.
			if (!originalPath.StartsWith(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectory))
			{
				// A junction is judged by its target path, so filters match where the junction
				// points and not the link's own location.
				string originalTarget = JunctionPoint.IsJunction(originalPath) ? JunctionPoint.GetTarget(originalPath) : originalPath;


				// An empty target means the junction could not be resolved. The folder is reported
				// as access-not-authorized and treated as filtered so it is skipped.
				if (string.IsNullOrEmpty(originalTarget))
				{
					Subject.Notify("backup-warning", new SkipInfo(originalPath, typeof(CustomDirectoryInfo), SkipGroup.AccessNotAuthorized));

					result = true;
				}
				else
				{
					// With no filters set, every folder that reaches this point passes and the
					// result stays false.
					if (this.filters != null && this.filters.Count > 0)
					{
						result = FilterProcessor.MatchFolderPattern(this.filters, originalTarget);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Processes the file for batch.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <param name="information">The information.</param>
		/// <param name="backupedFile">The backuped file.</param>
		/// <param name="versions">The versions.</param>		
		public void ProcessFileForBatch(CustomFileInfo file, BackupMemento information, FileInformation backupedFile, FileMetadata versions)
		{
			// Plugin-supplied files (PluginData set) skip the directory filter, because their
			// Directory is not a real folder to match.
			if (file.PluginData == null && this.IsItemFiltered(file.Directory))
			{
				return;
			}

			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{file, information, backupedFile, versions}, "Thread name: " + Thread.CurrentThread.Name);
			TransferFile transferInfo = new TransferFile(backupedFile, versions);
			BackupFileStoreType storeType = BackupFileStoreType.Normal;

			bool sendFile = false;
			bool backupFile = true;

			// A server copy with a Source is compared with the local file; identical files are not
			// uploaded and are only registered for retention.
			if (versions != null && versions.Source != null)
			{					
				if (transferInfo.AreClientAndServerFilesIdentical)
				{
					// no need to process this file.
					// only add the file to the retension update algorithm
					backupFile = false;
					// Registering the unchanged file lets the retention update include it even
					// though no data is sent.
					BackupService.Instance.Retention.AddItem(backupedFile, versions);						
				}
				else
				{
					sendFile = true;
					storeType = BackupFileStoreType.Source;
				}					

			}
			else
			{
				// With no server metadata, or no Source in it, the whole file is sent as a new
				// source.
				sendFile = true;
				storeType = BackupFileStoreType.Source;
			}
			// send the file as a source or a patch
			if (!backupFile)
			{
				// Unchanged files are counted in the no-need totals, so progress still reaches
				// 100% of the scanned bytes.
				information.NoNeedFileProcessedFiles++;
				information.NoNeedFileProcessedBytes += file.Length;

				if (!information.SkipProgressNotifications)
				{
					// Progress and the unchanged-file notice are suppressed together when
					// SkipProgressNotifications is set; the counters above are updated in both
					// cases.
					BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));						

					// notify client should be updated
					Subject.Notify("backuped-unchangedfile", file.FullName);					
				}
			}
			else
			{
				if (sendFile)
				{							
					switch (storeType)
					{
						case BackupFileStoreType.Source:								
							// Adds the whole file to the shared batch with zero retries; upload
							// happens later through the batch's UploadBatchAction or an explicit
							// UploadBatch call.
							batch.AddFileToBatch(file, 0, null);														
							break;
						case BackupFileStoreType.Patch:							
							PatchingBackupStrategy patchStrategy = (PatchingBackupStrategy)BackupStrategyFactory.GetBackupStrategy(file);
							patchStrategy.SendPatchFile(file, transferInfo, null, information, false, backupedFile, versions, ResourceFileType.LocalFile);
							break;
					}					

				}
				else
				{						
					// File size too big.
					EventLogWriter.WriteWarning(ResourceStrings.GetString("FILE_TOO_LARGE") + ": " + VssNameCorrector.CorrectName(file.FullName), LogAction.Backup, LogType.Application);						
					information.SkippedFileProcessedFiles++;
					information.SkippedFileProcessedBytes += file.Length;

					if (!information.SkipProgressNotifications)
					{
						BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));
					}							
					if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
					{
						ProcessState.Status = BackuperStateStatus.Completed;
					}
					Subject.Notify("backup-warning", new SkipInfo(file.FullName, typeof(CustomFileInfo), SkipGroup.VerifyUploadFailed));						
				}
			}
		}
		/// <summary>
		/// Processes the file for batch.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <param name="information">The information.</param>		
		/// <param name="versions">The versions.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
		public void ProcessFileForBatch(CustomFileInfo file, BackupMemento information,  FileMetadata versions)
		{
			// Builds the FileInformation from the local file only, without asking the server, and
			// uses the versions the caller passes in.
			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{file, information, versions}, "Thread name: " + Thread.CurrentThread.Name);

			FileInformation backupedFile = new FileInformation();

			backupedFile.Name = file.Name;
			// The server path is derived from OriginalPath, so a file read through a snapshot or
			// temporary location is still stored under its real path.
			backupedFile.Path = BackupPathController.GetFileServerPath(file.OriginalPath);

			if (file.Exists)
			{
				backupedFile.Size = file.Length;
				backupedFile.dateChanged = file.LastWriteTimeUtc;
				backupedFile.dateCreated = file.CreationTimeUtc;
			}
			else
			{
				// A file that no longer exists is sent with Size -1 and the current UTC time as
				// both dates, so the record is complete even without a source.
				backupedFile.Size = -1;
				backupedFile.dateChanged = DateTime.Now.ToUniversalTime();
				backupedFile.dateCreated = DateTime.Now.ToUniversalTime();
			}								

			ProcessFileForBatch(file, information, backupedFile, versions);
		}

		/// <summary>
		/// Processes the file for batch.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <param name="information">The information.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
		public void ProcessFileForBatch(CustomFileInfo file, BackupMemento information)
		{
			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{file, information}, "Thread name: " + Thread.CurrentThread.Name);

			// get the file information
			FileInformation backupedFile = BatchHelper.GetFileInformation(file, information);
			// Bandwidth is adjusted before the metadata request so that request is covered by the
			// current limits.
			information.AdjustBandwidth();

			if (information.ForMAPI)
			{				
				// MAPI files are stored under the temporary directory path with the drive colon
				// replaced; for example "C:\Temp" becomes "C_Root\Temp" before GetPathForServer
				// combines it with the file path.
				backupedFile.Path = MAPIHelper.GetPathForServer(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath.Replace(":\\", "_Root\\"), backupedFile.Path);
			}

			long bytes;
			// Asks the server, with retries, for this file's stored versions; the bytes sent are
			// returned through the out parameter.
			var versions = RetryProcessHelper.GetFileMetadata(backupedFile, ProcessState.ComputerName, backupedFile.Path, out bytes);					
			information.Bandwidth_ByteSend += bytes;
			// The received size is read back from the communication service by method name, so it
			// has to match the call just made.
			information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("GetFileMetadata");

			this.ProcessFileForBatch(file, information, backupedFile, versions);
		}

		/// <summary>
		/// Processes the files for batch.
		/// </summary>
		/// <param name="folder">The folder.</param>
		/// <param name="information">The information.</param>
		/// <param name="serverFiles">The server files.</param>
		/// <param name="filterType">Type of the filter.</param>
		/// <param name="showHiddenFiles">if set to <c>true</c> [show hidden files].</param>
		/// <param name="backuper">The backuper.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
		public void ProcessServerFilesForBatch(CustomDirectoryInfo folder, BackupMemento information, FileMetadata[] serverFiles, DataFilterType filterType, bool showHiddenFiles, IBackuper backuper)
		{
			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{folder, information, serverFiles, filterType, this.filters, showHiddenFiles}, "Thread name: " + Thread.CurrentThread.Name);

			// Mask of the attributes that count as hidden for this run; a file is processed only
			// when none of those bits are set.
			FileAttributes hiddenResources = BackupHelper.GetHiddenResources(showHiddenFiles);

			// Server path of the folder, used below to build the retention key for unchanged
			// files.
			string folderPath = BackupPathController.GetFolderServerPath(folder.OriginalPath);

			// loop through each files and compare with the remote file
			// and send the patch or the source
			foreach (CustomFileInfo file in folder.GetFiles())
			{
				// if either hidden or is excluded
				if (((file.Attributes & hiddenResources) == 0) && FilterProcessor.MatchFilter(filterType, this.filters, file.OriginalPath))
				{
					// Finds the server record by file name only, within the metadata already
					// fetched for this folder.
					FileMetadata remoteVersion = BatchHelper.GetRemoteFile(serverFiles, file.Name);
					bool backupFile = true;
					// Routing by size and server state: a new 100 KB file goes into the batch, a
					// new 500 KB file goes to the backuper, a changed 100 KB file is re-added to
					// the batch whole, and a changed 500 KB file is sent as a patch.
					if (file.Length <= BatchFileMaxSize && remoteVersion == null)
					{
						// file is small enought to be included in batch file
						try
						{
							batch.AddFileToBatch(file);
						}
						catch (UserCancelException ex)
						{
							// A user cancel is recorded as an abort and rethrown, so
							// ProcessFolderForBatch's UserCancelException handler stops the walk.
							ProcessExceptionActionAbortBackup(ex, information);
							throw;
						}
						catch (Exception ex)
						{
							// Any other failure while adding is only logged; the file is left out
							// and the loop goes on with the next file.
							LoggerService.LogWarning(string.Format("Adding new file to batch failed. {0}", ex.Message), ex);
						}
					}
					else
					{
						// A large new file is handed to the backuper, which sends it outside the
						// batch.
						if (remoteVersion == null)
						{
							// we have to send a source file                                
							backuper.BackupFile(file, information, true);
						}
						else
						{
							// we have to send a patch.
							BackupFileStoreType storeType = BackupFileStoreType.Normal;
							// AreFilesIdentical compares the server's metadata with the local file
							// to decide whether anything needs sending.
							if (TransferFile.AreFilesIdentical(remoteVersion, file))
							{
								// no need to process this file.
								// only add the file to the retention update algorithm
								backupFile = false;
								try
								{
									// The retention key is the computer name, a backslash and the
									// folder's server path; a failure here is logged and does not
									// stop the folder.
									BackupService.Instance.Retention.AddItem(BackupService.Instance.ComputerName + "\\" + folderPath, remoteVersion);									
								}
								catch (Exception ex)
								{
									LoggerService.LogWarning(string.Format("Adding unchanged file to retention update algorithm failed. {0}", ex.Message), ex); 
								}
							}
							else
							{
								storeType = BackupFileStoreType.Patch;
							}								

							if (!backupFile)
							{
								information.NoNeedFileProcessedFiles++;
								information.NoNeedFileProcessedBytes += file.Length;
								if (!information.SkipProgressNotifications)
								{
									BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));						

									Subject.Notify("backuped-unchangedfile", file.FullName);
								}
							}
							else
							{
								// Changed files within BatchFileMaxSize go back into the batch as
								// full copies rather than patches.
								if (file.Length <= BatchFileMaxSize)
								{
									batch.AddFileToBatch(file);									
								}
								else
								{
									// Large changed files use the patching strategy that
									// BackupStrategyFactory returns for this file, cast to
									// PatchingBackupStrategy.
									PatchingBackupStrategy mapiPatching = (PatchingBackupStrategy)BackupStrategyFactory.GetBackupStrategy(file);

									try
									{
										// Metadata is fetched again from the server for this file,
										// so the patch is built against its current server state
										// and not only the folder listing.
										FileInformation fileInformation = BatchHelper.GetFileInformation(file, information);
										long bytes;
										var fileMetadata = RetryProcessHelper.GetFileMetadata(fileInformation, BackupService.Instance.MachineName, fileInformation.Path, out bytes);
										TransferFile transferInfo = new TransferFile(fileInformation, fileMetadata);										
										
										switch (storeType)
										{
											case BackupFileStoreType.Patch:                                        
												mapiPatching.SendPatchFile(file, transferInfo, null, information, false, fileInformation, fileMetadata, ResourceFileType.LocalFile);
												break;
											case BackupFileStoreType.Source:
												mapiPatching.SendSourceFile(file, transferInfo, transferInfo.ServerInfo, information, ResourceFileType.LocalFile);
												Subject.Notify("backuped-newfile", file.FullName);
												break;
										}
									}
									catch (Exception ex)
									{
										Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{string.Empty}, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);										
										
										// Failures while sending the patch are passed to the
										// strategy's ProcessException along with the file size,
										// and the loop goes on.
										mapiPatching.ProcessException(ex, file, file.Length.ToString(CultureInfo.InvariantCulture), information, ResourceFileType.LocalFile);
									}
								}
							}

						}							
					}								
				}
			}
		}

		/// <summary>
		/// Processes the folder for batch.
		/// </summary>
		/// <param name="folder">The parent folder.</param>
		/// <param name="information">The information.</param>
		/// <param name="filterType">Type of the filter.</param>
		/// <param name="showHiddenFiles">if set to <c>true</c> [show hidden files].</param>
		/// <param name="backuper">The backuper.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
		public bool ProcessFolderForBatch(CustomDirectoryInfo folder, BackupMemento information, DataFilterType filterType, bool showHiddenFiles, IBackuper backuper)
		{
			bool successfulyProcessedFolder = false;

			// Filtered folders return false without logging or visiting any children.
			if (IsItemFiltered(folder))
			{
				return false;
			}

			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{folder, information, filterType, this.filters, showHiddenFiles}, "Thread name: " + Thread.CurrentThread.Name);
			FileMetadata[] serverFiles = null;
			try
			{

				// if it is a junction and we do not want to backup junctions return.
				if (folder.IsJunction && !Singleton<ServiceSettingsEngine>.Instance.Settings.DoJunctionsBackup)
				{					
					// Junctions are skipped with a warning when junction backup is turned off in
					// the settings.
					BackupService.Instance.Subject.Notify("backup-warning", new SkipInfo(folder.OriginalPath, typeof(CustomDirectoryInfo), SkipGroup.Junctions));
					return false;
				}

				// A folder already seen in this run is treated as a junction loop and skipped,
				// which stops endless recursion.
				if (BackupService.Instance.LoopDetector.IsResourceProcessed(folder.FullName))
				{
					// Infinite loop around junction points was detected
					BackupHelper.AddLoopDetectedMessage(folder);
					return false;
				}


				// verify if the resource exists.
				if (!BackupHelper.VerifyResource(Subject, ProcessState, folder, ref information.SkipNonExistentResources, "FOLDER_RESOURCE"))
				{
					// VerifyResource reports a missing folder itself and can update
					// SkipNonExistentResources by reference; the folder is then skipped.
					return false;
				}

				#region Get folder content from the server.
				// getContentFromClient stays true only if the server listing is unavailable and
				// the folder has no files and no subfolders; isContentTooBig records that the
				// listing failed.
				bool getContentFromClient = true;
				bool isContentTooBig = false;

				try
				{						
					// Bandwidth is adjusted before asking the server for the folder's metadata.
					information.AdjustBandwidth();

					string serverPath = BackupPathController.GetFolderServerPath(folder.OriginalPath);

					long bytes;
					// The listing is also stored in PatchingBackupStrategy through
					// SetFileMetadata, keyed by path and machine, so later patch sends can use it.
					serverFiles = RetryProcessHelper.GetFolderFilesMetadata(BackupService.Instance.MachineName, serverPath, out bytes);
                    PatchingBackupStrategy.SetFileMetadata(serverFiles, serverPath, BackupService.Instance.MachineName);
					information.Bandwidth_ByteSend += bytes;
					information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("GetFolderFilesMetadata");
				}
				catch (Exception ex)
				{
					Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{folder, information, filterType, this.filters, showHiddenFiles}, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
					// Any failure to get the listing is taken to mean the content is too big.
					// serverFiles stays null, so files are read from the client and each one goes
					// to the backuper.
					isContentTooBig = true;
				}
				#endregion

				// A listing, even an empty array, sends the files through the server-aware path
				// and keeps the empty-folder creation below from running.
				if (serverFiles != null)
				{
					getContentFromClient = false;
					ProcessServerFilesForBatch(folder, information, serverFiles, filterType, showHiddenFiles, backuper);
				}
				else
				{						
					// loop through each file
					foreach (CustomFileInfo file in folder.GetFiles())
					{
						// Any file, even a hidden or excluded one, shows the folder is not empty.
						getContentFromClient = false;

						FileAttributes hiddenResources = BackupHelper.GetHiddenResources(showHiddenFiles);

						// Check if is hidden or is excluded
						if (((file.Attributes & hiddenResources) == 0) && FilterProcessor.MatchFilter(filterType, this.filters, file.OriginalPath))
						{									
							// Files over BatchFileMaxSize, or every file when the listing failed,
							// go to the backuper. The others go to the three-argument
							// ProcessFileForBatch with no versions, so they are added to the batch
							// as new sources.
							if (file.Length > BatchFileMaxSize || isContentTooBig)
							{
								// big file is sent separately
                                backuper.BackupFile(file, information, true);
							}
							else
							{
								// send new file as a source
								ProcessFileForBatch(file, information, (FileMetadata)null);
							}
						}
					}
				}

				// loop through folders and process content recursively
				foreach (CustomDirectoryInfo subFolder in folder.GetDirectories())
				{
					// Cancellation is checked only between subfolders; a subfolder that is already
					// running finishes its own files first.
					if (ProcessState.Canceled)
					{
						break;
					}
					getContentFromClient = false;

					// The subfolder's result is not used, so a failed subfolder does not mark this
					// folder as failed.
					ProcessFolderForBatch(subFolder, information, filterType, showHiddenFiles, backuper);							
				}

				// Explicitly creates the folder on the server only when no listing was fetched and
				// the folder had neither files nor subfolders.
				if (getContentFromClient)
				{
					// the folder is empty, so an "create folder" command is needed.
					RetryProcessHelper.CreateFolder(folder.Name, BackupPathController.GetFolderServerPath(folder.OriginalPath), BackupService.Instance.MachineName);						
				}

				// Reached only when the whole body, including recursion, finishes without an
				// exception.
				successfulyProcessedFolder = true;
			}
			catch (UnauthorizedAccessException ex)
			{
				Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{folder, information, filterType, this.filters, showHiddenFiles}, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
				// Access denied is reported as a missing resource, and the method returns false.
				Subject.Notify("resource_not_exixt", ex.Message);
			}			
			catch (UserCancelException)
			{				
			}
			catch (Exception ex)
			{				
				// Other errors become a skip warning whose path is the folder followed by the
				// exception's "LongName" data entry, or by nothing when that entry is absent.
				Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{folder.ToString(), information, filterType, this.filters, showHiddenFiles}, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
				string path = string.Format("{0}\\{1}", folder.OriginalPath, ex.Data["LongName"] ?? string.Empty);
				Subject.Notify("backup-warning", new SkipInfo(path, folder.GetType(), ex.Message, SkipGroup.IoException));
			}

			return successfulyProcessedFolder;
		}

		/// <summary>
		/// Uploads the batch.
		/// </summary>
		private void UploadBatch()
		{									
			// An empty CustomFileInfo is enough to get a strategy whose CheckProcessCanceled can
			// be asked; the upload goes ahead only when that call returns true.
			IBackupStrategy backupStrategy =	BackupStrategyFactory.GetBackupStrategy(new CustomFileInfo());
			
			if(!backupStrategy.CheckProcessCanceled())
			{
				return;
			}

			// Batch-triggered uploads need the memento from SetBackupMemento; without it this
			// handler returns and the files stay queued.
			if (backupMementoInfo != null)
			{				
				this.UploadBatch(backupMementoInfo, null);
			}
		}

		private string GetPluginPath(CustomFileInfo customFileInfo)
		{
			// Example: directory "C:\Data" becomes "C_Root\Data", and for a plugin with prefix "P"
			// the result is "P" plus the separator plus "C_Root\Data".
			var pluginPath = customFileInfo.DirectoryName.Replace(":\\", "_Root\\");
			if (customFileInfo.PluginData != null)
			{
				pluginPath = customFileInfo.PluginData.PluginPrefix + Path.DirectorySeparatorChar + pluginPath;
			}
			return pluginPath;
		}

		/// <summary>
		/// Synchronous wrapper around UploadBatch.
		/// </summary>
		/// <param name="information">The information.</param>
		/// <param name="currentBatch">The current batch.</param>
		public void UploadBatch(BackupMemento information, BackupBatchFile[] currentBatch = null)
		{
			bool gotLock = false;
			try
			{
				// Uploads are serialised on ProducerConsumerUploader.Locker. Monitor is reentrant,
				// so the retry path, which calls back into this method on the same thread, can
				// take the lock again.
				Monitor.Enter(ProducerConsumerUploader.Locker, ref gotLock);
				UploadBatchThreadSafe(information, currentBatch);
			}
			finally
			{
				// gotLock is set only if Enter acquired the lock, so Exit is never called for a
				// lock this thread does not hold.
				if (gotLock)
				{
					Monitor.Exit(ProducerConsumerUploader.Locker);
				}
			}
		}

		/// <summary>
		/// Uploads the batch.
		/// </summary>
		/// <param name="information">The information.</param>
		/// <param name="currentBatch">The current batch.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
		public void UploadBatchThreadSafe(BackupMemento information, BackupBatchFile[] currentBatch)
		{			
			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[] { information, currentBatch }, "Thread name: " + Thread.CurrentThread.Name);
			// step tracks how far the upload got, so the outer catch can log where an exception
			// was thrown.
			int step = 0;
			try
			{
				step = 1;
				Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[] { information, currentBatch }, "Thread name: " + Thread.CurrentThread.Name);
				step = 2;
				BackupBatchFile[] batchFiles;
				bool retryBatch = false;
				// With no array given, files come from the shared batch and the loop keeps
				// draining it; a given array is a retry and is uploaded once with retryBatch set.
				if (currentBatch == null)
				{
					step = 3;
					batchFiles = this.batch.GetBatchFiles();
				}
				else
				{
					step = 4;
					batchFiles = currentBatch;
					retryBatch = true;
				}
				step = 5;
				int batchFilesCount = batchFiles.Length;
				step = 6;
				// Each pass uploads one set of batch files; the loop ends when the batch returns
				// none, the process is cancelled, or a retry pass finishes.
				while (batchFilesCount > 0)
				{
					step = 7;
					long uploadSize = 0;	
					int start = Environment.TickCount;
					int processedCount = 0;
					step = 8;
					// Cancellation ends the loop before any file is read; files already taken from
					// the batch are not uploaded.
					if (this.ProcessState.IsCanceled)
					{
						break;
					}

					// Holds one prepared item per batch file, with null where PrepareBatchFile
					// failed and already counted the file as skipped.
					object[] preparedBatches = new object[batchFilesCount];
					step = 9;
					#region Prepare Batch Data

					int notAddedFiles = 0;
					for (int i = 0; i < batchFilesCount; i++)
					{
						step = 10;
						BackupBatchFile batchFile = batchFiles[i];
						step = 11;
						// Reads, encrypts and checksums the file. A null result means it failed,
						// was counted as skipped and was reported.
						object[] preparedBatch = PrepareBatchFile(information, batchFile, retryBatch);
						step = 12;
						if (preparedBatch == null)
						{
							step = 13;
							notAddedFiles++;
						}
						else
						{
							step = 14;
							try
							{
								FileInformation fi = ((FileInformation)preparedBatch[0]);
								// The stored path is changed to its friendly name; plugin files
								// then replace it with their plugin path. Errors here are only
								// logged and the item is still sent.
								fi.Path = VssNameCorrector.GetFriendlyName(fi.Path);

								if (batchFile.File.PluginData != null)
								{
									fi.Path = this.GetPluginPath(batchFile.File);
								}
							}
							catch (Exception ex)
							{
								step = 15;
								LoggerService.LogWarning(ex.Message, ex);
							}
						}

						step = 16;
						// MAPI items get the temporary directory path without the drive rewrite
						// used in the single-file path above.
						if (information.ForMAPI && preparedBatch != null)
						{
							step = 17;
							FileInformation fi = ((FileInformation)preparedBatch[0]);
							fi.Path = MAPIHelper.GetPathForServer(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath, fi.Path);
						}
						step = 18;
						preparedBatches[i] = preparedBatch;
					}
					step = 19;

					#endregion

					// Example: 10 files with 2 failed preparations give an array of 8, filled in
					// order below.
					int addedFiles = batchFilesCount - notAddedFiles;

					step = 20;
					object[] batchFileList = new object[addedFiles];
					step = 21;
					for (int i = 0; i < batchFilesCount; i++)
					{
						step = 22;
						if (preparedBatches[i] == null)
						{
							continue;
						}
						step = 23;
						// uploadSize is the sum of the FileInformation sizes of the prepared
						// items, used for the server's quota check.
						uploadSize += ((FileInformation)((object[])preparedBatches[i])[0]).Size;
						batchFileList[processedCount] = preparedBatches[i];
						processedCount++;
					}
					step = 24;
					BatchFileResult[] results = null;
					try
					{
						step = 25;
						// A pass where every preparation failed sends nothing, and results stay
						// null.
						if (addedFiles > 0)
						{
							if (!information.SkipProgressNotifications)
							{
								BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.BackupBatch));
							}

							// The server must accept the added size (old size 0) before any data
							// is sent.
							if (this.VerifyUpload(0, uploadSize))
							{
								information.AdjustBandwidth();
								long bytes;
								try
								{
									// Converts the object arrays into BatchFileItem objects and
									// uploads them with the current task's retention value and the
									// run's server start time.
									var fileList = ConvertArrayToBatchFileItem(batchFileList).ToArray();
									results = CommunicationService.Service.UploadBatchWithRetentionValueEx(out bytes, fileList, retryBatch, Singleton<SchedulerService>.Instance.CurrentTask.RetentionValue, information.ServerBackupStartTime);																								
								}
								catch (Exception ex)
								{
									string fileList = string.Empty;
									for (int ii = 0; ii < batchFileList.Length; ii++)
									{
										var fi = ((FileInformation)((object[])batchFileList[ii])[0]);
										fileList += fi.Name + "|" + fi.Path + ", ";
									}

									var logMessage = "Error while executing UploadBatchWithRetentionValue == fileList: {0} retryBatch: {1} RetentionValue: {2} ServerBackupStartTime: {3}";
									var formattedMessage = string.Format(
										CultureInfo.InvariantCulture,
										logMessage,
										fileList,
										retryBatch,
										Singleton<SchedulerService>.Instance.CurrentTask.RetentionValue,
										information.ServerBackupStartTime.ToLongDateString());

									LoggerService.LogWarning(formattedMessage, ex);
									// The failed file list and parameters are logged, then the
									// exception is rethrown to the handler below, which decides
									// whether to retry.
									throw;
								}

								// get counts of sent bytes and received bytes
								information.Bandwidth_ByteSend += bytes;
								information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("UploadBatchWithRetentionValueEx");
							}
							else
							{										
								string message = string.Empty;
								// Names are joined with ", " and no trailing separator; for files
								// a, b and c the loop writes "a, b, " and the next step adds "c".
								for (int ii = 0; ii < processedCount - 1; ii++)
								{
									message += ((FileInformation)((object[])batchFileList[ii])[0]).Name + ", ";
								}
								if (processedCount > 0)
								{
									message += ((FileInformation)((object[])batchFileList[processedCount - 1])[0]).Name;
								}
								EventLogWriter.WriteWarning(ResourceStrings.GetString("BATCH_TOO_LARGE") + "\r\n" + message, LogAction.Backup, LogType.Application);
								if (!information.SkipProgressNotifications)
								{
									// When the size is refused, the whole set is counted as
									// skipped, but only when progress notifications are on.
									information.SkippedFileProcessedFiles += processedCount;
									information.SkippedFileProcessedBytes += uploadSize;
									BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));
								}

								if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
								{
									ProcessState.Status = BackuperStateStatus.Completed;
								}
								// Each refused file gets its own verify-upload-failed warning.
								for (int ii = 0; ii < processedCount; ii++)
								{								
									Subject.Notify("backup-warning", new SkipInfo(((FileInformation)((object[])batchFileList[ii])[0]).Name, typeof(CustomFileInfo), SkipGroup.VerifyUploadFailed));									
								}

								if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
								{
									ProcessState.Status = BackuperStateStatus.Completed;
								}
							
							}
						}
					}
					catch (Exception ex)
					{
						step = 26;
						Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[] { information, currentBatch }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
						// Classifies the failure and may replace ex with the cancel reason; the
						// same call updates ProcessState.RetryCount.
						var action = this.ProcessBackupBatchException(ref ex, information);

						switch (action)
						{
							// Abort clears the retry state, reports the abort, marks the run
							// Failed and Canceled, and rethrows to the outer catch.
							case ProcessExceptionAction.ABORT:
								step = 27;
								ProcessState.RetryCount = 0;
								ProcessState.ConnectionLostTime = DateTime.MinValue;
								this.ProcessExceptionActionAbortBackup(ex, information);
								ProcessState.Status = BackuperStateStatus.Failed;
								ProcessState.Canceled = true;
								throw;
							case ProcessExceptionAction.RETRY:
								step = 28;
								var message = string.Format("Retry sending batch. Retry: {0}", ProcessState.RetryCount);
								Diagnostics.Log(message);
								Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnExit, new Object[0], ex);
								// ProcessBackupBatchException has already counted this retry, so
								// the count reaching 21 ends the run here as an abort.
								if (ProcessState.RetryCount > 20)
								{
									ProcessState.RetryCount = 0;
									ProcessState.ConnectionLostTime = DateTime.MinValue;
									this.ProcessExceptionActionAbortBackup(ex, information);
									ProcessState.Status = BackuperStateStatus.Failed;
									ProcessState.Canceled = true;
									throw;
								}
								else
								{
									// From the second counted retry on, the communication service
									// is restarted before the batch is sent again.
									if (ProcessState.RetryCount > 1)
									{
										Singleton<CommunicationService>.Instance.RestartService();
									}
								}							

								// Resends the same prepared set as a retry through the locked
								// wrapper. This call then returns without taking more files from
								// the shared batch.
								this.UploadBatch(information, batchFiles);
								return;
							// A skipped set is logged and reported once as "batch files". Its
							// results stay null, so none of its files are counted.
							case ProcessExceptionAction.SKIP:
								step = 29;
								EventLogWriter.WriteWarning(ex.Message, ex, LogAction.Backup, LogType.Application);
								Subject.Notify("backup-warning", new SkipInfo("batch files", typeof(CustomFileInfo), SkipGroup.SkippedByServer));
								break;
						}
						step = 30;
						// Reached after SKIP and after any other action, such as UPDATE_REQUIRED,
						// which has no case of its own.
						ProcessState.RetryCount = 0;
						ProcessState.ConnectionLostTime = DateTime.MinValue;
					}
					step = 31;
					#region ProcessBatchResult

					// Results exist only when the upload call returned; they carry per-file
					// success, quota and retry information.
					if (results != null)
					{
						this.ProcessBatchResult(results, information);
					}

					#endregion

					// update progress
					step = 32;
					// Elapsed milliseconds for this pass, taken from Environment.TickCount, are
					// added to the memento's Ticks.
					int diff = Environment.TickCount - start;
					information.Ticks += diff;

					if (!information.SkipProgressNotifications)
					{
						step = 33;
						BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));
					}

					step = 34;
					// Draining mode asks the shared batch for its next set, which may include
					// files queued again by ProcessBatchResult.
					if (currentBatch == null)
					{
						step = 35;
						batchFiles = this.batch.GetBatchFiles();
						batchFilesCount = batchFiles.Length;
						retryBatch = false;
					}
					else
					{
						// A retry array is sent only once, so the loop ends.
						step = 36;
						batchFilesCount = 0;
					}					
				}
			}
			catch (Exception e)
			{
				// Every exception, including aborts, is logged with the step index and rethrown to
				// the caller.
				LoggerService.LogWarning(string.Format("Exception during UploadBatch. {0}. StepIndex = {1} ", e.Message, step), e);
				throw;
			}
		}

		/// <summary>
		/// Prepares the batch file.
		/// </summary>
		/// <param name="information">The information.</param>
		/// <param name="batchFile">The batch file.</param>
		/// <param name="resendBatch">if set to <c>true</c> [resend batch].</param>
		/// <returns>The prepared batch item, or <c>null</c> if the file could not be prepared.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
		private object[] PrepareBatchFile(BackupMemento information, BackupBatchFile batchFile, bool resendBatch)
		{
			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{information, batchFile}, "Thread name: " + Thread.CurrentThread.Name);

			// The whole file is held in memory, sized from its Length, and filled by a single Read
			// call.
			byte[] data = new byte[batchFile.File.Length];
			try
			{
				// Plugin items are read from the plugin's data stream; other files are read
				// through CustomStream, which takes the VSS and privilege settings into account.
				if (batchFile.File.PluginData != null)
				{
					using (var reader = batchFile.File.PluginData.GetDataInputStream())
					{
						reader.Read(data, 0, data.Length);
					}
				}
				else
				{
					using (var reader = new CustomStream(batchFile.File.FullName, CustomStreamMode.Backup, Singleton<ServiceSettingsEngine>.Instance.Settings.UsePrivileges, information.IsVssEnabled, Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath).FileStream)
					{
						reader.Read(data, 0, data.Length);
					}
				}
				

				// The key comes from the configured account. GetInstance has to run before
				// EncryptBlock, which uses the instance set up here.
				byte[] dataKey = SecretKeyService.GenerateSecretKeyBytes(Singleton<ServiceSettingsEngine>.Instance.Settings.Account, EncryptionTypeDefinition.CacheEncryption);

				BackupCryptography.GetInstance(information, dataKey);
				byte[] encodedData = BackupCryptography.EncryptBlock(data, true);

				// get the checksum
				byte[] checksum = BatchHelper.GetChecksumStream(information, batchFile.File, Subject);

				// Slot layout read back by ConvertArrayToBatchFileItem: 0 file info, 1 computer
				// name, 2 to 6 key, compression and encryption settings, 7 client version, 8
				// versions to delete, 9 retries, 10 alternate file info, 11 checksum, 12 encrypted
				// data.
				object[] batchItem = new object[13];

				// get file information
				batchItem[0] = batchFile.FileInfo;

				// add the Computer Name
				batchItem[1] = BackupService.Instance.MachineName;
				// For remote MAPI backups the source computer's name replaces the local machine
				// name, unless it is null or the same.
				if (information.MAPI != null && Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteMAPI && information.ForMAPI)
				{
					// The backup is is made from a remote computer and the MAPI database backup uses that one as a source.
					if (information.MAPI.ComputerName != BackupService.Instance.MachineName && information.MAPI.ComputerName != null)
					{
						batchItem[1] = information.MAPI.ComputerName;
					}
				}

				// add the encryption level & type
				batchItem[2] = 1;
				// Slots 3 to 5 (compressed, compression type, compression level) are always 0
				// here, and slots 2 and 6 are always 1.
				batchItem[3] = 0;
				batchItem[4] = 0;
				batchItem[5] = 0;
				batchItem[6] = 1;
				batchItem[7] = Application.ProductVersion;
				batchItem[8] = batchFile.NbVersionsToDelete;
				batchItem[9] = batchFile.NbRetries;

				// Slot 10 gets a new record built from the file whenever old versions must be
				// deleted or the set is being resent; otherwise it is null.
				if (batchFile.NbVersionsToDelete > 0 || resendBatch == true)
				{
					FileInformation fileInformation = new FileInformation
						{
							Name = batchFile.File.Name,
							Size = batchFile.File.Length,
							dateCreated = batchFile.File.CreationTimeUtc,
							dateChanged = batchFile.File.LastWriteTimeUtc,							
							Path = VssNameCorrector.GetFriendlyName(batchFile.FileInfo.Path)
						};

					
					batchItem[10] = fileInformation;
				}

				else
				{
					batchItem[10] = null;
				}

				batchItem[11] = checksum;

				// add data
				batchItem[12] = encodedData;

				return batchItem;
			}
			catch (Exception ex)
			{
				Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{information, batchFile}, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
				string message = MessageFormat.DoFormat(ResourceStrings.GetString("FILE_BACKUP_FAILED_DESC"), batchFile.File.FullName);
				// User cancels are only logged as a message; other errors are reported with full
				// diagnostics.
				UserCancelException ex1 = ex as UserCancelException;
				if (ex1 != null)
				{
					Diagnostics.Log(message);
				}
				else
				{
					Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[0], ex);
				}

				// Failed items count as skipped, lower a SuccessfullyCompleted status to
				// Completed, and are reported, so the caller only has to count the null.
				information.SkippedFileProcessedFiles++;
				information.SkippedFileProcessedBytes += batchFile.File.Length;

				if (!information.SkipProgressNotifications)
				{
					BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));
				}
				if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
				{
					ProcessState.Status = BackuperStateStatus.Completed;
				}
				Subject.Notify("backup-warning", new SkipInfo(batchFile.File.FullName, ex.Message, SkipGroup.Exception));

				// Null tells UploadBatchThreadSafe to leave this file out of the upload.
				return null;
			}			
		}

		/// <summary>
		/// Processes the backup batch exception.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="information">The information.</param>
		/// <returns>Indicates the actions to be taken</returns>
		private ProcessExceptionAction ProcessBackupBatchException(ref Exception exception, BackupMemento information)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{exception, information}, "Thread name: " + Thread.CurrentThread.Name);

			/* The only time the canceller exception class will be 
			 * thrown is when the ApplicationTerminated reason is set.
			 * So the exception NEEDS to be overridden. */
			if (ProcessState.IsCanceled)
			{
                // While cancelled, the exception is replaced by the cancel reason, so the
                // classification below follows that reason and the caller rethrows it.
                exception = (Exception)ProcessState.CancelReason;
			}

			// The classified exception is kept as the process's last exception for later
			// reporting.
			ProcessState.LastException = exception;


			ProcessExceptionAction exceptionType;			
			// SOAP faults are classified from the message text and from the fault code and subcode
			// parsed by ServerExceptionHelper.
			if (exception is SoapException)
			{
				// Any message containing "SecurityFault", in any letter case, is retried without
				// parsing the fault.
				if (exception.Message.IndexOf("SecurityFault", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					exceptionType = ProcessExceptionAction.RETRY;
				}
				else
				{
					int faultCode;
					int faultSubcode;

					ServerExceptionHelper.ParseSoapException(
						exception,
						out faultCode,
						out faultSubcode);

					switch (faultCode)
					{
						// Fault code 8 with subcodes 901 to 904 is retried at once; subcode 905
						// waits three seconds first; other subcodes are skipped.
						case 8:

							if (faultSubcode == 904 || 
								   faultSubcode == 903 ||
								   faultSubcode == 902 ||
								   faultSubcode == 901)
							{
								exceptionType = ProcessExceptionAction.RETRY;
							}
							else if (faultSubcode == 905)
							{
								Thread.Sleep(3000);
								exceptionType = ProcessExceptionAction.RETRY;
							}
							else
							{
								exceptionType = ProcessExceptionAction.SKIP;
							}

							break;
						// Fault code 7 aborts the run.
						case 7:
							exceptionType = ProcessExceptionAction.ABORT;
							break;
						// Fault code 3 is always retried; with subcode 8 the service first signs
						// in again with the stored account, and any sign-in error returned through
						// ex is ignored.
						case 3:
							if (faultSubcode == 8)
							{
                                Exception ex;
								Singleton<CommunicationService>.Instance.TrySignIn(
									Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName,
									Singleton<ServiceSettingsEngine>.Instance.Settings.Account.Password,
									false, out ex);
							}							

							exceptionType = ProcessExceptionAction.RETRY;
							break;
						// Fault code 0 and any other code skip the set.
						case 0:
							exceptionType = ProcessExceptionAction.SKIP;
							break;
						default:
							exceptionType = ProcessExceptionAction.SKIP;
							break;
					}
				}
			}
			else
			{
				// A user cancel aborts. A CancelException follows its reason: a broken connection
				// retries, application termination aborts, and anything else skips.
				if (exception is UserCancelException)
				{
					exceptionType = ProcessExceptionAction.ABORT;
				}
				else
				{
					if (exception is CancelException)
					{
						CancelException cancelException = exception as CancelException;
						switch (cancelException.Reason)
						{
							case BackuperCancelReason.ConnectionBroken:
								exceptionType = ProcessExceptionAction.RETRY;
								break;
							case BackuperCancelReason.ApplicationTerminated:
								exceptionType = ProcessExceptionAction.ABORT;
								break;
							default:
								exceptionType = ProcessExceptionAction.SKIP;
								break;

						}
					}
					else
					{
						// Cryptographic, web and socket errors are treated as temporary and
						// retried.
						if (exception is System.Security.Cryptography.CryptographicException)
						{
							exceptionType = ProcessExceptionAction.RETRY;
						}
						else if (exception is System.Net.WebException)
						{
							exceptionType = ProcessExceptionAction.RETRY;
						}
						else if (exception is System.Net.Sockets.SocketException)
						{
							exceptionType = ProcessExceptionAction.RETRY;
						}
						else if (exception is System.NullReferenceException)
						{
							// A NullReferenceException whose stack trace contains the signature
							// reference type yields UPDATE_REQUIRED; other null references are
							// skipped.
							exceptionType = exception.StackTrace.IndexOf("Microsoft.Web.Services2.Security.SignatureReference", StringComparison.OrdinalIgnoreCase) > 0 ? ProcessExceptionAction.UPDATE_REQUIRED : ProcessExceptionAction.SKIP;
						}
						else
						{
							exceptionType = ProcessExceptionAction.SKIP;
						}
					}
				}
			}

			// Example: retries counted 0 to 20 raise RetryCount to 21. From count 16 on, the
			// service is also restarted, and the next retry at 21 resets the count and becomes
			// ABORT.
			if (ProcessExceptionAction.RETRY == exceptionType)
			{
				if (ProcessState.RetryCount > 15)
				{
					Singleton<CommunicationService>.Instance.RestartService();
				}

				if (ProcessState.RetryCount > 20)
				{
					ProcessState.ConnectionLostTime = DateTime.MinValue;
					ProcessState.RetryCount = 0;
					exceptionType = ProcessExceptionAction.ABORT;
				}
				else 
				{
					ProcessState.RetryCount++;
				}
			}
			return exceptionType;
		}

		/// <summary>
		/// Processes the exception action abort backup.
		/// </summary>
		/// <param name="e">The e.</param>
		/// <param name="information">The information.</param>
		public void ProcessExceptionActionAbortBackup(Exception e, BackupMemento information)
		{
			// Finishes an aborted batch: clears the current file's retry count, pushes progress,
			// writes the event log entry and sends a warning naming the current file.
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{e, information}, "Thread name: " + Thread.CurrentThread.Name);

			// it is basically for mapi
			// it says how many times a x1 down and then again from x1 to x2 are done. x2->x1->x2 -> ....
			information.CurrentFileBeingProcessed.Retries = 0;

			if (!information.SkipProgressNotifications)
			{
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));
			}
			// A user cancel is logged as information; any other cause is logged as a failed batch
			// backup error.
			UserCancelException ex1 = e as UserCancelException;

			if (ex1 != null)
			{
				EventLogWriter.WriteInformation(ResourceStrings.GetString("ACTION_CANCELED_BY_USER"), LogAction.Backup, LogType.Application);						
			}
			else
			{
				EventLogWriter.WriteError(MessageFormat.DoFormat(ResourceStrings.GetString("BACKUP_FAILED"), "Batch"), e, LogAction.Backup, LogType.Application);
			}

			Subject.Notify("backup-warning", new SkipInfo(information.CurrentFileBeingProcessed.Fullname, typeof(CustomFileInfo), e.Message, SkipGroup.BackupAborted));			
		}

		/// <summary>
		/// Processes the batch result.
		/// </summary>
		/// <param name="batchResult">The batch result.</param>
		/// <param name="information">The information.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
		public void ProcessBatchResult(BatchFileResult[] batchResult, BackupMemento information)
		{
			Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.OnEnter, new Object[]{batchResult, information}, "Thread name: " + Thread.CurrentThread.Name);

			// Results are handled one by one in server order; each counter and notification
			// matches one file.
			foreach (BatchFileResult br in batchResult)
			{
				switch (br.Result)
				{
					// A STORED_OK result writes an upload-failure warning and changes no counters.
					case BatchFileResultType.STORED_OK:
						EventLogWriter.WriteWarning("Failed to upload the batch file " + br.FileInfo, LogAction.Backup, LogType.Application);
						break;
					case BatchFileResultType.QUOTA_EXCEEDED:
						// Files rejected for quota are queued in the shared batch again with their
						// retry count plus one, until the BatchFileRetries setting is reached.
						if (br.NbRetries < Singleton<ServiceSettingsEngine>.Instance.Settings.BatchFileRetries)
						{
							// The first three characters of the path are taken as a drive prefix
							// such as "Y:\", so FileInfo must be at least three characters long.
							string driveLetterFromResultInfo = br.FileInfo.Substring(0, 3);
							if (information.IsVssEnabled && driveLetterFromResultInfo.IndexOf(":\\", StringComparison.OrdinalIgnoreCase) > 0)
							{									
								// With VSS on, the mapping whose value equals the prefix gives the
								// key that replaces it. If a mapping (key "C:\", value "Y:\")
								// exists, "Y:\a.txt" is queued as "C:\a.txt"; with no match the
								// file is not queued.
								IDictionaryEnumerator vssEnum = (IDictionaryEnumerator)information.VssMappings.GetEnumerator();
								while (vssEnum.MoveNext())
								{
									if (vssEnum.Value.Equals(driveLetterFromResultInfo))
									{	
										this.batch.AddFileToBatch(br.FileInfo.Replace(driveLetterFromResultInfo, (string)vssEnum.Key), br.NbRetries + 1);
										break;
									}
								}
							}
							else
							{
								// Without VSS, or for paths without a drive prefix, the server's
								// path is queued unchanged.
								this.batch.AddFileToBatch(br.FileInfo, br.NbRetries + 1);
							}
						}
						else
						{
							// Once retries are used up the run is downgraded to Completed, but
							// skip counting and the warning happen only when the retry count
							// exactly equals the limit and notifications are on.
							if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
							{
								ProcessState.Status = BackuperStateStatus.Completed;
							}

							if (!information.SkipProgressNotifications && br.NbRetries == Singleton<ServiceSettingsEngine>.Instance.Settings.BatchFileRetries)
							{
								information.SkippedFileProcessedFiles++;
								information.SkippedFileProcessedBytes += br.FileSize;
								Subject.Notify("backup-warning", new SkipInfo(br.FileInfo, typeof(CustomFileInfo), SkipGroup.FailedToUploadBatch));									
								EventLogWriter.WriteWarning("Failed to upload the batch file " + br.FileInfo + " after " + br.NbRetries + " tries", LogAction.Backup, LogType.Application);
							}
						}

						break;
			
					case BatchFileResultType.SUCCESS:						
						// Successful files are counted in full-file totals and announced only when
						// progress notifications are on.
						if (!information.SkipProgressNotifications)
						{
							information.FullFileProcessedFiles++;
							information.FullFileProcessedBytes += br.FileSize;
							information.FullFileSendBytes += br.FileSize;
							Subject.Notify("backuped-newfile", br.FileInfo);
							BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, ProcessType.Backup));

						}
						break;
				}
			}
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void Reset()
		{
			// Empties the batch without disposing it, so the same instance and its upload handler
			// can be used again.
			if (batch != null)
			{
				batch.Reset();
			}
		}

		/// <summary>
		/// Convert array of objects into object[FileInformation, computername, encryption, compression..., data] to batchfileItem [FileOnClient, ComputerName, EncryptionTargetType...., data]
		/// </summary>
		/// <param name="paratemers">The prepared batch items.</param>
		/// <returns>The list of batch file items.</returns>
		private IList<BatchFileItem> ConvertArrayToBatchFileItem(object[] paratemers)
		{
			// Each input must be an object array in the PrepareBatchFile layout; inside the loop
			// the local named batch is the new item, not the batch field.
			IList<BatchFileItem> list = new List<BatchFileItem>();
			foreach (object[] item in paratemers)
			{															
				// fileOnClient falls back to slot 10 when slot 0 is null.
				var batch = new BatchFileItem
				{
                    fileOnClient = (FileInformation)item[0] ?? (FileInformation)item[10],
					ComputerName = item[1].ToString(),
					KeyUsedType = Convert.ToInt32(item[2]),
					Compressed = Convert.ToInt32(item[3]),
					CompressionType = Convert.ToInt32(item[4]),
					CompressionLevel = Convert.ToInt32(item[5]),
					EncryptionType = Convert.ToInt32(item[6]),
					ClientVersion = item[7].ToString(),
					NbVersionsToDelete = Convert.ToInt32(item[8]),
					Retries = Convert.ToInt32(item[9])					
				};
				
				// The checksum and data are copied only from arrays longer than 11 slots;
				// PrepareBatchFile always builds 13.
				if (item.Length > 11)
				{
					batch.DataChecksum = (byte[])item[11];
					batch.DataSource = (byte[])item[12];
				}

				list.Add(batch);					
			}

			return list;
		}


		/// <summary>
		/// Dispose backup data.
		/// </summary>
		public void Dispose()
		{
			// Disposes the batch and drops the memento, so uploads started by the batch afterwards
			// find no memento and return.
			if (this.batch != null)
			{
				batch.Dispose();
			}

			backupMementoInfo = null;
		}
		#endregion
		#endregion

	}
}
