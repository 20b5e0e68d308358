/*
 * Backs up one CustomFileInfo resource and asks the UsnJournalProcessor singleton whether an
 * online upload is needed. Preparation, fit checks, upload, local backup and notifications are all
 * delegated to the wrapped FileBackupPlugin. When the journal state is current and reports the
 * file unchanged, nothing is uploaded. Instead, retention is altered through AlterManager,
 * ProcessUnchangedFile runs, and the no-need counters and progress are updated.
 */
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.Technologies.UsnJournal;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Business.Backuper.Plugins.File
{
    public class UsnFileBackupPlugin : IBackupPlugin
    {
        public UsnFileBackupPlugin(FileBackupPlugin fileBackupPlugin)
        {
            FileBackupPlugin = fileBackupPlugin;
        }

        private FileBackupPlugin FileBackupPlugin { get; set; }

        public void PrepareForBackup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            FileBackupPlugin.PrepareForBackup(resource, information, task, incremental, originalStatus, backupType);
        }

        public bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            // Stays false for other resource types, missing files, unchanged files, files that
            // fail IsFileFitToBackup, and backup types that are neither online nor local, so false
            // is not only a failure.
            var ok = false;
            var customFileInfo = resource as CustomFileInfo;
            if (customFileInfo != null)
            {
                if (!customFileInfo.Exists)
                {
                    FileBackupPlugin.FileNotExistNotification(customFileInfo.OriginalPath, resource.GetType());
                }
                else if (backupType.IsOnline)
                {
                    // With the journal state out of date, the change test is skipped and the file
                    // is handled as if changed.
                    if (Singleton<UsnJournalProcessor>.Instance.IsStateOutOfDate)
                    {
                        if (FileBackupPlugin.IsFileFitToBackup(customFileInfo, task))
                        {
                            ok = FileBackupPlugin.BackupFileOnline(customFileInfo, information, task, incremental, originalStatus);
                        }
                    }
                    else
                    {
                        // VSS settings are read from the task for each file, and the journal is
                        // queried with the path ReMapVssPath returns for them.
                        var vssEnabled = ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("VssEnabled"));
                        var vssMappings = ObjectSerializer.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(task.PluginTask.Get("VssMappings"));
                        var isFileChanged = Singleton<UsnJournalProcessor>.Instance.ProcessFile(
                            FileBackupPlugin.ReMapVssPath(customFileInfo.FullName, vssMappings, vssEnabled));
                        if (isFileChanged)
                        {
                            if (FileBackupPlugin.IsFileFitToBackup(customFileInfo, task))
                            {
                                ok = FileBackupPlugin.BackupFileOnline(customFileInfo, information, task, incremental, originalStatus);
                            }
                        }
                        else
                        {
                            // The counters are raised before the progress notification so it
                            // reports them. If ProcessUnchangedFile returns 4096, the byte count
                            // grows by 4096 and the file count by 1.
                            FileBackupPlugin.AlterManager.Alter(customFileInfo);
                            var usedBandwidth = FileBackupPlugin.ProcessUnchangedFile(information, customFileInfo.FullName);
                            information.NoNeedFileProcessedFiles++;
                            information.NoNeedFileProcessedBytes += usedBandwidth;
                            FileBackupPlugin.BackupProgressNotification(information);
                        }
                    }
                }
                else if (backupType.IsLocal)
                {
                    // The local branch uses the task's LocalBackupPath and makes no journal check.
                    ok = FileBackupPlugin.BackupFileLocally(customFileInfo, task.LocalBackupPath, information, task);
                }
            }

            return ok;
        }
    }
}
