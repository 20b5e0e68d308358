/*
 * Static helpers for the backup pipeline: building a free local zip name, sending one temporary
 * file through a patching strategy, deriving the server-side path, name, size and dates of a file,
 * and comparing dotted version strings. BackupFile and FormServerFileInformation both read and
 * update the BackupProcessState shared with the backup service, whose ProcessInformation is
 * expected to be a BackupMemento. PrescriptFailed acts on the service singleton directly.
 */
namespace GarneVio.Business.Backuper.Common
{
    using ResourceModel;
    using Scheduler.Abstract;
    using System;
    using System.IO;
    using GarneVio.KnownObjects;
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.Business.Backuper.Stategies;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;
    using GarneVio.Service.Communication;
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Logging;
    using GarneVio.Business.Backuper.Service;

    public class BackupHelper : IBackupHelper
    {
        public static AccountInfo GetAccountInfo()
        {
            // Account details are requested from the communication service, keyed by this
            // machine's name.
            return CommunicationService.Service.GetAccountInfoEx(Environment.MachineName);
        }

        public void PrescriptFailed()
        {
            // Marks the run failed before cancelling it with the generic reason Others; both steps
            // act on the service singleton, not on this instance.
            BackupService.Instance.ProcessState.Status = BackuperStateStatus.Failed;
            BackupService.Instance.CancelProcess(BackuperCancelReason.Others);
        }

        public static string GetZipFileName(AbstractSchedulePluginTask task)
        {
            string localBackupLocation = task.LocalBackupLocation;
            // Accepts either separator; if neither ends the location, a backslash is added before
            // the task name.
            if (!localBackupLocation.EndsWith("/") && !localBackupLocation.EndsWith(@"\"))
            {
                localBackupLocation = localBackupLocation + @"\";
            }
            localBackupLocation = localBackupLocation + task.TaskName;
            // Picks the first unused name: with location C:\Backups and task Daily, if Daily.zip
            // and Daily_1.zip exist the result is C:\Backups\Daily_2.zip.
            if (File.Exists(localBackupLocation + ".zip"))
            {
                int fileNumber = 1;
                while (File.Exists(localBackupLocation + "_" + fileNumber + ".zip"))
                {
                    fileNumber++;
                }
                localBackupLocation = localBackupLocation + "_" + fileNumber + ".zip";
            }
            else
            {
                localBackupLocation = localBackupLocation + ".zip";
            }
            return localBackupLocation;
        }

        public static bool BackupFile(string zipFile, PatchingBackupStrategy strategy,
            BackupMemento information, ResourceFileType resourceFileType, long originalSize,
            bool isLocalBackup, BackupProcessState processState)
        {
            bool isBackedUp = false;
            // The file type is stored on the shared state first, because the local branch below
            // reads it back from there when forming the server information.
            processState.ResourceFileType = resourceFileType;
            CustomFileInfo file = new CustomFileInfo(zipFile);
            if (file.Exists)
            {
                // Progress for the current file is sized to the temporary file and started at zero
                // before transfer.
                processState.ProcessInformation.CurrentFileBeingProcessed.TotalBytes = file.Length;
                processState.ProcessInformation.CurrentFileBeingProcessed.ProcessedBytes = 0L;
                try
                {
                    if (isLocalBackup)
                    {
                        FileInformation serverFileInformation = strategy.FormServerFileInformation(file, processState.ResourceFileType);
                        // For a local backup the process information is replaced by the memento
                        // passed in, and the strategy's result is returned directly; the
                        // compression flag is not touched on this path.
                        processState.ProcessInformation = information;
                        return strategy.BackupFileLocally(file, originalSize, serverFileInformation, null, resourceFileType);
                    }
                    if (resourceFileType == ResourceFileType.PluginSystemstate)
                    {
                        // System-state files are sent with compression forced off; the flag is
                        // cleared after the call so later files compress normally.
                        information.forceNoCompression = true;
                    }
                    isBackedUp = strategy.BackupFile(file, originalSize, true, resourceFileType);
                    information.forceNoCompression = false;
                }
                catch (Exception exception)
                {
                    // Failures are logged with the thread name and rethrown unchanged, so callers
                    // see the original exception.
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose,
                        new object[] { string.Empty }, 
                        "Thread name: " + System.Threading.Thread.CurrentThread.Name, exception.ToString(), exception.StackTrace);
                    throw;
                }
                finally
                {
                    // Runs on both return paths and on an exception, so the progress counter never
                    // carries over to the next file.
                    processState.ProcessInformation.CurrentFileBeingProcessed.ProcessedBytes = 0L;
                }
                return isBackedUp;
            }
            // A missing temporary file raises no exception here: it is written to the event log
            // and diagnostics and reported as false.
            string message = string.Format("The temporary backup file could not be found. The file is: '{0}'", file.FullName);
            EventLogWriter.WriteError(message, LogAction.NONE, LogType.Server);
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { string.Empty },
                "Thread name: " + System.Threading.Thread.CurrentThread.Name + " " + message);
            return isBackedUp;
        }

