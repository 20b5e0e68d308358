/*
 * Shared backup and restore engine that concrete strategies extend. The BackupFile and
 * BackupFileLocally entry points set the computer name and current-file progress, verify the
 * resource and check for cancellation, then call overridable DoBackupFile* hooks. RestoreFile
 * picks a server version and downloads it block by block into the destination. Uploads run through
 * EncryptAndTransferFile and TransferFile, which read the stream in blocks, can skip blocks the
 * server already holds by matching rolling checksums, and finally compare a client MD5 with a
 * server checksum. Every failure goes to ProcessException, which chooses retry, skip or abort and
 * retries by calling BackupFile or RestoreFile again, counting attempts in the ProcessState passed
 * to the constructor; Init must run before a checksum failure is handled.
 */
using System;
using static GarneVio.Business.Common.NotificationConstants;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.ProducerConsumer;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Common;
using GarneVio.Business.Exceptions;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Tasks;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.Exceptions;
using GarneVio.Client.Shared.Generic;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Entities.Settings;
using GarneVio.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using GarneVio.Business.Backuper.Transfer;
using GarneVio.Business.Backuper.CheckSum;
using TimeoutOverrideExtension = GarneVio.GarneVioWebService.TimeoutOverrideExtension;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Entities.Logging;
using System.Security.Cryptography;
using GarneVio.Business.Scheduler;
using System.Linq;
using GarneVio.Entities.Filtering;
using GarneVio.DomainObjects.Filters;

namespace GarneVio.Business.Backuper.Stategies
{
	/// <summary>
	/// Besides running backups and restores, instances act as observers: EncryptAndTransferFile
	/// attaches the strategy to each TransferSystem's subject, so upload, zipping and indexing
	/// events arrive in Update and feed the progress counters kept in ProcessState.
	/// </summary>
	public class BackupStrategyBase : IBackupStrategy, IBackupState, IObserver
	{
		
		/// <summary>
		/// Static, so every strategy instance shares it; it is filled once by the static
		/// constructor and only GetFileChecksum reads it, to choose which checksum protocol to use.
		/// </summary>
		static protected Version ServerVersion;

		/// <summary>
		/// Counts checksum-failure retries per local file full name. It is static so the count
		/// survives across strategy instances and across the recursive retries started by
		/// ProcessException. It stays null until Init runs.
		/// </summary>
		static protected Dictionary<string, int> RetriesWhenCheckSumFails;

		/// <summary>
		/// Runs once, before the first use of the type; if the web service version string cannot be
		/// parsed, the Version constructor throws and the type fails to initialize.
		/// </summary>
		static BackupStrategyBase()
		{
			ServerVersion = new Version(RetryProcessHelper.GetWebserviceVersion());
		}

		/// <summary>
		/// Stores the shared collaborators; the subject receives every user-facing notification,
		/// and processState holds all counters that the retry and progress code in this class reads
		/// and resets.
		/// </summary>
		public BackupStrategyBase(INotifier subject, BackupProcessState processState, ISkipResouresCollector collector)
		{
			Diagnostics = DiagnosticsService.Instance;
			Subject = subject;
			ProcessState = processState;
			SkipResouresCollector = collector;
			BackupedFiles = new ArrayList();
		}

		/// <summary>
		/// Replaces the dictionary, so any counts from an earlier run are dropped; it must run
		/// before ProcessException handles a checksum failure and before Clear is called.
		/// </summary>
		public static void Init()
		{
			RetriesWhenCheckSumFails = new Dictionary<string, int>();
		}

		/// <summary>
		/// Empties the shared retry counts but keeps the same dictionary; it dereferences the
		/// field, so Init must have run first.
		/// </summary>
		public static void Clear()
		{
			RetriesWhenCheckSumFails.Clear();
		}

        protected DiagnosticsService Diagnostics { get; set; }

        protected INotifier Subject
		{
			get; set;
		}

		protected BackupProcessState ProcessState
		{
			get; set;
		}

		protected ISkipResouresCollector SkipResouresCollector
		{
			get; set;
		}

		/// <summary>
		/// Selects how BlockBackupedHandler turns block numbers into progress; TransferFile
		/// switches it from Patch to ZipPatch when a rolling-checksum search finds no match.
		/// </summary>
		protected BackupMode CurrentFileBackupMode
		{
			get; set;
		}

        /// <summary>
        /// Set by EncryptAndTransferFile to the TransferSystem it creates for the current upload.
        /// </summary>
        protected TransferSystem CurrentTransferSystem
        {
            get; set;
        }

		/// <summary>
		/// Last ProcessedBytes value that BlockBackupedHandler reported, so a progress update is
		/// raised only when the value grew or is zero.
		/// </summary>
		protected long LastCurrentProcessedBytes
		{
			get; set;
		}
        
        /// <summary>
        /// ProcessExceptionActionSkipBackup checks this list for the skipped resource name to
        /// decide between counting the file as skipped and handing it to the skip collector.
        /// </summary>
        protected ArrayList BackupedFiles
        {
            get; set;
        }

		/// <summary>
		/// Overwritten by each RestoreFile call with the folder being restored into.
		/// </summary>
		public CustomDirectoryInfo RestoreFolder
		{
			get; set;
		}

		// The file, state, date and overwrite choice of the restore whose exception is being processed,
		// so that a retry restores the same version of that file.
		private ServerFile retryRestoreFile;
		private RestoreFileState retryRestoreState;
		private DateTime retryRestoreDate;
		private bool retryRestoreOverwrite;

	    /// <summary>
	    /// Hook for the network backup of one file, overridden by derived strategies. The base
	    /// version throws NotImplementedException, which BackupFile's general catch passes to
	    /// ProcessException.
	    /// </summary>
	    protected virtual bool DoBackupFile(CustomFileInfo file, bool isFirstTry, long originalSize, ResourceFileType resourceFileType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A non-null metadata writer means the file is already accounted for, so success is
        /// reported without calling DoBackupFileLocally.
        /// </summary>
        protected virtual bool DoBackupFileLocallyWithExistingMetada(CustomFileInfo file, LocalMetadataWriter metadata, ResourceFileType resourceFileType)
        {
            if (metadata != null)
                return true;

            return DoBackupFileLocally(file, resourceFileType);
        }

        protected virtual bool DoBackupFileLocally(CustomFileInfo file, ResourceFileType resourceFileType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Base version reports success without doing anything; the BackupFileLocally overload that
        /// takes a FileInformation relies on derived strategies to do the work here.
        /// </summary>
        protected virtual bool DoBackupFileLocally(CustomFileInfo file, FileInformation backupedFile, ResourceFileType resourceFileType)
        {
            return true;
        }

        /// <summary>
        /// Empty hook called before a network backup of a resource; derived strategies override it.
        /// </summary>
        public virtual void PrepareForBackup(Resource resource, BackupMemento information)
        {
        }

        /// <summary>
        /// Empty hook called before a local backup of a resource.
        /// </summary>
        public virtual void PrepareForBackupLocally(Resource resource, BackupMemento information)
        {
        }

        /// <summary>
        /// Returns true only when DoBackupFile returned true on this call. Failures other than
        /// ArgumentException go to ProcessException, which may call this method again, skip the
        /// file, or rethrow to abort. The flow is shared with both BackupFileLocally overloads: set
        /// the computer name, name the current file, verify it, check for cancellation, back it up,
        /// reset the retry state.
        /// </summary>
        public virtual bool BackupFile(CustomFileInfo file, long originalSize, bool isFirstTry, ResourceFileType resourceFileType)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, originalSize, isFirstTry }, " ");

            bool result = false;

            // For MAPI plugin files with remote MAPI turned on, the remote Exchange server name is
            // used as the computer name, so server paths are built under that machine and not
            // under the local computer.
            if (Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteMAPI && resourceFileType == ResourceFileType.PluginMAPI)
            {
				ComputerName = Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteExchangeServer;
            }
            else
            {
				ComputerName = Singleton<ServiceSettingsEngine>.Instance.Settings.ComputerName;
            }

            // The current file is named before verification so that any skip or warning raised by
            // VerifyResource refers to this file.
            BackupInformation.CurrentFileBeingProcessed.Name = file.FullName;

            // VerifyResource may change SkipNonExistentResources through the ref argument; a false
            // result returns immediately and bypasses ProcessException entirely.
            if (!BackupHelper.VerifyResource(Subject, ProcessState, file, ref BackupInformation.SkipNonExistentResources, "FILE_RESOURCE"))
            {
                return false;
            }

