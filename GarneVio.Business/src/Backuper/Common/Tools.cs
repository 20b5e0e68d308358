/*
 * Supports the backup and restore flow with static helpers. It empties the configured temp
 * directory, walks a server folder tree to total what a restore will download, picks a
 * "[Restored]" name for a local file that already exists, and sends recent log events to the
 * server. The folder walk recurses through ServerFolder children and adds into the shared
 * RestoreMemento, raising a Counting progress update per folder. GetFinalFileFullName calls
 * GetFreeFileName when the overwrite status asks for a rename. SendLogToServer sorts events with
 * SortByDate before trimming them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.ResourceModel;
using GarneVio.Client.Shared.IO;
using GarneVio.Entities;
using GarneVio.Interfaces;
using GarneVio.Logging;
using GarneVio.KnownObjects.Framework;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;
using FileInfo = GarneVio.GarneVioWebService.GarneVioServiceReference.FileInformation;
using File = System.IO.File;
using GarneVio.Business.Common;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Entities.Settings;
using GarneVio.Entities.Filtering;
using GarneVio.Logging.Encoding;

namespace GarneVio.Business.Backuper.Common
{
	public class Tools
	{
		/// <summary>
		/// Deletes the temp directory recursively. Anything the helper cannot remove is reported
		/// through the callback and collected, and one information event is written if at least one
		/// item was left behind, instead of failing the caller.
		/// </summary>
		public static void ClearTempDirectory(KnownObjects.LogAction action)
		{
			var tempDirectoryPath = Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath;

			var unclearedFiles = new List<string>();
            FileSystemHelper.DeleteDirectory(tempDirectoryPath, true, unclearedFiles.Add);

			if (unclearedFiles.Any())
				EventLogWriter.WriteInformation(string.Format("The temp folder '{0}' contains remains from previous backups. Please clean the temp folder manually.", tempDirectoryPath), action, KnownObjects.LogType.Application);
		}

        #region Refresh Utility Methods

        /// <summary>
        /// Recursively refreshes a server folder and adds each file that passes the task's filter
        /// to the running totals in information. Subfolders are visited depth-first before this
        /// folder's progress update is raised, so the totals reported for a folder include
        /// everything beneath it. Failures are logged and handed to the backup strategy, not
        /// rethrown.
        /// </summary>
        public static void GetServerFolderInformation(ServerFolder folder, RestoreMemento information, GarneVio.Business.RestoreTask.RestoreTask task, INotifier subject, BackupProcessState processState)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { folder, information, task }, "Thread name: " + Thread.CurrentThread.Name);
            // The strategy is looked up for this fixed algorithm version on every call, recursive
            // ones included. It is used only for the cancellation check and for exception
            // handling.
            BackupAlgorithmVersion backupVersion = BackupAlgorithmVersion.Version_2004_01;
            IBackupStrategy strategy = BackupVersionsManager.Instance.GetBackupStrategy(backupVersion, subject, processState);
            try
            {
                // Work continues only when CheckProcessCanceled returns true; otherwise this
                // folder and all its subfolders stay uncounted.
                if (!strategy.CheckProcessCanceled()) return;
                // A folder whose full path does not match this pattern is skipped entirely,
                // children included.
                if (FilterProcessor.MatchPattern("\\?_Root", folder.FullPath))
                {
                    // Refresh loads this folder's files and subfolders before they are enumerated
                    // below.
                    folder.Refresh(true, information);
                    foreach (ServerFile file in folder.Files)
                    {
                        // Only files whose name passes the task's filter type and filter are
                        // counted; filtered-out files add nothing to any total.
                        if (FilterProcessor.MatchFilter(task.FilterType, task.Filter, file.Name))
                        {
                            var versions = new List<FileVersion>(file.Versions);
                            information.TotalRestoreFiles++;
                            information.TotalRestoreSize += file.Size;
                            // TotalBytes uses the SizeOnServer of the last entry in the version
                            // list, while TotalRestoreSize uses the file's own Size, so the two
                            // totals can differ.
                            information.TotalBytes += versions[versions.Count - 1].SizeOnServer;
                        }
                    }
                    foreach (ServerFolder subFolder in folder.Folders)
                    {
                        GetServerFolderInformation(subFolder, information, task, subject, processState);
                    }

                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Counting));
                }
		    }
            catch (Exception exc)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { folder, information, task }, "Thread name: " + Thread.CurrentThread.Name, exc.ToString(), exc.StackTrace);
                // The exception is reported to the strategy under
                // information.CurrentFileBeingProcessed, not under this folder.
                strategy.ProcessException(exc, information.CurrentFileBeingProcessed.Name, null, information, ResourceFileType.LocalFile);
            }
        }

        #endregion Refresh Utility Methods

        /// <summary>
        /// Builds a "[Restored]"-prefixed path in the file's directory where no file exists yet.
        /// For "a.txt" the candidates are "[Restored]a.txt", then "[Restored]a (1).txt",
        /// "[Restored]a (2).txt" and so on. Each is checked with File.Exists and the first free one
        /// is returned.
        /// </summary>
        public static string GetFreeFileName(CustomFileInfo file)
		{
			var restoredFolderIndex = 1;
			// Strips the extension by length, so Extension must be the tail of Name: "a.txt" with
			// ".txt" gives 5 − 4 = 1 character, "a".
			var fileNameWithoutExtension = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
			var restoredFile = Win32Helper.MapPath(file.DirectoryName, "[Restored]" + file.Name);
			while (File.Exists(restoredFile))
			{
				restoredFile = Win32Helper.MapPath(file.DirectoryName, string.Format(
					"{0}{1} ({2}){3}", "[Restored]", fileNameWithoutExtension, restoredFolderIndex, file.Extension));

				// The index is bumped after the candidate is built, so the first numbered try uses
				// 1.
				restoredFolderIndex++;
			}

			return restoredFile;
		}

		/// <summary>
		/// Decides where a restored file goes. A path with no existing file is returned as is. An
		/// existing file yields null when neverOverwrite is set or ShouldSkipFile says so.
		/// Otherwise it yields a free "[Restored]" name for the Rename status, and the same path,
		/// to be overwritten, for any other status.
		/// </summary>
		public static CustomFileInfo GetFinalFileFullName(INotifier subject, CustomFileInfo finalFile, bool neverOverwrite, RestoreMemento information)
		{
			CustomFileInfo result;

			if (finalFile.Exists)
			{
				if (neverOverwrite)
				{
					result = null;
				}
				else
				{
					// ShouldSkipFile is consulted only for files that already exist and only when
					// overwriting is allowed.
					if (Backuper.BackupHelper.ShouldSkipFile(subject, information, finalFile.FullName, ResourceFileType.LocalFile))
					{
						result = null;
					}
					else
					{
						switch (information.Overwrite.Status)
						{
							case OverwriteStatus.Rename:
								var freeName = GetFreeFileName(finalFile);

								result = new CustomFileInfo(freeName);
								break;

							default:
								result = finalFile;
								break;
						}
					}
				}
			}
			else
			{
				result = finalFile;
			}

			return result;
		}

        /// <summary>
        /// Comparison for List.Sort that puts the newest events first, because it compares the
        /// second event's date with the first's.
        /// </summary>
        private static int SortByDate(KnownObjects.LogEvent firstEvent, KnownObjects.LogEvent secondEvent)
        {
            return secondEvent.EventDate.CompareTo(firstEvent.EventDate);
        }

        /// <summary>
        /// Sends at most the 50 newest log events to the server for the configured account and this
        /// machine. Messages are XML-encoded and severity is sent as its integer value.
        /// </summary>
        public static void SendLogToServer()
        {
            // Prepare client month-log for licence log-information file
            {
                var events = LoggerService.Instance.GetItems();

                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

                var itemsCount = Math.Min(events.Count, 50);
                var logsToSend = new ClientLog[itemsCount];

                DateTime lastDate = DateTime.Today;
                // Sorting comes before the copy loop, so the first itemsCount entries are the
                // newest. Events dated DateTime.MinValue sort to the end.
                events.Sort(SortByDate);

                for (var i = 0; i < itemsCount; i++)
                {
                    var clientLog = new ClientLog();
                    clientLog.Message = XmlEncoder.Encode(events[i].MessageForServer);
                    clientLog.Severity = (int)events[i].Severity;
                    // An undated event takes the date of the nearest newer dated event already
                    // copied, or today if none came before. Dates D1, D2 followed by two undated
                    // events are sent as D1, D2, D2, D2.
                    if (events[i].EventDate == DateTime.MinValue)
                    {
                        clientLog.Date = lastDate;
                    }
                    else
                    {
                        clientLog.Date = events[i].EventDate;
                        lastDate = clientLog.Date;
                    }

                    logsToSend[i] = clientLog;
                }

                RetryProcessHelper.AddClientLogs(Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName,
                                                 BackupService.Instance.MachineName, logsToSend);
            }
        }
	}
}