        /// <summary>
        /// Name and path come from the arguments; size and dates follow SetSizeAndDates, so a
        /// missing file yields size -1.
        /// </summary>
        public static FileInformation GetFileInformation(CustomFileInfo file, string path)
        {
            FileInformation information = new FileInformation
            {
                Name = file.Name,
                Path = path
            };
            SetSizeAndDates(information, file);
            return information;
        }

        /// <summary>
        /// Sets the size and the UTC dates of information from file, or -1 and the current UTC time when
        /// the file does not exist.
        /// </summary>
        internal static void SetSizeAndDates(FileInformation information, CustomFileInfo file)
        {
            if (file.Exists)
            {
                information.Size = file.Length;
                information.dateChanged = file.LastWriteTimeUtc;
                information.dateCreated = file.CreationTimeUtc;
                return;
            }
            information.Size = -1L;
            information.dateChanged = DateTime.Now.ToUniversalTime();
            information.dateCreated = DateTime.Now.ToUniversalTime();
        }

        public static FileInformation FormServerFileInformation(CustomFileInfo file, ResourceFileType resourceFileType, BackupProcessState processState)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose,
            new object[] { file.FullName, resourceFileType }, string.Empty);
            FileInformation information = new FileInformation();
            // The shared process information must be a BackupMemento; the cast throws otherwise.
            BackupMemento backupMemento = (BackupMemento)processState.ProcessInformation;
            if (resourceFileType == ResourceFileType.LocalFile)
            {
                // The first three characters identify a drive root such as "C:\", where ":\" sits
                // at index 1, so IndexOf returns 1 and passes the check.
                string start = file.FullName.Substring(0, 3);
                if (backupMemento.IsVssEnabled && (start.IndexOf(@":\", StringComparison.OrdinalIgnoreCase) > 0))
                {
                    // The uppercased root is looked up in the snapshot mappings; with a non-empty
                    // mapping the root prefix of the path is swapped for the mapped drive before
                    // the server path is built, otherwise the live path is used.
                    string vssDrive = backupMemento.VssMappings[start.ToUpper()];
                    if (!string.IsNullOrEmpty(vssDrive))
                    {
                        information.Path = BackupPathController.GetFileServerPath(file.FullName.Replace(start.ToUpper(), vssDrive));
                    }
                    else
                    {
                        information.Path = BackupPathController.GetServerPath(file);
                    }
                }
                else
                {
                    information.Path = BackupPathController.GetServerPath(file);
                }
                information.Name = file.Name;
            }
            else if (resourceFileType == ResourceFileType.PluginExchange)
            {
                // Each plugin type gets a server path under its own fixed folder name; MAPI uses a
                // separate path builder.
                information.Name = file.Name;
                information.Path = BackupPathController.GetPluginServerPath(file, "MSExchange");
            }
            else if (resourceFileType == ResourceFileType.PluginSQL)
            {
                information.Name = file.Name;
                information.Path = BackupPathController.GetPluginServerPath(file.FullName, "MS SQL Server");
            }
            else if (resourceFileType == ResourceFileType.PluginSystemstate)
            {
                information.Name = file.Name;
                information.Path = BackupPathController.GetPluginServerPath(file, "System State");
            }
            else if (resourceFileType == ResourceFileType.PluginMAPI)
            {
                information.Name = file.Name;
                information.Path = BackupPathController.GetPluginMAPIServerPath(file);
            }
            else
            {
                // An unrecognized type leaves Name and Path unset and only logs an informational
                // note; size and dates are still filled in below.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(new DiagnosticsInfo(DiagnosticLevel.Info,
                    typeof(BackupHelper),
                    "FormServerFileInformation",
                    null,
                    "Unknown resourceFileType can be the reason of wrong result of this method"));
            }
            SetSizeAndDates(information, file);
            return information;
        }

        public static int CompareVersions(string version1, params int[] version2)
        {
            // Defaults to 1, so any failure reports version1 as the greater.
            int comparison = 1;
            try
            {
                // A string that does not parse gives an empty array, which the array overload
                // rejects with ArgumentException; that is caught here and 1 is returned, as it
                // also is when either side lacks exactly four parts.
                comparison = CompareVersions(GetVersionFromString(version1), version2);
            }
            catch (Exception exception)
            {
                DiagnosticsService.Instance.Log("Failed to compare versions");
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose,
                    new object[] { version1, version2 }, exception);
            }
            return comparison;
        }

        public static int CompareVersions(int[] version1, int[] version2)
        {
            // Exactly four components are required on both sides, so "1.2.3" is rejected.
            if ((version1.Length != 4) || (version2.Length != 4))
            {
                throw new ArgumentException("Invalid version specified");
            }
            for (int i = 0; i < 4; i++)
            {
                if (version1[i] == version2[i])
                {
                    continue;
                }
                return version1[i].CompareTo(version2[i]);
            }
            return 0;
        }

        private static int[] GetVersionFromString(string version)
        {
            try
            {
                // Splitting on dots yields one int per part; a null string or any empty or
                // non-numeric part makes this throw, and the catch turns that into an empty array.
                string[] parts = version.Split(new char[] { '.' });
                int length = parts.Length;
                int[] numbers = new int[length];
                int index = 0;
                while (index < length)
                {
                    numbers[index] = int.Parse(parts[index]);
                    index++;
                }
                return numbers;
            }
            catch
            {
                return new int[0];
            }
        }
    }
}