            try
            {
                // CheckProcessCanceled throws the stored cancel reason when one exists, so this
                // branch only handles a cancel that has no reason attached.
                if (!CheckProcessCanceled())
                {
                    return false;
                }

                if (DoBackupFile(file, isFirstTry, originalSize, resourceFileType))
			        result = true;
                
				// The connection-lost time and retry counters are cleared after any attempt that
				// did not throw, even when DoBackupFile returned false, so the next file starts
				// with no retries counted.
				ProcessState.ConnectionLostTime = DateTime.MinValue;
                ProcessState.RetryCount = 0;

                BackupInformation.CurrentFileBeingProcessed.Retries = 0;
                // Both local and network backup report progress to BackupService; it is skipped
                // when the memento asks for no progress notifications.
                if (!BackupInformation.SkipProgressNotifications)
                {
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                }
            }
            catch (ArgumentException argE)
            {
                // ArgumentException is only logged; it never reaches ProcessException, so it
                // triggers no retry, no skip counting and no warning, and the method returns
                // false.
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, originalSize, isFirstTry }, " ", argE.Message, argE.StackTrace);

            }
            catch (Exception e)
            {
                // originalSize travels to ProcessException as a string in extraData; the skip path
                // parses it back with long.Parse to record the size in the skip collector.
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, originalSize, isFirstTry }, " ", e.Message, e.StackTrace);
                ProcessException(e, file, originalSize.ToString(), BackupInformation, resourceFileType);
            }
            return result;
        }

        /// <summary>
        /// Convenience overload that treats the file as non-MAPI, so the local computer name is
        /// used.
        /// </summary>
        public virtual bool BackupFileLocally(CustomFileInfo file, long originalSize, LocalMetadataWriter metadata, ResourceFileType resourceFileType)
        {
            return BackupFileLocally(file, originalSize, metadata, resourceFileType, false);
        }

        /// <summary>
        /// Local counterpart of BackupFile. The computer name switch depends on the mapiSpecificed
        /// flag rather than on the resource type, and the file is named by its OriginalPath.
        /// </summary>
        public virtual bool BackupFileLocally(CustomFileInfo file, long originalSize, LocalMetadataWriter metadata, ResourceFileType resourceFileType, bool mapiSpecificed)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, originalSize, metadata }, " ");

            bool result = false;

            if (Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteMAPI && mapiSpecificed != false)
            {
				ComputerName = Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteExchangeServer;
            }
            else
            {
				ComputerName = Singleton<ServiceSettingsEngine>.Instance.Settings.ComputerName;
            }

            BackupInformation.CurrentFileBeingProcessed.Name = file.OriginalPath;

            // The "backuping-file" notification is raised before verification, unlike the network
            // path, and is suppressed when initial notifications are skipped.
            if (!ProcessState.ProcessInformation.SkipInitialNotifications)
                Subject.Notify("backuping-file", BackupInformation.CurrentFileBeingProcessed.Name);

            if (!BackupHelper.VerifyResourceLocally(Subject, ProcessState, file, ref BackupInformation.SkipNonExistentResources, "FILE_RESOURCE"))
            {
                return false;
            }

            try
            {
                if (!CheckProcessCanceled())
                {
                    return false;
                }

                if (DoBackupFileLocallyWithExistingMetada(file, metadata, resourceFileType))
                {
                    if (!ProcessState.ProcessInformation.SkipInitialNotifications)
                    {
                        // When originalSize is known (not -1) and the memento is not using
                        // original sizes, the difference from the file's current length is added
                        // to the processed total. For example, originalSize 1000 and file.Length
                        // 400 add 600 bytes.
                        if (originalSize > -1 && !BackupInformation.UseOriginalSize)
                            ProcessState.ProcessInformation.FullFileProcessedBytes += originalSize - file.Length;

                        Subject.Notify("backuped-newfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                    }                    

                    // Success is reported only after the hook returned true; a false result still
                    // falls through to the retry-state reset below.
                    result = true;
                }
                
				ProcessState.ConnectionLostTime = DateTime.MinValue;
                ProcessState.RetryCount = 0;

                BackupInformation.CurrentFileBeingProcessed.Retries = 0;
                if (!BackupInformation.SkipProgressNotifications)
                {
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                }
            }
            catch (ArgumentException argE)
            {
                // As in BackupFile, ArgumentException is logged and swallowed, so the method
                // returns false with no skip bookkeeping.
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, originalSize, metadata }, " ", argE.Message, argE.StackTrace);
            }
            catch (Exception e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, originalSize, metadata }, " ", e.Message, e.StackTrace);
                ProcessException(e, file, originalSize.ToString(), BackupInformation, resourceFileType);
            }
            return result;
        }

        /// <summary>
        /// Local backup that fills a prepared FileInformation. ForcedDate replaces both its dates,
        /// and UseOriginalSize replaces its size, before DoBackupFileLocally receives it.
        /// </summary>
        public virtual bool BackupFileLocally(CustomFileInfo file, long originalSize, FileInformation backupedFile, LocalMetadataWriter metadata, ResourceFileType resourceFileType)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, backupedFile, metadata }, " ");

            // DateTime.MinValue stands for no forced date; any other value overrides the dates the
            // file would otherwise carry.
            if (BackupInformation.ForcedDate != DateTime.MinValue)
            {
                backupedFile.dateChanged = BackupInformation.ForcedDate;
                backupedFile.dateCreated = BackupInformation.ForcedDate;
            }

            bool result = false;

			if (Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteMAPI && resourceFileType == ResourceFileType.PluginMAPI)
			{
				ComputerName = Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteExchangeServer;
			}
			else
			{
				ComputerName = Singleton<ServiceSettingsEngine>.Instance.Settings.ComputerName;
			}

            BackupInformation.CurrentFileBeingProcessed.Name = file.FullName;

            if (!ProcessState.ProcessInformation.SkipInitialNotifications)
                Subject.Notify("backuping-file", BackupInformation.CurrentFileBeingProcessed.Name);

            if (!BackupHelper.VerifyResourceLocally(Subject, ProcessState, file, ref BackupInformation.SkipNonExistentResources, "FILE_RESOURCE"))
            {
                return false;
            }

            try
            {
                if (!CheckProcessCanceled())
                {
                    return false;
                }

                // With UseOriginalSize the stored record carries originalSize instead of the size
                // already set on backupedFile, and the processed-bytes correction below is
                // skipped.
                if (BackupInformation.UseOriginalSize)
                {
                    backupedFile.Size = originalSize;
                }

                if (DoBackupFileLocally(file, backupedFile, resourceFileType))
                {
                    if (!ProcessState.ProcessInformation.SkipInitialNotifications)
                    {
                        if (originalSize > -1 && !BackupInformation.UseOriginalSize)
                            ProcessState.ProcessInformation.FullFileProcessedBytes += originalSize - file.Length;

                        Subject.Notify("backuped-newfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                    }

                    result = true;
                }
                
				ProcessState.ConnectionLostTime = DateTime.MinValue;
                ProcessState.RetryCount = 0;

                BackupInformation.CurrentFileBeingProcessed.Retries = 0;
                if (!BackupInformation.SkipProgressNotifications)
                {
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                }
            }
            catch (ArgumentException argE)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, backupedFile, metadata }, " ", argE.Message, argE.StackTrace);
            }
            catch (Exception e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, backupedFile, metadata }, " ", e.Message, e.StackTrace);
                ProcessException(e, file, originalSize.ToString(), BackupInformation, resourceFileType);
            }
            return result;
        }

        /// <summary>
        /// Restores an empty server file by creating an empty local file instead of downloading.
        /// This applies only outside console restores, when no version was preselected and no
        /// restore date was given. A true result tells RestoreFile the file is handled, including
        /// when it was skipped because it already exists. A false result means RestoreFile goes on
        /// to the normal download path.
        /// </summary>
        private bool RestoreZeroLengthFile(CustomDirectoryInfo rootFolder, ServerFile serverFile, RestoreFileState state, DateTime restoreDate)
        {
            bool result = false;
			// Casting to object makes this a reference null test, whatever equality operators
			// FileVersion may define.
			if (RestoreEngine.Requestor != RestoreRequestor.Console && serverFile.Size == 0 && ((object)state.FileVersion == null) && restoreDate == DateTime.MinValue)
            {
                var filePath = System.IO.Path.Combine(rootFolder.FullName, serverFile.FileName);
                // The combined path must stay under rootFolder; a name that climbs out fails the
                // check and the method returns false.
                if (!IsWithinFolder(rootFolder.FullName, filePath))
                {
                    return false;
                }
                var restoreFileName = filePath;

                if (ProcessState.State == BackuperState.Restoring && System.IO.File.Exists(filePath))
                {
				    // An existing file that the overwrite policy says to skip counts as handled,
				    // so the caller does not download it.
				    if (BackupHelper.ShouldSkipFile(Subject, RestoreInformation, filePath, ResourceFileType.LocalFile))
                    {
                        return true;
                    }

                    // With the Rename policy the empty file is written under a free name chosen by
                    // GetFreeFileName, and the existing file is left alone.
                    if (RestoreInformation.Overwrite.Status == OverwriteStatus.Rename)
                    {
                        restoreFileName = Tools.GetFreeFileName(new CustomFileInfo(filePath));
                    }
                }

                if (this.CreateEmptyFile(restoreFileName))
                {
                    result = true;
                    // Progress counters and the "restored-file" notifications are raised only in
                    // the Restoring state; in other states the empty file is created silently.
                    if (ProcessState.State == BackuperState.Restoring)
                    {
                        ProcessRestoreFinishedEvents(serverFile, restoreFileName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tests whether path lies strictly below folder. The folder's trailing slashes are trimmed
        /// and one separator is appended, and the path must start with that prefix
        /// (case-insensitive). Any remaining segment that contains ".." and consists only of dots
        /// and spaces is rejected. Examples: folder "D:\R" with "D:\R\a\b.txt" passes; "D:\Rx\a"
        /// fails the prefix; "D:\R\a\..\b" fails on the ".." segment; "D:\R\a..b" passes; "D:\R"
        /// itself fails because it lacks the trailing separator.
        /// </summary>
        private static bool IsWithinFolder(string folder, string path)
        {
            var prefix = folder.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return !path.Substring(prefix.Length).Split('\\', '/')
                .Any(segment => segment.Contains("..") && segment.Trim(' ', '.').Length == 0);
        }

		/// <summary>
		/// Returns false instead of throwing when any file operation fails. File.Create truncates
		/// an existing file, so the result is an empty file at fileName either way.
		/// </summary>
		private bool CreateEmptyFile(string fileName)
        {
            bool result = true;
            try
            {
                if (System.IO.File.Exists(fileName))
                {
                    if (ProcessState.State != BackuperState.Restoring || RestoreInformation.Overwrite.Status == OverwriteStatus.Overwrite)
                    System.IO.File.Delete(fileName);
                }

				var stream = System.IO.File.Create(fileName); 
				stream.Close();
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Restores the version chosen by SelectRestoreVersion with no restore date, using a fresh
        /// state.
        /// </summary>
        public virtual void RestoreFile(CustomDirectoryInfo rootFolder, ServerFile serverFile)
        {
            RestoreFile(rootFolder, serverFile, new RestoreFileState(), DateTime.MinValue);
        }

        /// <summary>
        /// Restores the newest version dated before restoreDate, using a fresh state.
        /// </summary>
        public virtual void RestoreFile(CustomDirectoryInfo rootFolder, ServerFile serverFile, DateTime restoreDate)
        {
            RestoreFile(rootFolder, serverFile, new RestoreFileState(), restoreDate); 
        }

        /// <summary>
        /// Keeps the overwrite policy, so an existing destination may be skipped or renamed.
        /// </summary>
        public void RestoreFile(CustomDirectoryInfo rootFolder, ServerFile serverFile, RestoreFileState state, DateTime restoreDate)
        {
            RestoreFile(rootFolder, serverFile, state, restoreDate, false);
        }
        
        /// <summary>
        /// Restores one server file below rootFolder. It returns early when the process is canceled
        /// or the file is empty and handled by RestoreZeroLengthFile. Otherwise it lists the
        /// versions, builds a destination path that stays under rootFolder, chooses a version and
        /// key into state, and streams the decrypted data into the file. Errors other than cancel,
        /// Exchange version and path-too-long go to ProcessException, which may call this method
        /// again with the remembered arguments.
        /// </summary>
        public void RestoreFile(CustomDirectoryInfo rootFolder, ServerFile serverFile, RestoreFileState state, DateTime restoreDate, bool forceOverwrite)
		{
			// state is filled in place (version, key) and reused on retry, so it must not be null.
			System.Diagnostics.Trace.Assert(!(state == null));
            RestoreFolder = rootFolder;
			// Server lookups below use the computer the file was backed up from, not the local
			// machine.
			ComputerName = serverFile.Computer;
			if (ProcessState.State == BackuperState.Restoring)
			{
				RestoreInformation.CurrentFileBeingProcessed.Name = serverFile.Name;
                if (!ProcessState.ProcessInformation.SkipInitialNotifications)
				    Subject.Notify("restoring-file", serverFile.FileName);
            }

            CustomFileInfo restoreFile = null;
			try
			{
                if (!CheckProcessCanceled())
                {
                    return;
                }

                // A true result means the empty file was created or deliberately skipped, so
                // nothing is downloaded.
                if (RestoreZeroLengthFile(rootFolder, serverFile, state, restoreDate))
                {
                    return;
                }
                // CheckConnection logs and swallows any failure, so this call never stops the
                // restore by itself.
                CheckConnection();
                
				FileInformation dirInfo = new FileInformation
				{
					Name = serverFile.FileName,
					Path = serverFile.Directory
				};

                FileVersion[] versions;
                long sentBytes;

                // In the Restoring state the call that reports byte counts is used and both
                // directions are added to the bandwidth totals; otherwise the lookup goes through
                // RetryProcessHelper.
                if (ProcessState.State == BackuperState.Restoring)
                {
                    RestoreInformation.AdjustBandwidth();
                    versions = CommunicationService.Service.GetFileObjectWithByteInformation(out sentBytes, dirInfo, ComputerName);
					RestoreInformation.Bandwidth_ByteSend += sentBytes;
					RestoreInformation.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("GetFileObjectWithByteInformation");
                }
                else
                {
                    versions = RetryProcessHelper.GetFileObject(dirInfo, ComputerName);
                }

                // An empty version list becomes a BackupFailedException, which the general catch
                // hands to ProcessException.
                if (versions.Length == 0)
                {
                    throw new BackupFailedException(String.Format("File does not exist on server: {0}", serverFile.FileName));
                }

                string destinationfile;
                // A local path already under rootFolder is used as-is. Otherwise the original path
                // is rebuilt beneath the root: colons become "_Root" and leading slashes are
                // dropped. For example, root "D:\Restore" and "C:\Data\a.txt" give
                // "D:\Restore\C_Root\Data\a.txt". A result that still escapes the root throws
                // BackupFailedException.
                if (IsWithinFolder(rootFolder.FullName, serverFile.LocalFullPath))
                {
                    destinationfile = serverFile.LocalFullPath;
                }
                else
                {
                    destinationfile = System.IO.Path.Combine(rootFolder.FullName, serverFile.LocalFullPath.Replace(":", "_Root").TrimStart('\\', '/'));
                    if (!IsWithinFolder(rootFolder.FullName, destinationfile))
                    {
                        throw new BackupFailedException(String.Format("Invalid restore path: {0}", serverFile.LocalFullPath));
                    }
                }

                restoreFile = new CustomFileInfo(destinationfile);

                // The destination folder must exist before the output streams below are opened.
                FileSystemHelper.CreateDirectory(restoreFile.Directory.FullName);
                bool nullState = false;

			    // Only a state without a version gets one chosen here; a retry passes the
			    // remembered state, so the same version is restored again.
			    if (state.FileVersion == null)
				{
                    // VSS plugin restores always select by the date of SpecificVersion; other
                    // restores take SpecificVersion itself when set, and otherwise select by
                    // restoreDate.
                    if (RestoreInformation.IsVssPlugin)
                    {
                        state.FileVersion = SelectRestoreVersion(RestoreInformation, versions, RestoreInformation.SpecificVersion.dateChanged);
                    }
                    else
                    {
                        state.FileVersion = RestoreInformation.SpecificVersion ?? SelectRestoreVersion(RestoreInformation, versions, restoreDate);
                    }

				    // With no matching version nothing is written, yet in the Restoring state the
				    // finished-file events below still run and count the file as restored.
				    nullState = (state.FileVersion == null);

					// write warning only for non Exchange restore
					if (nullState && RestoreInformation.PluginType != null)
					{
						string message = String.Format(
							"No version found for the file '{0}{1}\\{2}' at the selected restore date ({3})",
							serverFile.Computer, serverFile.Directory.ToLower().Replace("_root", ":"), serverFile.FileName, restoreDate.ToShortDateString());
						EventLogWriter.WriteInformation(message, LogAction.RestoreResources, LogType.Restore);
						Subject.Notify("restore-warning", message);
					}
				}

                if (!nullState)
                {
                    // The key is chosen once per state, so a retry with the same state reuses it.
                    if (state.SecretKey == null)
                    {
                        state.SecretKey = SelectSecretKey(state.FileVersion);
                    }

                    // forceOverwrite skips both the skip check and the rename, so the download
                    // writes over the existing file.
                    if (restoreFile.Exists && !forceOverwrite)
                    {
                        if (BackupHelper.ShouldSkipFile(Subject, RestoreInformation, restoreFile.FullName, ResourceFileType.LocalFile))
                        {
                            return;
                        }

                        if (RestoreInformation.Overwrite.Status == OverwriteStatus.Rename)
                        {
                            restoreFile = new CustomFileInfo(Tools.GetFreeFileName(restoreFile));
                        }
                    }

                    // Two restore streams are opened: the destination and a "<name>.1" companion.
                    // The base UnTransferAndDecriptFile writes only to the first, and the finally
                    // block below deletes the companion when it is left empty.
                    using (var encryptedFileFinalStream = new CustomStream(
                            restoreFile.FullName,
                            CustomStreamMode.Restore,
						   Singleton<ServiceSettingsEngine>.Instance.Settings.UsePrivileges,
                           false, Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath).FileStream)
                    {
                        using (var encryptedFileTempStream = new CustomStream(
                                      restoreFile.FullName + ".1",
                                      CustomStreamMode.Restore,
							          Singleton<ServiceSettingsEngine>.Instance.Settings.UsePrivileges,
                                      false, Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath).FileStream)
                        {
                            UnTransferAndDecriptFile(encryptedFileFinalStream, state, encryptedFileTempStream, RestoreInformation);
                        }
                    }

					// Failures while copying the original dates are ignored, so a restored file is
					// never reported as failed only because its timestamps could not be set.
					if (state.FileVersion != null)
					{
						try
						{
							RestoreHelper.SetOriginalDates(new CustomFileInfo(restoreFile.FullName), state.FileVersion);
						}
						catch { }
					}
				}

                if (ProcessState.State == BackuperState.Restoring)
                    ProcessRestoreFinishedEvents(serverFile, restoreFile.FullName);

			}
            catch (PathTooLongException e)
            {
                // A path that is too long is reported as a RestorePathTooLong skip and is not
                // retried.
                string message = ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC");

                BackupService.Instance.Subject.Notify("backup-warning", new SkipInfo(Win32Helper.MapPath(rootFolder.FullName, serverFile.FileName),
                                                                                                    typeof(CustomFileInfo), e.Message, SkipGroup.RestorePathTooLong));
            }
            catch (UserCancelException)
            {
                // User cancellation propagates to the caller unchanged instead of going through
                // the retry logic.
                throw;
            }
            catch (ExchangeVersionException)
            {
                // Exchange version errors also bypass ProcessException and reach the caller.
                throw;
            }
            catch (Exception e)
            {
                // These arguments are remembered so that ProcessExceptionActionRetryRestore can
                // restore the same version with the same overwrite choice; the root folder path
                // travels as extraData.
                retryRestoreFile = serverFile;
                retryRestoreState = state;
                retryRestoreDate = restoreDate;
                retryRestoreOverwrite = forceOverwrite;
                ProcessException(e, serverFile, rootFolder.FullName, RestoreInformation, ResourceFileType.LocalFile);
            }
            finally
            {
                // Runs on success, skip and failure alike; only an empty "<name>.1" companion is
                // removed, so one holding data is kept.
                if (restoreFile != null)
                {
                    var encryptedTempFileName = restoreFile.FullName + ".1";
                    if (System.IO.File.Exists(encryptedTempFileName) &&
                          0 == new CustomFileInfo(encryptedTempFileName).Length)
                    {
                        System.IO.File.Delete(encryptedTempFileName);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads and decrypts the version in state into a new temporary file under the
        /// configured temp directory and returns its path. The file is left in place for the
        /// caller.
        /// </summary>
        public string DownloadAndUnpackTemporaryFile(RestoreFileState state, BackupRestoreMemento information)
        {
			FileSystemHelper.CreateDirectory(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath);
            string tempName = BackupHelper.GetTemporaryFileName();
			string tempFilePath = Win32Helper.MapPath(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath, tempName);
            using (System.IO.FileStream outputStream = new System.IO.FileStream(tempFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                UnTransferAndDecriptFile(outputStream, state, information);
            }
            return tempFilePath;
        }

        /// <summary>
        /// Counts the file and its server size as processed, reports progress, and clears the retry
        /// state. "restored-file-console" is sent even when initial notifications are suppressed.
        /// </summary>
        private void ProcessRestoreFinishedEvents(ServerFile serverFile, string fullName)
        {
            RestoreInformation.FullFileProcessedFiles += 1;
            RestoreInformation.FullFileProcessedBytes += serverFile.Size;
            if (!RestoreInformation.SkipProgressNotifications)
            {
                BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
            }

            if (!ProcessState.ProcessInformation.SkipInitialNotifications)
                Subject.Notify("restored-file", fullName);

            Subject.Notify("restored-file-console", fullName);
            ProcessState.ConnectionLostTime = DateTime.MinValue;
            ProcessState.RetryCount = 0;
            RestoreInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
        }
        
        /// <summary>
        /// Default for the two-stream form: the second stream is ignored and only the first
        /// receives data.
        /// </summary>
        protected virtual void UnTransferAndDecriptFile(System.IO.Stream outputStream, RestoreFileState state, System.IO.Stream outputStream2, BackupRestoreMemento information)
        {
            UnTransferAndDecriptFile(outputStream, state, information);
        }

        /// <summary>
        /// Downloads, decrypts and writes the whole version described by state into outputStream.
        /// </summary>
        protected virtual void UnTransferAndDecriptFile(System.IO.Stream outputStream, RestoreFileState state, BackupRestoreMemento information)
        {
			UnTransferFile(state, outputStream, true, information);
        }

        /// <summary>
        /// Downloads every block of state.FileVersion and feeds each one to the given decryptor,
        /// without writing to a stream. Block 0 is requested first because its reply carries the
        /// block count and block size; blocks 1 to that count follow. Each block is retried with a
        /// one-second pause; the failure count is cleared only after a successful block, so the
        /// 21st consecutive failure rethrows.
        /// </summary>
        protected void UnTransferFile(RestoreFileState state, BackupDecryptor decryptor, BackupRestoreMemento information)
        {
			int blockSize = BackupService.Instance.GetBlockSizeByte();
            try
            {
				FileBlock fileBlock;
				long sentBytes;
                // With a memento the download goes through the byte-counting call so the bandwidth
                // totals stay accurate; without one the plain call is used.
                if(information != null) 
                {
                    information.AdjustBandwidth();
                    fileBlock = CommunicationService.Service.DownloadFileWithByteInformation(out sentBytes, state.FileVersion.fullName, 0, blockSize, false, false);
                    information.Bandwidth_ByteSend += sentBytes;
					information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("DownloadFileWithByteInformation");
                } 
                else 
                {
				    fileBlock = CommunicationService.Service.DownloadFile(state.FileVersion.fullName, 0, blockSize, false, false);
                }

				// A null reply for block 0 means the version is missing on the server.
				if (fileBlock == null)
				{
					throw new FileMissedOnServerException(state.FileVersion.fullName);
				}

				// Taken from the block-0 reply; the loop below requests blocks 1 through this
				// number.
				int totalBlockCount = (int)fileBlock.blockCount;

                // Block 0 adds no bytes in BlockRestoredHandler; the call only performs the cancel
                // check.
                BlockRestoredHandler(0, totalBlockCount, fileBlock.blockSize, 0);
                if (RestoreInformation != null)
                {
                    // When requested, progress for the current file restarts at zero with the
                    // version's server size as its total.
                    if (RestoreInformation.NullProgressOnNewFile)
                    {
                        RestoreInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
                        RestoreInformation.CurrentFileBeingProcessed.TotalBytes = state.FileVersion.SizeOnServer;
                        if (!RestoreInformation.SkipProgressNotifications)
                        {
                            BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                        }
                    }

                }
                int ticks;
                int failedTryCount = 0;
                
                for (int i = 1; i <= totalBlockCount; i++)
                {
                    bool processNext = true;
                    while (processNext)
                    {
                        try
                        {
                            ticks = Environment.TickCount;
                            if (information != null)
                            {
                                information.AdjustBandwidth();
                                long blockSentBytes;
                                fileBlock = CommunicationService.Service.DownloadFileWithByteInformation(out blockSentBytes, state.FileVersion.fullName, i, blockSize, false, false);
                                information.Bandwidth_ByteSend += blockSentBytes;
								information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("DownloadFileWithByteInformation");
                            }
                            else
                            {
                                fileBlock = CommunicationService.Service.DownloadFile(state.FileVersion.fullName, i, blockSize, false, false);
                            }

                            using (MemoryStream ms = new MemoryStream())
                            {
                                using (BinaryWriter ow = new BinaryWriter(ms))
                                {
                                    // Exactly fileBlock.blockSize bytes of the block's data are
                                    // written to the memory stream that the decryptor reads.
                                    ow.Write(fileBlock.Data, 0, fileBlock.blockSize);
                                    decryptor.DecodeDataBlockRSA(ms);
                                }
                            }
                            // Clearing the counter after each successful block makes the limit
                            // apply to consecutive failures.
                            failedTryCount = 0;

                            ticks = Environment.TickCount - ticks;
                            processNext = false;
							ProcessState.ConnectionLostTime = DateTime.MinValue;
                            ProcessState.RetryCount = 0;
                            if (RestoreInformation != null)
                            {
                                RestoreInformation.CurrentFileBeingProcessed.Retries = ProcessState.RetryCount;
                                BlockRestoredHandler(i, totalBlockCount, fileBlock.blockSize, ticks);
                                if (!RestoreInformation.SkipProgressNotifications)
                                {
                                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                                }
                            }
                        }
                        catch (UserCancelException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // Each failed attempt waits one second and raises the shared retry
                            // count shown in the progress display.
                            Thread.Sleep(1000);
                            ProcessState.RetryCount++;
                            if (RestoreInformation != null)
                            {
                                RestoreInformation.CurrentFileBeingProcessed.Retries = ProcessState.RetryCount;
                                RestoreInformation.TotalFileRetries++;
                                if (!RestoreInformation.SkipProgressNotifications)
                                {
                                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                                }
                            }
                            failedTryCount++;
                            // 20 failures in a row are tolerated; the 21st rethrows the block's
                            // exception to the caller.
                            if (failedTryCount > 20)
                            {
                                processNext = false;
                                throw;
                            }
                        }

                    }
                }
            }
            finally
            {
                // A final progress update is raised whether the download finished or threw.
                if (RestoreInformation != null && RestoreInformation.NullProgressOnNewFile && !RestoreInformation.SkipProgressNotifications)
                {                    
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                }
            }
        }

		/// <summary>
		/// Downloads every block of state.FileVersion into outputStream, decrypting when both
		/// decrypt is set and the version is encrypted. Block 0 returns the block count; blocks 1
		/// to that count are then requested in order. Unlike the decryptor overload, the failure
		/// counter restarts for each block and there is no pause between attempts, so the 11th
		/// failed attempt on one block rethrows.
		/// </summary>
		protected void UnTransferFile(RestoreFileState state, System.IO.Stream outputStream, bool decrypt, BackupRestoreMemento information)
        {
			int blockSize = BackupService.Instance.GetBlockSizeByte();
            try
            {
                FileBlock fileBlock;
                long sentBytes;
                if (information != null)
                {
                    information.AdjustBandwidth();
                    fileBlock = CommunicationService.Service.DownloadFileWithByteInformation(out sentBytes, state.FileVersion.fullName, 0, blockSize, false, false);
                    information.Bandwidth_ByteSend += sentBytes;
					information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("DownloadFileWithByteInformation");
                }
                else
                {
				    fileBlock = CommunicationService.Service.DownloadFile(state.FileVersion.fullName, 0, blockSize, false, false);
                }

                if (fileBlock == null)
                {
					throw new FileMissedOnServerException(state.FileVersion.fullName);
                }

                int totalBlockCount = (int)fileBlock.blockCount;

                BlockRestoredHandler(0, totalBlockCount, fileBlock.blockSize, 0);

                if (RestoreInformation != null)
                {
                    if (RestoreInformation.NullProgressOnNewFile)
                    {
                        RestoreInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
                        RestoreInformation.CurrentFileBeingProcessed.TotalBytes = state.FileVersion.SizeOnServer;
                        if (!RestoreInformation.SkipProgressNotifications)
                        {
                            BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                        }
                    }
                }
                
                // A version stored with encryption type None is written exactly as downloaded.
                bool isNotNone = state.FileVersion.EncryptionType != (int)EncryptionTypeDefinition.None;
                int ticks;
                int failedTryCount;
                // The shared cryptography instance is initialized with a key derived from the
                // account and the version's encryption type before any block is decrypted.
                if (isNotNone)
                {
                    BackupCryptography.GetInstance(null,
						SecretKeyService.GenerateSecretKeyBytes(Singleton<ServiceSettingsEngine>.Instance.Settings.Account, 
                                                    (EncryptionTypeDefinition)state.FileVersion.EncryptionType));
                }
                for (int i = 1; i <= totalBlockCount; i++)
                {
                    // Reset per block, so each block gets its own ten retries.
                    failedTryCount = 0;
                    bool processNext = true;
                    while (processNext)
                    {
                        try
                        {
                            ticks = Environment.TickCount;
                            if (information != null)
                            {
                                information.AdjustBandwidth();
                                long blockSentBytes;
                                fileBlock = CommunicationService.Service.DownloadFileWithByteInformation(out blockSentBytes, state.FileVersion.fullName, i, blockSize, false, false);
                                information.Bandwidth_ByteSend += blockSentBytes;
								information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("DownloadFileWithByteInformation");
                            }
                            else
                            {
                                fileBlock = CommunicationService.Service.DownloadFile(state.FileVersion.fullName, i, blockSize, false, false);
                            }
                            if (decrypt)
                            {
                                if (isNotNone)
                                {
                                    try
                                    {
                                        // The last block is decrypted with the final flag and
                                        // block 1 with the first flag. For three blocks the flags
                                        // are (false, true), (false, false), (true, false).
                                        if (i == totalBlockCount)
                                        {
                                            fileBlock.Data = BackupCryptography.DecryptBlock(fileBlock.Data, true, false);
                                        } 
                                        else
                                        {
                                            fileBlock.Data = BackupCryptography.DecryptBlock(fileBlock.Data, false, i == 1);
                                        }
                                    } catch (Exception de)
                                    {
                                        // Decryption errors are wrapped with the file name and
                                        // block number; like other errors they count toward this
                                        // block's retries.
                                        throw new DecryptionFailedException(state.FileVersion.fullName, i, de);
                                    }
                                }
                            }
							// The whole data array is written, which may differ from blockSize
							// after decryption.
							outputStream.Write(fileBlock.Data, 0, fileBlock.Data.Length);                       

							ticks = Environment.TickCount - ticks;
                            processNext = false;
                            ProcessState.ConnectionLostTime = DateTime.MinValue;
                            ProcessState.RetryCount = 0;
                            if (RestoreInformation != null)
                            {
                                RestoreInformation.CurrentFileBeingProcessed.Retries = ProcessState.RetryCount;
                                BlockRestoredHandler(i, totalBlockCount, fileBlock.blockSize, ticks);
                                if (!RestoreInformation.SkipProgressNotifications)
                                {
                                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                                }
                            }
                        }
                        catch (UserCancelException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // Each failed attempt raises the shared retry counter and the restore
                            // memento's retry totals shown in progress.
                            ProcessState.RetryCount++;
                            if (RestoreInformation != null)
                            {
                                RestoreInformation.CurrentFileBeingProcessed.Retries = ProcessState.RetryCount;
                                RestoreInformation.TotalFileRetries++;
                                if (!RestoreInformation.SkipProgressNotifications)
                                {
                                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                                }
                            }
                            failedTryCount++;
                            // The 11th failure on the same block rethrows, ending the download.
                            if (failedTryCount > 10)
                            {
                                processNext = false;
                                throw;
                            }
                        }

                    }
                }
			}
			finally
			{
                if (RestoreInformation != null && RestoreInformation.NullProgressOnNewFile)
                {
                    if (!RestoreInformation.SkipProgressNotifications)
                    {
                        BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                    }
                }
			}
        }

        protected bool VerifyUpload(long newSize)
        {
			if (Common.BackupHelper.CompareVersions
				(KnownObjects.Framework.Singleton<ServerService>.Instance.Version.ToString(), 3, 10, 2, 0) < 0)
			{
				return CommunicationService.Service.VerifyUpload(0, newSize);
			}

			long newUsedAccountSize = -1;
			var result = CommunicationService.Service.VerifyUploadEx(out newUsedAccountSize, 0, newSize);
			if (newUsedAccountSize > -1)
			{
				Subject.Notify("new-account-usedsize", newUsedAccountSize);
			}
			return result;
        }

		/// <summary>
		/// Picks the newest version whose change and creation dates are both strictly before
		/// restoreDate. Ties on change date go to the later creation date, and on a full tie to the
		/// later array entry. It returns null when the array is empty or no version qualifies.
		/// Example: for restoreDate 10 March, versions changed 1 March and 9 March qualify, and the
		/// 9 March one wins.
		/// </summary>
		public FileVersion SelectSpecificRestoreVersion(FileVersion[] versions, DateTime restoreDate)
		{
			FileVersion selectedFileVersion = null;

			if (versions.Length > 0)
			{
				foreach (FileVersion fv in versions)
				{
					if (fv.dateChanged < restoreDate && fv.dateCreated < restoreDate)
					{
						if (selectedFileVersion != null)
						{
							if (fv.dateChanged > selectedFileVersion.dateChanged)
							{
								selectedFileVersion = fv;
							}
							else
							{
								if (fv.dateChanged == selectedFileVersion.dateChanged)
								{
									if (fv.dateCreated >= selectedFileVersion.dateCreated)
									{
										selectedFileVersion = fv;
									}
								}
							}
						}
						else
						{
							selectedFileVersion = fv;
						}
					}
				}
			}

			return selectedFileVersion;
		}

		/// <summary>
		/// With a restore date the choice is delegated to SelectSpecificRestoreVersion and may be
		/// null. Without one, the last array entry is taken, so the array must not be empty;
		/// RestoreFile checks this before calling.
		/// </summary>
		public FileVersion SelectRestoreVersion(RestoreMemento information, FileVersion[] versions, DateTime restoreDate)
        {
            FileVersion result = null;
			
			if (restoreDate != DateTime.MinValue)
			{
				result = SelectSpecificRestoreVersion(versions, restoreDate);
			}
			else
			{
				result = versions[versions.Length - 1];

				// When the user has not chosen most-recent for all files and there are several
				// versions, a "give-versions" notification lets a listener pick CurrentVersion or
				// switch to most-recent. The choice is stored back into information so later files
				// reuse it.
				if (information != null && !information.MostRecent && versions.Length > 1)
				{
					GiveVersionsData fileVersions = new GiveVersionsData(versions, versions.Length - 1, information.MostRecent);
					Subject.Notify("give-versions", fileVersions);
					information.MostRecent = fileVersions.MostRecentFiles;
					result = fileVersions.MostRecentFiles ? versions[versions.Length - 1] : versions[fileVersions.CurrentVersion];
				}
			}
            return result;
        }

        /// <summary>
        /// Derives the key from the account and the version's encryption type. A version whose
        /// KeyUsed is 0 instead gets the ASCII bytes of a 32-character key generated from the
        /// account user name. The cancel check runs afterwards and may throw.
        /// </summary>
        protected byte[] SelectSecretKey(FileVersion fileVersion)
		{
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { fileVersion }, " ");

            var account = Singleton<ServiceSettingsEngine>.Instance.Settings.Account;
		    var secretKey = SecretKeyService.GenerateSecretKeyBytes(account, (EncryptionTypeDefinition)fileVersion.EncryptionType);

            if (fileVersion.KeyUsed == 0)
		    {
				string newSecretKey = SecretKeyService.GenerateSecretKey(account.UserName, 32);
			    secretKey = Encoding.ASCII.GetBytes(newSecretKey);
		    }

            CheckProcessCanceled();

            return secretKey;
        }

        /// <summary>
        /// Adds restore progress for one downloaded block. It does nothing during backup or
        /// counting, and block 0 only triggers the cancel check. Each later block adds the full
        /// blockSize to the current-file and total counters. For example, three blocks of 65536 add
        /// 196608 bytes, even when the last block is shorter.
        /// </summary>
        public void BlockRestoredHandler(int currentBlock, int totalBlocks, int blockSize, int ticks)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { currentBlock, totalBlocks, blockSize, ticks }, " ");

            if (ProcessState.State == BackuperState.Backuping || ProcessState.State == BackuperState.BackupCounting)
            {
                return;
            }

            if (!CheckProcessCanceled())
            {
                return;
            }

            try
            {
                // Exceptions from the progress update are only logged, so a progress failure never
                // interrupts the download.
                long bytes = blockSize;
                if (currentBlock > 0)
                {
                    RestoreInformation.CurrentFileBeingProcessed.ProcessedBytes += bytes;
                    RestoreInformation.FullFileSendBytes += bytes;
                    RestoreInformation.CurrentFileBeingProcessed.Retries = 0;
					ProcessState.ConnectionLostTime = DateTime.MinValue;
                    ProcessState.RetryCount = 0;
                    // Only positive durations are added; Environment.TickCount wraps around, so a
                    // measured difference can be negative.
                    if (ticks > 0)
                    {
                        RestoreInformation.Ticks += ticks;
                        Tracing.Instance.TraceMessage("Added Ticks: " + ticks);
                    }
                    if (!RestoreInformation.SkipProgressNotifications)
                    {
                        BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { currentBlock, totalBlocks, blockSize, ticks }, " ", e.Message, e.StackTrace);
            }
        }

		/// <summary>
		/// Turns a "block-uploaded" event into backup progress; it is ignored while restoring.
		/// Progress is block-based in ZipPatch mode and byte-based otherwise. Per-block byte totals
		/// and retry resets apply only in Source, Diff and UploadPatch modes.
		/// </summary>
		void BlockBackupedHandler(int currentBlock, int totalBlocks, int blockSize, int ticks)
		{
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { currentBlock, totalBlocks, blockSize, ticks }, " ");

			if (ProcessState.State == BackuperState.Restoring)
			{
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { currentBlock, totalBlocks, blockSize, ticks }, "State == Restoring");
                return;
			}

			// This handler requires a backup memento; in restore states the early return above has
			// already left.
			System.Diagnostics.Trace.Assert(!(BackupInformation == null));

			if (!CheckProcessCanceled())
			{
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { currentBlock, totalBlocks, blockSize, ticks }, "Process Canceled");
				return;
			}

			try
			{
				long bytes = blockSize;
				if (currentBlock >= 0)
				{
					if (CurrentFileBackupMode == BackupMode.ZipPatch)
					{
						// In ZipPatch mode progress counts blocks, not bytes. The first event
						// fixes the total as the blocks still to go, and later events measure
						// progress from that starting point. Example: totalBlocks 10 with first
						// currentBlock 4 sets TotalBytes 6 and ProcessedBytes 0; currentBlock 7
						// then gives 7 - (10 - 6) = 3.
						if (BackupInformation.CurrentFileBeingUploaded.TotalBytes == 0)
						{
							BackupInformation.CurrentFileBeingUploaded.TotalBytes = totalBlocks - currentBlock;
						}
						BackupInformation.CurrentFileBeingUploaded.ProcessedBytes = currentBlock - (totalBlocks - BackupInformation.CurrentFileBeingUploaded.TotalBytes);
					}
					else
					{
						// Other modes report bytes as blockSize times the block number, e.g. block
						// 3 of 65536 gives 196608.
						BackupInformation.CurrentFileBeingUploaded.ProcessedBytes = bytes*currentBlock;
					}
					
					if (CurrentFileBackupMode == BackupMode.Source || CurrentFileBackupMode == BackupMode.UploadPatch || CurrentFileBackupMode == BackupMode.Diff)
					{
						if (ticks > 0)
						{
							BackupInformation.Ticks += ticks;
							Tracing.Instance.TraceMessage("Added Ticks: " + ticks);
						}
						
						// Full-file modes add to the full-file byte total, patch uploads to the
						// patch total; both clear the retry state because the block arrived.
						if (CurrentFileBackupMode == BackupMode.Source || CurrentFileBackupMode == BackupMode.Diff)
						{
							BackupInformation.FullFileSendBytes += bytes;
							BackupInformation.CurrentFileBeingUploaded.Retries = 0;
							ProcessState.ConnectionLostTime = DateTime.MinValue;
							ProcessState.RetryCount = 0;
						}

						if(CurrentFileBackupMode == BackupMode.UploadPatch)
						{
							BackupInformation.PatchFileSendBytes += bytes;
							BackupInformation.CurrentFileBeingUploaded.Retries = 0;
							ProcessState.ConnectionLostTime = DateTime.MinValue;
							ProcessState.RetryCount = 0;
						}
					}
					
					if (!BackupInformation.SkipProgressNotifications)
					{
						// A progress update is raised only when the value grew since the last
						// report, or is zero at the start of a file, which avoids repeated
						// identical updates.
						if (BackupInformation.CurrentFileBeingUploaded.ProcessedBytes - LastCurrentProcessedBytes > 0 || BackupInformation.CurrentFileBeingUploaded.ProcessedBytes == 0)
						{
							LastCurrentProcessedBytes = BackupInformation.CurrentFileBeingUploaded.ProcessedBytes;
							BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(
								BackupInformation, true, BackupService.ProcessType.Backup));
						}
					}
				}
			}
			catch (Exception e)
			{
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { currentBlock, totalBlocks, blockSize, ticks }, "", e.Message, e.StackTrace);
            }
		}

        /// <summary>
        /// For faults carrying ExceptionDetail, finds the first "BAWS" followed by six digits
        /// anywhere in the exception text and splits it into two three-digit codes. For example,
        /// "BAWS123456" gives eBase 123 and eSub 456. Any other exception, or no match, leaves both
        /// at 0.
        /// </summary>
        private void ParseException(Exception e, out int eBase, out int eSub)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { e, "eBase", "eSub" }, "");

            eBase = 0;
            eSub = 0;
            if (e is FaultException<System.ServiceModel.ExceptionDetail>)
            {
                Regex aRegex = new Regex(@"BAWS(?<base>[0-9]{3})(?<sub>[0-9]{3})");
                MatchCollection aMatch = aRegex.Matches(e.ToString());

                if (aMatch.Count > 0)
                {
                    if (aMatch[0].Groups["base"] != null)
                    {
                        eBase = int.Parse(aMatch[0].Groups["base"].ToString());
                    }
                    if (aMatch[0].Groups["sub"] != null)
                    {
                        eSub = int.Parse(aMatch[0].Groups["sub"].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Decides what to do with a backup or restore failure and then does it. The action starts
        /// as SKIP and is upgraded to RETRY or ABORT by the exception type. ABORT records the
        /// failure and rethrows. SKIP counts and reports the file. RETRY waits and then calls
        /// BackupFile or RestoreFile again from inside this method, so each retry nests one call
        /// deeper until the retry limit below forces an abort.
        /// </summary>
        public void ProcessException(Exception e, object data, string extraData, BackupRestoreMemento backupRestoreInfo, ResourceFileType resourceFileType)
        {
            Exception aSouceException = e;

            bool IsUploadEx = false;
            if (aSouceException is UploadException)
            {
                IsUploadEx = true;
            }

            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { e, data, extraData, backupRestoreInfo }, "");

            // An UploadException is judged by its inner exception; the outer one is still
            // consulted below for its SkipFile flag.
            Exception exception = IsUploadEx ? aSouceException.InnerException : aSouceException;

            ProcessExceptionAction action = ProcessExceptionAction.SKIP;
            bool isBackuping = ProcessState.State == BackuperState.Backuping;
            bool isRestoring = ProcessState.State == BackuperState.Restoring;
            CustomFileInfo backupFile = data as CustomFileInfo;
            ServerFile serverFile = data as ServerFile;

            // Once the process is canceled, the stored cancel reason replaces the exception, so
            // the cancel reason is what gets classified and possibly rethrown.
            if (IsCanceled)
            {
                exception = ProcessState.CancelReason;
            }

			ProcessState.LastException = exception;

			int eBase, eSub;
			Exception logSendException;

            if (exception is FaultException<System.ServiceModel.ExceptionDetail>)
            {
                // Security faults are treated as transient and retried.
                if (exception.Message.IndexOf("SecurityFault", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    action = ProcessExceptionAction.RETRY;
                }
                else
                {
                    ParseException(exception, out eBase, out eSub);
                    switch (eBase)
                    {
						case (int)ServerExceptionType.UserAdminLimits:
						{
							// For admin-limit faults, sub-codes 901 to 905 are retried, and 905
							// first waits three seconds; other sub-codes keep the SKIP action.
							if (eSub == 905)
								System.Threading.Thread.Sleep(3000);

							if (eSub >= 901 && eSub <= 905)
								action = ProcessExceptionAction.RETRY;
						}
                        break;
						case (int)ServerExceptionType.InvalidSession:
						{
							// An invalid session cannot be recovered by retrying the same file, so
							// the whole process is aborted.
							action = ProcessExceptionAction.ABORT;
						}
                        break;
						case (int)ServerExceptionType.InvalidAccount:
						{
							// For invalid credentials a new sign-in is attempted with the stored
							// account, and its outcome is ignored; every invalid-account fault is
							// then retried.
							if (eSub == (int)InvalidAccountExceptionType.InvalidCredentials)
							{
								Singleton<CommunicationService>.Instance.TrySignIn(
									Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName,
									Singleton<ServiceSettingsEngine>.Instance.Settings.Account.Password, false, out logSendException);
							}

							action = ProcessExceptionAction.RETRY;
						}
                        break;
                    }
                }
            }
            else
            {
                if (exception is UserCancelException)
                {
                    // User cancellation aborts the process.
                    action = ProcessExceptionAction.ABORT;
                }
                else
                {
                    if (exception is CancelException)
                    {
                        var ce = exception as CancelException;
                        // A broken connection is retried and application termination aborts; any
                        // other cancel reason keeps SKIP.
                        switch (ce.Reason)
                        {
                            case BackuperCancelReason.ConnectionBroken:
                                action = ProcessExceptionAction.RETRY;
                                break;
                            case BackuperCancelReason.ApplicationTerminated:
                                action = ProcessExceptionAction.ABORT;
                                break;
                        }
                    }
                    else
                    {
                        if (exception is CryptographicException)
                        {
                            action = ProcessExceptionAction.RETRY;
                        }
						else if (exception is System.Net.WebException)
						{
							// Web errors are retried. Receive and connect failures start a
							// lost-connection clock on the first occurrence and abort once it is
							// older than ConnectionLostTimeout minutes. For example, with a
							// 5-minute timeout and the first loss at 10:00, a failure at 10:06
							// aborts. Successful operations throughout this class reset the clock
							// to MinValue.
							var we = exception as System.Net.WebException;

							DateTime lastReceiveTime = ProcessState.ConnectionLostTime;
							action = ProcessExceptionAction.RETRY;
							if (we.Status == System.Net.WebExceptionStatus.ReceiveFailure || we.Status == System.Net.WebExceptionStatus.ConnectFailure)
							{
								if (lastReceiveTime == DateTime.MinValue)
								{
									ProcessState.ConnectionLostTime = DateTime.Now;
								}
								else
								{
									if (lastReceiveTime.AddMinutes(Singleton<ServiceSettingsEngine>.Instance.Settings.ConnectionLostTimeout) < DateTime.Now)
									{
										action = ProcessExceptionAction.ABORT;
									}
								}
							}
						}
						else if (exception is System.Net.Sockets.SocketException)
						{
							// Socket errors are treated as transient and retried.
							action = ProcessExceptionAction.RETRY;
						}
                        else if (exception is NullReferenceException)
                        {
                            // A null reference is retried only when its stack trace contains the
                            // named security signature frame; any other null reference keeps SKIP.
                            if (exception.StackTrace.IndexOf("Microsoft.Web.Services2.Security.SignatureReference", System.StringComparison.OrdinalIgnoreCase) > 0)
                            {
                                action = ProcessExceptionAction.RETRY;
                            }
                        }
                        else if (exception is FileMissedOnServerException && ((FileMissedOnServerException)exception).ThrowStep == MissedFileThrowStep.CheckSumCalculation)						
                        {
                            // When the server reports a checksum failure, the version just
                            // uploaded is deleted and the file is retried up to three times,
                            // counted per full name. The first failure stores 1, the second and
                            // third raise it to 2 and 3, each with a retry. The fourth finds 3 >
                            // 2, removes the entry and leaves SKIP, so a later run starts counting
                            // again.
                            TryDeleteJustUploadedFile((FileMissedOnServerException)exception, backupFile);
                            if (RetriesWhenCheckSumFails.ContainsKey(backupFile.FullName))
                            {
                                int retries = RetriesWhenCheckSumFails[backupFile.FullName];

                                if (retries > 2)
                                {
                                    RetriesWhenCheckSumFails.Remove(backupFile.FullName);
                                }
                                else
                                {
                                    RetriesWhenCheckSumFails[backupFile.FullName] = RetriesWhenCheckSumFails[backupFile.FullName] + 1;
                                    action = ProcessExceptionAction.RETRY;
                                }
                            }
                            else
                            {
                                RetriesWhenCheckSumFails.Add(backupFile.FullName, 1);
                                action = ProcessExceptionAction.RETRY;
                            }
                            
                            if (action == ProcessExceptionAction.RETRY)
                            {
                                Diagnostics.Log(String.Format("Retry for file {0}, because of error in check sum calculation.", backupFile.FullName));
                            }
                        }
                    }
                }
            }

            // SkipFile on the outer UploadException overrides every earlier decision, including
            // ABORT.
            if (e is UploadException && ((UploadException)e).SkipFile)
            {
                action = ProcessExceptionAction.SKIP;
            }

            if (ProcessExceptionAction.RETRY == action)
            {
                Diagnostics.Log(String.Format("Retry BackupStrategyBase. Retry count {0}", ProcessState.RetryCount));
                Diagnostics.Log(new object[0], exception);

                // After 15 retries the communication service is restarted before each further
                // attempt. Past 20, the counters are cleared and the action becomes ABORT; for
                // example, a count of 16 restarts the service and a count of 21 aborts.
                if (ProcessState.RetryCount > 15)
                {
                    Singleton<CommunicationService>.Instance.RestartService();
                }
                
                if (ProcessState.RetryCount > 20)
                {
					ProcessState.ConnectionLostTime = DateTime.MinValue;
					ProcessState.RetryCount = 0;
                    action = ProcessExceptionAction.ABORT;
                }
                 
                ProcessState.RetryCount++;
            }

            switch (action)
            {
                // Abort clears the retry state, runs the backup or restore abort handling, marks
                // the process failed and canceled, then rethrows the classified exception to the
                // caller.
                case ProcessExceptionAction.ABORT:
					ProcessState.ConnectionLostTime = DateTime.MinValue;
					ProcessState.RetryCount = 0;
				    if(isBackuping) ProcessExceptionActionAbortBackup(exception, backupFile.Name, data, resourceFileType);
				    if(isRestoring) ProcessExceptionActionAbortRestore(exception, serverFile.Name, data, extraData, resourceFileType);
                    ProcessState.Status = BackuperStateStatus.Failed;
                    ProcessState.Canceled = true;
                    throw exception;
                // Skip clears the retry state so the next file starts fresh, then counts and
                // reports this one.
                case ProcessExceptionAction.SKIP:
					ProcessState.ConnectionLostTime = DateTime.MinValue;
					ProcessState.RetryCount = 0;
					if(isBackuping) ProcessExceptionActionSkipBackup(exception, backupFile.FullName, data, extraData, resourceFileType);
					if(isRestoring) ProcessExceptionActionSkipRestore(exception, serverFile.Name, data, extraData, resourceFileType);
                    break;
                default:
					// Retries wait two seconds and then call BackupFile or RestoreFile again;
					// their return value is not passed back to the original caller.
					System.Threading.Thread.Sleep(2000);
					if (isBackuping) ProcessExceptionActionRetryBackup(exception, data, extraData, resourceFileType);
					if (isRestoring) ProcessExceptionActionRetryRestore(exception, data, extraData);
                    break;
            }
        }

        /// <summary>
        /// Reports false instead of throwing when the file is missing, after logging a warning.
        /// </summary>
        private bool IsFileZeroLength(CustomFileInfo localFile)
        {
            bool result = false;
            try
            {
                result = localFile.Length == 0;
            }
            catch (FileNotFoundException exception)
            {
                LoggerService.LogWarning(String.Format("Failed to determine length. File: {0}, FileTyep: {1}", localFile.FullName, localFile.GetType()),exception );
            }
            return result;
        }

        /// <summary>
        /// Deletes the uploaded version only when EncryptAndTransferFile attached it to the
        /// exception and its full name matches the server file that failed the checksum.
        /// </summary>
        private void TryDeleteJustUploadedFile(FileMissedOnServerException exception, CustomFileInfo localFile)
        {
            if (exception.FileVersion != null)
            {
                var justUploadedFile = exception.FileVersion;

				if (justUploadedFile.fullName == exception.ServerFileName)
				{
					CommunicationService.Service.DeleteVersionEx(justUploadedFile, true);
				}
            }
        }

        /// <summary>
        /// Reports an aborted backup: it refreshes progress and creates a NotificationTask to back
        /// up again. Without a current scheduled task the resource is named together with filter
        /// settings read from the task data; otherwise the scheduled task is named. It then logs
        /// the abort and sends a BackupAborted warning.
        /// </summary>
        private void ProcessExceptionActionAbortBackup(Exception e, string resource, object data, ResourceFileType resourceFileType)
        {
            string additionalInfo = String.Empty;

			BackupInformation.CurrentFileBeingProcessed.Retries = 0;
			if (!BackupInformation.SkipProgressNotifications)
			{
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
			}

            var currentTask = Singleton<SchedulerService>.Instance.CurrentTask;

            // The filter type and items are read from the current task's plugin settings; without
            // a task they fall back to defaults.
            var filterType = currentTask != null ? ObjectSerializer.DeserializeObject<DataFilterType>(currentTask.PluginTask.Get("FilterType")) : default(DataFilterType);
            var filterItems = currentTask != null ? ObjectSerializer.DeserializeObject<List<FilterItem>>(currentTask.PluginTask.Get("Filter")) : null;

            if (currentTask == null)
            {
                new NotificationTask(TaskType.BackupResourceAgain, resource, ProcessState.ProcessInformation.CurrentFileBeingProcessed.Name, filterType, filterItems);
            }
            else
            {
                new NotificationTask(TaskType.BackupScheduleTaskAgain, currentTask.TaskName, ProcessState.ProcessInformation.CurrentFileBeingProcessed.Name);
            }

            var userException = e as UserCancelException;
			// A user cancel is logged as information; any other cause as a warning with the
			// exception attached.
			if (userException != null)
			{
                Tracing.Instance.TraceStack(userException.ToString());
				EventLogWriter.WriteInformation(ResourceStrings.GetString("ACTION_CANCELED_BY_USER"), LogAction.BackupResources, EventLogHelper.GetLogType(resourceFileType));
			}
			else
			{
                Tracing.Instance.TraceStack(additionalInfo + "\r\n" + e);
				EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("BACKUP_FAILED"), resource), e, LogAction.BackupResources, EventLogHelper.GetLogType(resourceFileType));
			}

			Subject.Notify("backup-warning", new SkipInfo(resource, EventLogHelper.GetResourceType(resourceFileType),
                                       e.Message, SkipGroup.BackupAborted));
        }

        /// <summary>
        /// Restore counterpart of the backup abort: it refreshes progress, creates a
        /// NotificationTask to restore the resource or its folder again with the root folder from
        /// extraData, logs, and sends a "restore-warning".
        /// </summary>
        private void ProcessExceptionActionAbortRestore(Exception e, string resource, object data, string extraData, ResourceFileType resourceFileType)
        {
            string additionalInfo = String.Empty;

            var serverFile = data as ServerFile;

			RestoreInformation.CurrentFileBeingProcessed.Retries = 0;
			if (!RestoreInformation.SkipProgressNotifications)
			{
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
			}

			// The resource and the server file's own name are compared to choose between restoring
			// one resource or its whole folder again.
			if (Win32Helper.IsSamePath(serverFile.Name, resource))
            {
				new NotificationTask(TaskType.RestoreResourceAgain, resource, extraData);
            }
            else
            {
				new NotificationTask(TaskType.RestoreFolderAgain, resource, extraData);
            }

            var userException = e as UserCancelException;
			if (userException != null)
			{
                Tracing.Instance.TraceStack(userException.ToString());
				EventLogWriter.WriteInformation(ResourceStrings.GetString("ACTION_CANCELED_BY_USER"), LogAction.RestoreResources, EventLogHelper.GetLogType(resourceFileType));
			}
			else
			{
                Tracing.Instance.TraceStack(additionalInfo + "\r\n" + e);
                EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("RESTORE_FAILED"), resource), e, LogAction.RestoreResources, EventLogHelper.GetLogType(resourceFileType));
			}

			Subject.Notify("restore-warning", new SkipInfo(resource, EventLogHelper.GetResourceType(resourceFileType),
                                       e.Message, SkipGroup.Unknown));
        }

        /// <summary>
        /// For a resource found in BackupedFiles, the file is counted as skipped, a successful
        /// status is downgraded to Completed, and a warning is logged. Any other resource is logged
        /// and, for non-local backups, added to the skip collector with its size parsed from
        /// extraData. For example, "1048576" records a 1 MB resource. Any error here, including a
        /// non-numeric extraData, marks the whole process Failed.
        /// </summary>
        private void ProcessExceptionActionSkipBackup(Exception e, string resource, object data, string extraData, ResourceFileType resourceFileType)
        {
            try
            {
                if (BackupedFiles.Contains(resource))
                {
                    var backupFile = data as CustomFileInfo;

			        BackupInformation.SkippedFileProcessedFiles++;
			        BackupInformation.SkippedFileProcessedBytes += backupFile.Length;

    				BackupInformation.CurrentFileBeingProcessed.Retries = 0;
				
                    // One skipped file means the run can no longer count as fully successful.
                    if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
                    {
                        ProcessState.Status = BackuperStateStatus.Completed;
                    }

                    Subject.Notify("backup-warning", new SkipInfo(resource, EventLogHelper.GetResourceType(resourceFileType),
                                                                                       e.Message, SkipGroup.Exception));
    			    if (!BackupInformation.SkipProgressNotifications)
    			    {				
    				    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
    			    }

    				EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_BACKUP_FAILED_DESC"), resource), e,
    				    LogAction.BackupResources, EventLogHelper.GetLogType(resourceFileType));
                }
                else
                {
					EventLogWriter.WriteWarning(e.Message, e, LogAction.BackupResources, EventLogHelper.GetLogType(resourceFileType));
					Subject.Notify("backup-warning", new SkipInfo(resource, EventLogHelper.GetResourceType(resourceFileType),
																					   e.Message, SkipGroup.Exception));
                    if (!BackupInformation.IsLocalBackup)
                    {
                        SkipResouresCollector.AddResource(resource, long.Parse(extraData), BackupInformation.currentPluginMethod);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessState.Status = BackuperStateStatus.Failed;
                EventLogWriter.WriteError("Error processing exception '" + e.Message + "' while skipping " + resource, ex, LogAction.BackupResources, EventLogHelper.GetLogType(resourceFileType));
            }
        }

        /// <summary>
        /// Counts the server file and its size as skipped, downgrades a successful status to
        /// Completed, logs the failure and sends the resource name and message as a
        /// "restore-warning".
        /// </summary>
        private void ProcessExceptionActionSkipRestore(Exception e, string resource, object data, string extraData, ResourceFileType resourceFileType)
        {
            var serverFile = data as ServerFile;			

			RestoreInformation.CurrentFileBeingProcessed.Retries = 0;
			if (!RestoreInformation.SkipProgressNotifications)
			{
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
			}

			RestoreInformation.SkippedFileProcessedFiles++;
			RestoreInformation.SkippedFileProcessedBytes += serverFile.Size;
			if (!RestoreInformation.SkipProgressNotifications)
			{
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
			}

			EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC"), resource), e,
				LogAction.RestoreResources, EventLogHelper.GetLogType(resourceFileType));
			if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
			{
				ProcessState.Status = BackuperStateStatus.Completed;
			}
            if (e != null)
                Subject.Notify("restore-warning", resource + "\n" + e.Message);
		}

        /// <summary>
        /// Updates the retry counters and then backs up the file again as a first try. The file's
        /// current length is passed as the original size for the new attempt.
        /// </summary>
        private void ProcessExceptionActionRetryBackup(Exception e, object data, string extraData, ResourceFileType resourceFileType)
        {
            var backupFile = data as CustomFileInfo;			

			BackupInformation.CurrentFileBeingProcessed.Retries = ProcessState.RetryCount;
			BackupInformation.TotalFileRetries++;
			if (!BackupInformation.SkipProgressNotifications)
			{
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
			}

			Tracing.Instance.TraceStack("RETRY: " + ProcessState.RetryCount + "\r\nBACKUPFILE: " + backupFile.FullName + "\r\nEXCEPTION:\r\n" + e);	
			BackupFile(backupFile, backupFile.Length, true, resourceFileType);
        }

        /// <summary>
        /// When the failed file is the same object that RestoreFile remembered, the retry reuses
        /// its state, date and overwrite choice so the same version is restored. Otherwise a
        /// default restore of the newest version runs. extraData is the root folder path.
        /// </summary>
        private void ProcessExceptionActionRetryRestore(Exception e, object data, string extraData)
        {
            var serverFile = data as ServerFile;

			RestoreInformation.CurrentFileBeingProcessed.Retries = ProcessState.RetryCount;
			RestoreInformation.TotalFileRetries++;
			if (!RestoreInformation.SkipProgressNotifications)
			{
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(RestoreInformation, true, BackupService.ProcessType.Restore));
			}

			Tracing.Instance.TraceStack("RETRY: " + ProcessState.RetryCount + "\r\nRESTOREFILE: " + serverFile.Computer + "\\"
				+ serverFile.Directory + "\\" + serverFile.FileName + "\r\nEXCEPTION:\r\n" + e);
			if (serverFile == retryRestoreFile)
			{
				RestoreFile(new CustomDirectoryInfo(extraData), serverFile, retryRestoreState, retryRestoreDate, retryRestoreOverwrite);
			}
			else
			{
				RestoreFile(new CustomDirectoryInfo(extraData), serverFile);
			}
        }

        /// <summary>
        /// Uses the block size configured in BackupService.
        /// </summary>
        protected void TransferFile(string serverFileName, string skipFileName, bool skip, RemoteCheckSums remoteCS, TransferSystem transfer, BackupEncryptor encryptor, Stream inputStream, bool encrypt, bool countFileSize)
        {
            TransferFile(serverFileName, skipFileName, skip, remoteCS, transfer, encryptor, inputStream, BackupService.Instance.GetBlockSizeByte(), encrypt, countFileSize);
        }

        /// <summary>
        /// Streams inputStream to the server in blocks of transferBufferSize, encrypting each read
        /// when encrypt is set. With skip, the buffer holds two blocks so a window can slide over
        /// it and search remoteCS for blocks the server already has. Matches become SkipBlock calls
        /// and the rest is sent as data, with every sent byte fed to the MD5. The loop runs until
        /// no unread or carried-over bytes remain, and InsureThatFileUloadedRight then compares
        /// hashes.
        /// </summary>
        protected void TransferFile(string serverFileName, string skipFileName, bool skip, RemoteCheckSums remoteCS, TransferSystem transfer, BackupEncryptor encryptor, Stream inputStream, int transferBufferSize, bool encrypt, bool countFileSize)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { serverFileName, skipFileName, skip, remoteCS, transfer, encryptor, "inputStream", transferBufferSize, encrypt, countFileSize }, string.Empty);

			int blockSize = transferBufferSize;
            long localSize = 0;
            localSize = inputStream.Length;
			int dataIndex = 0;            
            // blockCount is the index of the last block. For example, 10 bytes in blocks of 4 give
            // 2 (blocks 0 to 2), and 8 bytes give 1 (blocks 0 and 1). An empty stream gives -1,
            // but then the loop never runs.
            int blockCount = (int)(localSize / blockSize);
            if(localSize % blockSize == 0) blockCount--;
            int currentBlock = 0;
            byte[] block;

            bool discover = true;

			// The stub is used when checksums are turned off, so the final hash comparison below
			// is skipped as well.
			IMd5Calculator md5;
            if (BackupService.Instance.DoCalculateChecksum)
            {
                md5 = new Md5Calculator();
            }
            else
            {
                md5 = new Md5CalculatorStub();
            }

            // In skip mode the buffer is twice the block size, so one full window can be tested at
            // every offset across a block's worth of positions.
            if (skip)
                block = new byte[blockSize << 1];
            else
                block = new byte[blockSize];

            // currentBlock is 0 here, so this rewinds to the start of the stream and localSize
            // keeps the full length.
            long offset = (long)currentBlock * (long)blockSize;
            inputStream.Seek(offset, SeekOrigin.Begin);
            
			localSize -= offset;

            int maxDataLength = skip ? blockSize << 1 : blockSize;

			// The shared cryptography instance is initialized with the account's AES key before
			// any block is encrypted.
			BackupCryptography.GetInstance(null,
                SecretKeyService.GenerateSecretKeyBytes(Singleton<ServiceSettingsEngine>.Instance.Settings.Account,
                                        EncryptionTypeDefinition.AES));

            // dataIndex counts bytes carried over from the previous buffer to its start, so the
            // loop continues while either unread or carried bytes remain.
            while (localSize + dataIndex > 0)
            {
				int readBufferSize = 0;
				long onePartCheckSum = 0;
				int initialPartOffset = 0;

				byte[] initialPart = new byte[blockSize];

			    // Reads enough to fill the buffer after the carried bytes. On the last read the
			    // buffer shrinks to exactly carried plus remaining bytes. For example, with a
			    // 4-byte block and no skip, 10 bytes are read as 4, 4 and then a 2-byte buffer.
			    if (localSize > (maxDataLength - dataIndex))
                {
				    readBufferSize = maxDataLength - dataIndex;
                }
                else
                {
                    readBufferSize = (int)localSize;
                    var oldBlock = block;
                    block = new byte[localSize + dataIndex];
                    Array.Copy(oldBlock, 0, block, 0, Math.Min(oldBlock.Length, block.Length));
                }

                if (encrypt)
                {
                    inputStream.Read(block, dataIndex, readBufferSize);
                    // The final flag is set when currentBlock reaches the last index; currentBlock
                    // advances only when a whole block is sent without skipping.
                    block = BackupCryptography.EncryptBlock(block, (blockCount == currentBlock));
                }
                else
                {
                    inputStream.Read(block, dataIndex, readBufferSize);
                }

				// Tracks the bytes still unread in the stream.
				localSize -= readBufferSize;

				// At the start of a search the weak checksum of the first block-sized window is
				// computed from scratch.
				if (discover && skip)
				{
				    int initialPartLength = Math.Min(blockSize, block.Length);
					initialPart = new byte[initialPartLength];
					Array.Copy(block, 0, initialPart, 0, initialPartLength);
					onePartCheckSum = ChecksumCounter.CalculateWeakChecksum(initialPart);
					initialPartOffset = 0;
				}
				else
				{
					initialPartOffset = 0;
				}

                // In skip mode with more than one block of data buffered, the window slides from
                // offset 0 to length, the last start that still leaves a full block.
                if (skip && block.Length != initialPart.Length)
                {
                    int length = readBufferSize + dataIndex - blockSize;                    

					int blockIndex = initialPartOffset;
					for (; blockIndex <= length; blockIndex++)
                    {
						// The window at offset 1 gets a fresh weak checksum; later offsets roll it
						// forward by removing the byte that left and adding the byte that entered.
						if (blockIndex > 0)
						{
							if (blockIndex == 1)
							{
								initialPart = new byte[blockSize];
								Array.Copy(block, blockIndex, initialPart, 0, blockSize);
								onePartCheckSum = ChecksumCounter.CalculateWeakChecksum(initialPart);
                            }
							else
								onePartCheckSum = ChecksumCounter.CalculateRollingChecksum(onePartCheckSum, block[blockIndex - 1], block[blockIndex + blockSize - 1], blockSize);
						}
						int blocksSkipped;
                        if (ChecksumCounter.CompareRollingChecksum(block, onePartCheckSum, blockIndex, blockSize, remoteCS, out blocksSkipped))
                        {
                            // On a match, the unmatched bytes before the window are sent as
                            // literal data and hashed, then the matched blocks are skipped. Bytes
                            // after the window move to the buffer start. For example, with 4-byte
                            // blocks, an 8-byte buffer and a match at 2: bytes 0 to 1 are sent and
                            // bytes 6 to 7 carry over as dataIndex 2.
                            if (blockIndex > 0)
                            {
                                initialPart = new byte[blockIndex];
                                Array.Copy(block, 0, initialPart, 0, blockIndex);
                                transfer.SendBlock(initialPart, BackupInformation);
                                md5.Calculate(initialPart);
                            }
                            transfer.SkipBlock(blocksSkipped, blockSize, BackupInformation, false);
                            dataIndex = block.Length - blockSize - blockIndex;
                            Array.Copy(block, blockSize + blockIndex, block, 0, dataIndex);
							discover = true;
                            break;
                        }
                    }

					// With no match anywhere, a Patch upload switches to ZipPatch and restarts its
					// progress. The first block is sent as literal data and the rest carries over
					// for the next search.
					if (blockIndex > length)
					{
						if (CurrentFileBackupMode == BackupMode.Patch)
						{
							CurrentFileBackupMode = BackupMode.ZipPatch;
							BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
							BackupInformation.CurrentFileBeingProcessed.TotalBytes = 0;
							if (!BackupInformation.SkipInitialNotifications)
								Subject.Notify("zipping-file", BackupInformation.CurrentFileBeingProcessed.Name);
						}

                        initialPart = new byte[blockSize];
						Array.Copy(block, 0, initialPart, 0, blockSize);
                        transfer.SendBlock(initialPart, BackupInformation);
                        md5.Calculate(initialPart);
                        dataIndex = block.Length - blockSize;
                        Array.Copy(block, blockSize, block, 0, dataIndex);
                        // discover is cleared when the buffer was completely full (length equals
                        // blockSize) and set otherwise.
                        discover = !(length == blockSize);
                    }
                }
                else
                {
					int blocksSkipped;
                    // A buffer no larger than one block, or any buffer when skip is off, is tested
                    // once as a whole in skip mode; a match is skipped, and anything else is sent
                    // as a numbered block with the retry state cleared.
                    if (skip && ChecksumCounter.CompareRollingChecksum(block, onePartCheckSum, 0, blockSize, remoteCS, out blocksSkipped))
                    {
						transfer.SkipBlock(blocksSkipped, block.Length, BackupInformation, false);
                    }
                    else
                    {
						SendBlock(transfer, serverFileName, block, transferBufferSize, currentBlock, blockCount, countFileSize, md5);
                        ProcessState.ConnectionLostTime = DateTime.MinValue;
                        ProcessState.RetryCount = 0;
                        currentBlock++;
                    }
                    // Nothing carries over after this branch, so the next buffer starts empty.
                    dataIndex = 0;
                }
            }

            // Verification runs only after every block has been sent or skipped.
            InsureThatFileUloadedRight(serverFileName, md5);
        }
        
		/// <summary>
		/// Sends one block and adds it to the MD5 in send order. A block longer than blocksize is
		/// split into two parts numbered currentBlockNumber and currentBlockNumber + 1, and the
		/// total is raised by one. For example, a 6-byte block with blocksize 4 goes out as 4 bytes
		/// and then 2.
		/// </summary>
		private void SendBlock(TransferSystem transfer, string serverFileName, byte[] content, int blocksize, int currentBlockNumber, int totalBlocknumber, bool countFileSize, IMd5Calculator md5, bool piggyback = false)
        {
            if (content.Length > blocksize)
            {
				byte[] block =
					(from c in content
					 select c).Take(blocksize).ToArray();
				transfer.SendBlock(serverFileName, block, currentBlockNumber, totalBlocknumber + 1, piggyback, countFileSize, BackupInformation);
				md5.Calculate(block);
				block =
					(from c in content
					 select c).Skip(blocksize).ToArray();
				transfer.SendBlock(serverFileName, block, currentBlockNumber + 1, totalBlocknumber + 1, piggyback, countFileSize, BackupInformation);
				md5.Calculate(block);
            }
            else
            {
                transfer.SendBlock(serverFileName, content, currentBlockNumber, totalBlocknumber, piggyback, countFileSize, BackupInformation);
                md5.Calculate(content);
            }
        }

		/// <summary>
		/// Asks the server for the checksum of the uploaded file using the newest protocol that
		/// ServerVersion supports, all under a timeout override. From 4.1.6.4861 a calculation task
		/// is started and polled, sleeping 5, 10, 20 and so on up to 5120 ms, after which the wait
		/// stays at 5120 ms. From 4.1.2.3843 the checksum is calculated in one call. Older servers
		/// return a stored upload checksum that is treated as OK.
		/// </summary>
		private ChecksumInfo GetFileChecksum(string serverFileName)
		{
			int retry = 5;
			var state = new ChecksumInfo();
			using (var timeoutOverride =
				TimeoutOverrideExtension.TimeoutOverride(CommunicationService.Service, null, 24d))
			{
				if (ServerVersion >= new Version(4, 1, 6, 4861))
				{
					state = CommunicationService.Service.StartFileChecksumCalculationTask(serverFileName);
					if (state != null)
					{
						string checksumInfoId = state.SessionKey;
                        // Polling stops when the result is no longer InProgress or the server
                        // returns null; a null result is passed back to the caller.
                        while(state != null && state.State == ChecksumInfoState.InProgress)
						{
							state = RetryProcessHelper.GetFileChecksumCalculationResult(checksumInfoId);
							if (state != null && state.State == ChecksumInfoState.InProgress)
							{
								Thread.Sleep(retry);
								if (retry < 3000)
								{
									retry *= 2;
								}
							}
						}
					}
					
				}
				else if (ServerVersion >= new Version(4, 1, 2, 3843))
				{
					state = CommunicationService.Service.CalculateChecksum(serverFileName, true);
				}
				else
				{
					state.State = ChecksumInfoState.OK;
					state.ChecksumValue = CommunicationService.Service.GetUploadChecksumForFile(serverFileName);
				}
			}
			return state;
		}

        /// <summary>
        /// Runs only when checksums are on. A failure while fetching the server checksum is logged
        /// and leaves a default result instead of throwing. A hash mismatch throws unless the
        /// server hash is null or empty, in which case only a warning is logged. A Failed state
        /// throws FileMissedOnServerException, which ProcessException retries up to three times per
        /// file.
        /// </summary>
        private void InsureThatFileUloadedRight(string serverFileName, IMd5Calculator md5)
        {
            if (BackupService.Instance.DoCalculateChecksum)
            {
				var checkSumResult = new ChecksumInfo();
				try
				{
					checkSumResult = GetFileChecksum(serverFileName) ?? new ChecksumInfo();
				}
				catch (Exception e)
				{
					LoggerService.LogWarning("Server encounter problems during check sum calculation for file: " + serverFileName, e);
				}
				switch (checkSumResult.State)
				{
					case ChecksumInfoState.OK:
					{
						if (md5.Hash != checkSumResult.ChecksumValue)
						{
							string message = String.Format("Error during upload file {0}. Hash calculated on client side is not equal to hash calculated on server. Client hash '{1}'. Server hash '{2}'.",
							serverFileName, md5.Hash, checkSumResult.ChecksumValue);
							if (checkSumResult.ChecksumValue == null || checkSumResult.ChecksumValue.Equals(String.Empty))
							{
								LoggerService.LogWarning("Skipping check sum calculation, due to empty server hash, for file: " + serverFileName, new Exception(message));
							}
							else
							{
								throw new Exception(message);
							}
						}
					}
					break;
					case ChecksumInfoState.Failed:
					{
						throw new FileMissedOnServerException(MissedFileThrowStep.CheckSumCalculation, serverFileName);
					}
				}
			}
        }

        /// <summary>
        /// Uploads inputStream as the version described by sendVersion. An encryptor with the
        /// account's AES key wraps the stream for the duration of the call. A new TransferSystem
        /// reports blocks to this strategy through Update. The server file name is registered with
        /// the retention list before TransferFile runs; encryption follows the version's encryption
        /// type.
        /// </summary>
        protected void EncryptAndTransferFile(Stream inputStream, FileMetadata sendVersion, string skipFileName, bool skip, RemoteCheckSums remoteChecksum, bool countFileSize)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { "inputStream", sendVersion, skipFileName, skip, remoteChecksum, countFileSize }, string.Empty);

            int blockSize = BackupService.Instance.GetBlockSizeByte();

            byte[] secretKeyForEncryptor =
                SecretKeyService.GenerateSecretKeyBytes(Singleton<ServiceSettingsEngine>.Instance.Settings.Account,
                                           EncryptionTypeDefinition.AES);

            using (var encryptor = new BackupEncryptor(inputStream, ProcessState.ProcessInformation, secretKeyForEncryptor))
            {
                var transfer = new TransferSystem(blockSize);
                CurrentTransferSystem = transfer;
                try
                {
                    transfer.Data = BackupInformation;
                    // Attaching before the transfer lets "block-uploaded" events reach Update and
                    // the progress counters.
                    transfer.Subject.Attach(this);
                    BackupService.Instance.Retention.AddItem(sendVersion.ServerFileName);
                    TransferFile(sendVersion.ServerFileName, skipFileName, skip, remoteChecksum, transfer, null, inputStream, (sendVersion.EncryptionType != (int)EncryptionTypeDefinition.None), countFileSize);
                }
				catch (FileMissedOnServerException fex)
				{
					// The uploaded version is attached so that ProcessException can delete it
					// through TryDeleteJustUploadedFile before retrying.
					fex.FileVersion = sendVersion.FileVersion;
					throw;
				}
				catch (Exception ex)
				{
				    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { "inputStream", sendVersion, skipFileName, skip, remoteChecksum, countFileSize },
				 string.Empty, ex.Message, ex.StackTrace);
				    throw;
				}
                finally
                {
                    // Detaching in finally keeps a finished transfer from sending further events
                    // to this strategy.
                    transfer.Subject.Detach(this);
                }
            }
        }

        /// <summary>
        /// Calls CheckServer with the application's product version. Any exception is logged and
        /// swallowed, and the outcome is not returned to the caller.
        /// </summary>
        protected void CheckConnection()
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[0], string.Empty);

            bool result;
            try
            {
				result = CommunicationService.Service.CheckServer(Application.ProductVersion);
            }
            catch (Exception exc)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[0], string.Empty, exc.Message, exc.StackTrace);
                result = false;
            }
        }

        /// <summary>
        /// Builds the server-side path, name, size and dates for a file according to its resource
        /// type. Local files are mapped through the VSS drive mapping when VSS is on and their root
        /// looks like a drive letter. They also get any plugin prefix prepended. Plugin types use
        /// their own path builders, and an unknown type leaves the path and name unset.
        /// </summary>
        public FileInformation FormServerFileInformation(CustomFileInfo file, ResourceFileType resourceFileType)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file.FullName, resourceFileType }, string.Empty);

            FileInformation result = new FileInformation();
            string regularFullPath, diskDriveLetter;
            bool mappingAvailable;

            switch (resourceFileType)
			{
                case ResourceFileType.LocalFile:
                    {
                        regularFullPath = Alphaleonis.Win32.Filesystem.Path.GetRegularPath(file.FullName);
                        diskDriveLetter = Alphaleonis.Win32.Filesystem.Path.GetPathRoot(regularFullPath);
                        
						// The root must contain ":\" after its first character, as in "C:\"; UNC
						// roots never match, so they are never mapped.
						if (BackupInformation.IsVssEnabled
                            && diskDriveLetter.IndexOf(@":\", StringComparison.OrdinalIgnoreCase) > 0)
                        {
                            mappingAvailable =
                                BackupInformation.VssMappings.ContainsKey(diskDriveLetter.ToUpper());
                            if (mappingAvailable)
                            {
                                // The drive root in the full name is replaced with the VSS mapping
                                // for that drive, so the file is read under its mapped location
                                // while the server path is built from it.
                                regularFullPath = file.FullName
                                    .Replace(diskDriveLetter.ToUpper(), BackupInformation.VssMappings[diskDriveLetter.ToUpper()]);
                            }
                        }

                        result.Path = BackupPathController.GetFileServerPath(regularFullPath);
                        result.Name = file.Name;
						if (file.PluginData != null && !string.IsNullOrEmpty(file.PluginData.PluginPrefix))
						{
							result.Path = file.PluginData.PluginPrefix + System.IO.Path.DirectorySeparatorChar + result.Path;
						}
                    }
                    break;
                case ResourceFileType.PluginExchange:
                    {
                        result.Name = file.Name;
                        result.Path = BackupPathController.GetPluginServerPath(file, "MSExchange");
                    }
                    break;
                case ResourceFileType.PluginSQL:
                    {
                        result.Name = file.Name;
                        result.Path = BackupPathController.GetPluginServerPath(file.OriginalPath, "MS SQL Server");
                    }
                    break;
                case ResourceFileType.PluginSystemstate:
                    {
                        result.Name = file.Name;
                        result.Path = BackupPathController.GetPluginServerPath(file, "System State");
                    }
                    break;

				case ResourceFileType.PluginMAPI:
					{
						result.Name = file.Name;
						result.Path = BackupPathController.GetPluginMAPIServerPath(file);
					}
					break;

                case ResourceFileType.PluginVssExchange:
                    {
                        result.Name = file.Name;
                        result.Path = BackupPathController.GetPluginVssExchangeServerPath(file);
                    }
                    break;
			}

            // Size and dates are copied in every case, including when no resource type matched.
            Common.BackupHelper.SetSizeAndDates(result, file);

            return result;
        }

        public void CancelProcess(BackuperCancelReason reason)
        {
            BackupHelper.CancelProcess(ProcessState, reason, false);
        }

        /// <summary>
        /// Returns true while the process is not canceled. A cancel that carries a reason stops the
        /// producer-consumer uploader and throws that reason; a cancel without one just returns
        /// false.
        /// </summary>
        public bool CheckProcessCanceled()
        {
            if (IsCanceled)
            {
                if (ProcessState.CancelReason != null)
                {
                    ProducerConsumerUploader.TerminateUploaderTask();
                    throw ProcessState.CancelReason;
                }
            }
            return !IsCanceled;
        }

        /// <summary>
        /// Returns null while a restore is in progress, because the same ProcessInformation slot
        /// then holds a RestoreMemento.
        /// </summary>
        public BackupMemento BackupInformation
        {
            get
            {
                return ProcessState.ProcessInformation as BackupMemento;
            }
            set
            {
				ProcessState.ProcessInformation = value;
			}
        }

        /// <summary>
        /// Returns null during a backup; restore code in this class assumes it is set when the
        /// state is Restoring.
        /// </summary>
        public RestoreMemento RestoreInformation
        {
            get
            {
                return ProcessState.ProcessInformation as RestoreMemento;
            }
        }

        /// <summary>
        /// Stored in the shared ProcessState so other components see which computer the current
        /// file belongs to; writes are made under a lock on that state.
        /// </summary>
        public string ComputerName
        {
            get
            {
                return ProcessState.ComputerName;
            }
            set
            {
                lock (ProcessState)
                {
                    ProcessState.ComputerName = value;
                }
            }
        }

        public bool IsLocked
        {
            get { return ProcessState.IsLocked; }
        }

        public bool IsProcessing
        {
            get { return ProcessState.IsProcessing; }
        }

        public bool IsCanceled
        {
            get { return ProcessState.IsCanceled; }
        }

        public bool IsSucceeded
        {
            get { return ProcessState.IsSucceeded; }
        }

		/// <summary>
		/// Receives events from the attached TransferSystem. "block-uploaded" names the file being
		/// uploaded and updates block progress. "zipping-progress" and "indexing-progress" run the
		/// cancel check, store the processed byte count carried in data and announce the file. Any
		/// other mode is ignored.
		/// </summary>
		public void Update(ISubject subject, string mode, object data)
		{
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Log, new object[] { GetType().ToString(), mode }, string.Empty);

			BackupService.ProgressUpdateNotificationArgs e = new BackupService.ProgressUpdateNotificationArgs(BackupInformation, false, BackupService.ProcessType.Backup);

            switch (mode)
			{				
				case "block-uploaded":
					{
                        BlockUploadedData uploadedData = (data as BlockUploadedData);


                        string fileDisplayName = GetDisplayName(BackupInformation.CurrentFileBeingUploaded);
                        if (!string.IsNullOrEmpty(fileDisplayName))
                        {
                            Subject.Notify("backuping-file", fileDisplayName);
                        }

                        this.BlockBackupedHandler(uploadedData.CurrentBlock, uploadedData.TotalBlocks, uploadedData.BlockSize, uploadedData.ticks);
					}
					break;
                case "zipping-progress":
                    {
                        if (!CheckProcessCanceled())
                        {
							return;
                        }

                        if (!BackupInformation.SkipInitialNotifications)
                        {
                            SetProcessedBytes(data);

                            string fileDisplayName = GetDisplayName(BackupInformation.CurrentFileBeingProcessed);
                            if (!string.IsNullOrEmpty(fileDisplayName))
                            {
                                Subject.Notify("zipping-file", fileDisplayName);
                            }

                            // Zipping and indexing updates ask BackupService not to refresh
                            // account information.
                            e.UpdateAccountInfo = false;
                            BackupService.Instance.OnProgressUpdate(e);
                        }
                    }
                    break;
                case "indexing-progress":
                    {
                        if (!CheckProcessCanceled())
                        {
							return;
                        }

                        // Indexing events with null data are ignored, while zipping events pass
                        // null on to SetProcessedBytes, which logs a warning.
                        if (data != null && !BackupInformation.SkipInitialNotifications)
                        {
                            SetProcessedBytes(data);

                            string fileDisplayName = GetDisplayName(BackupInformation.CurrentFileBeingProcessed);
                            if (!string.IsNullOrEmpty(fileDisplayName))
                            {
                                Subject.Notify("indexing-file", fileDisplayName);
                            }

                            e.UpdateAccountInfo = false;
                            BackupService.Instance.OnProgressUpdate(e);
                        }
						break;
					}
			}
        }

        /// <summary>
        /// Exchange backups show the short item name; everything else shows the full name.
        /// </summary>
        private string GetDisplayName(FileProgressInfo fileProgressInfo)
        {
            if (BackupInformation.IsExchangeBackup)
            {
                return fileProgressInfo.Name;
            }

            return fileProgressInfo.Fullname;
        }

        /// <summary>
        /// Parses the text form of data as a long. Both a boxed 4096 and the string "4096" give
        /// 4096, which becomes the current file's processed bytes. Unparsable or null data only
        /// logs a warning and leaves the value unchanged.
        /// </summary>
        private void SetProcessedBytes(object data)
        {
            if (data != null)
            {
                long processedBytes;

                bool isSuccessful = long.TryParse(data.ToString(), out processedBytes);
                if (isSuccessful)
                {
                    BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = processedBytes;
                }
                else
                {
                    LoggerService.LogWarning(string.Format("Failed to parse data. {0} {1}", data.GetType(), data));
                }
            }
            else
            {
                LoggerService.LogWarning("Data is null.");
            }
        }
	}
}
