/*
 * Decides where a restored file lands and stamps it with its backed-up dates. GetFinalFileFullName
 * has three outcomes for an existing target. It returns null to skip it, or a fresh "[Restored]"
 * name in rename mode, or the original path, deleting the old file first when overwriting is
 * allowed. SetOriginalDates relies on IsBackupedInUtc. That method reads the client version
 * recorded with the backup to choose between the UTC and the local-time setters.
 */
using System;
using System.IO;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Common;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;

namespace GarneVio.Business.Backuper.Common
{
    public static class RestoreHelper
    {
        /// <summary>
        /// Returns the path to write to, or null when the caller should skip the file. A path that
        /// does not exist is returned as is. neverOverwrite only takes effect when a restore
        /// memento is supplied.
        /// </summary>
        public static CustomFileInfo GetFinalFileFullName(INotifier subject, CustomFileInfo finalFile, bool neverOverwrite, RestoreMemento information)
        {
            if (finalFile.Exists)
            {

                if (information != null)
                {
                    if (neverOverwrite
                        || Backuper.BackupHelper.ShouldSkipFile(subject, information, finalFile.FullName, ResourceFileType.LocalFile))
                    {
                        return null;
                    }
                }

                if (information != null && information.Overwrite.Status == OverwriteStatus.Rename)
                {
                    var i = 1;
                    // Base name with the extension cut off at its last occurrence, used to build
                    // the numbered candidates.
                    var newName = finalFile.Name.Substring(0, finalFile.Name.LastIndexOf(finalFile.Extension, StringComparison.OrdinalIgnoreCase));
                    // Candidates go "[Restored]report.txt", then "[Restored]report (1).txt", then
                    // "[Restored]report (2).txt", until a name not on disk is found. The file
                    // itself is not created here.
                    var path = Win32Helper.MapPath(finalFile.DirectoryName, "[Restored]" + finalFile.Name);
                    while (File.Exists(path))
                    {
                        path = Win32Helper.MapPath(finalFile.DirectoryName, "[Restored]" + newName + @" (" + i + ")" + finalFile.Extension);
                        i++;
                    }
                    return new CustomFileInfo(path);
                }

                // The old file is removed only when overwriting is allowed and it is still on
                // disk, so the returned path is free for the caller to write.
                if (Backuper.BackupHelper.ShouldOverwriteFile(information, finalFile.FullName, ResourceFileType.LocalFile)
                    && System.IO.File.Exists(finalFile.FullName))
                {
                    System.IO.File.Delete(finalFile.FullName);
                }
                return finalFile;
            }

            return finalFile;
        }
        public static void SetOriginalDates(CustomFileInfo localFileInfo, FileVersion fileVersion)
        {
            var fileInfo = new System.IO.FileInfo(localFileInfo.FullName);
            // Timestamps are applied as UTC or as local time depending on the client version that
            // produced the backup.
            if (IsBackupedInUtc(fileVersion))
            {
                fileInfo.CreationTimeUtc = fileVersion.dateCreated;
                fileInfo.LastWriteTimeUtc = fileVersion.dateChanged;
            }
            else
            {
                fileInfo.CreationTime = fileVersion.dateCreated;
                fileInfo.LastWriteTime = fileVersion.dateChanged;
            }
        }

        public static bool IsBackupedInUtc(FileVersion fileVersion)
        {
            bool retVal;
            try
            {
                // A null or malformed ClientVersion makes the Version constructor throw. That is
                // logged and rethrown as ApplicationException, so callers never receive a default
                // answer.
                var clientVersion = new Version(fileVersion.ClientVersion);
                // 4.2 patch
                retVal = clientVersion >= new Version("4.2.2.4847");
            }
            catch (Exception exc)
            {
                var reason = "Impossible to determine the client version.";
                EventLogWriter.WriteError(reason, LogAction.Backup, LogType.Backup);
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                        DiagnosticLevel.Error
                        , new object[] { "" }
                        , "Thread name: " + System.Threading.Thread.CurrentThread.Name + " " + reason);
                throw new ApplicationException(reason, exc);
            }
            return retVal;
        }
    }
}
