/*
 * Contract for plugin backups, where both methods take the same six arguments, so a caller can
 * pass one set of values to PrepareForBackup and then to Backup.
 */
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.Backuper.Service;

namespace GarneVio.Business.Backuper.Common
{
    public interface IBackupPlugin
    {
        /// <summary>
        /// The resource parameter is typed as object, so each implementation has to cast it to the
        /// type it expects.
        /// </summary>
        void PrepareForBackup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental,
                                    BackuperStateStatus originalStatus, BackupType backupType);

        bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental,
                    BackuperStateStatus originalStatus, BackupType backupType);
    }
}
