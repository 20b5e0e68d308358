/*
 * Restores an Exchange VSS backup from its stored list of files (BackupedVssExchangeFiles), either
 * from the server or from a local backup's metadata. DownloadList picks the last list version
 * dated at or before a date, unpacks it to a temporary file, deserializes it and deletes the file;
 * Restore and GetLastestBackupType build on it. The three-argument constructor supplies the list
 * file, computer and directory that these read. The LocalFileVersion constructor leaves them
 * unset, and RestoreLocal is the one method that does not use them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.ResourceModel;
using GarneVio.Client.Shared.IO;
using GarneVio.Entities.Settings;
using GarneVio.ExchangeVssHelper.Wrappers;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper.Plugins.ExchangeVss
{
    /// <summary>
    /// Puts back the files of an Exchange VSS backup that its list (BackupedVssExchangeFiles) names.
    /// </summary>
    public class ExchangeVssRestoreEngine
    {
        private readonly ServerFile serverFile;
        private readonly string computer;
        private readonly string directory;

        public ExchangeVssRestoreEngine(ServerFile serverFile, string computer, string directory)
        {
            this.serverFile = serverFile;
            this.computer = computer;
            this.directory = directory;
        }

        public ExchangeVssRestoreEngine(LocalFileVersion version)
        {
        }

        private static PatchingBackupStrategy Strategy
        {
            // A new patching strategy is built from the BackupService singleton on each read; the
            // cast requires the factory to return a PatchingBackupStrategy.
            get { return (PatchingBackupStrategy)new BackupStrategyFactory(BackupService.Instance.Subject, BackupService.Instance.ProcessState).GetBackupStrategy(new CustomFileInfo()); }
        }

        /// <summary>
        /// Full when the last backup took a database, else incremental.
        /// </summary>
        public VSS_BACKUP_TYPE GetLastestBackupType()
        {
            // Reads the newest list with no date limit; a single .edb name, in any case, makes the
            // type full.
            return DownloadList(DateTime.MaxValue).Files.Any(f => f.FileName.EndsWith(".edb", StringComparison.OrdinalIgnoreCase))
                ? VSS_BACKUP_TYPE.VSS_BT_FULL : VSS_BACKUP_TYPE.VSS_BT_INCREMENTAL;
        }

        public void Restore(string localRootPath, RestoreMemento information, string restoreLocationPath, DateTime restoreDate)
        {
            var strategy = Strategy;
            var root = new CustomDirectoryInfo(localRootPath);
            // MinValue means no chosen date, so the newest list is used; entries not marked as
            // backed up are skipped.
            foreach (var file in DownloadList(restoreDate == DateTime.MinValue ? DateTime.MaxValue : restoreDate).Files.Where(f => f.Backuped))
            {
                information.TotalFiles++;
                // The server path combines computer, directory and file name; restoreDate is
                // passed on unchanged, MinValue included.
                strategy.RestoreFile(root, new ServerFile(Path.Combine(computer, directory, file.FileName), file.Size, null), restoreDate);
            }
        }

        public void RestoreLocal(RestoreTask.RestoreTask task, BackupedVssExchangeFiles files, string sourcePath, string destinationFolder, string zipFileName,
            string originalPath, RestoreMemento information)
        {
            var versions = BackupHelper.ReadMetadata(sourcePath, task.localBackupRootFullName, ServiceSettingsEngine.Instance.Settings.Account.UserName);
            foreach (var file in files.Files.Where(f => f.Backuped))
            {
                List<LocalFileVersion> fileVersions;
                // Files absent from the metadata or with an empty version list are skipped;
                // otherwise the last entry of the list is restored.
                if (versions.TryGetValue(file.FileName, out fileVersions) && fileVersions.Count > 0)
                {
                    BackupService.Instance.RestoreLocalFile(fileVersions.Last(), sourcePath, originalPath, destinationFolder, task, zipFileName, information, false);
                }
            }
        }

        private BackupedVssExchangeFiles DownloadList(DateTime date)
        {
            var version = serverFile.Versions.LastOrDefault(v => v.dateChanged <= date);
            if (version == null)
            {
                // Returns a new BackupedVssExchangeFiles instead of downloading anything.
                return new BackupedVssExchangeFiles();
            }

            var path = Strategy.DownloadAndUnpackTemporaryFile(new RestoreFileState { FileVersion = version }, null);
            // The temporary file is deleted whether or not deserialization succeeds.
            try
            {
                return IOHelper.LoadSerialized<BackupedVssExchangeFiles>(path);
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
