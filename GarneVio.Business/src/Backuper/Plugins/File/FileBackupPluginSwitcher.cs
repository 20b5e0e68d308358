/*
 * Chooses, per scheduled task, between the plain FileBackupPlugin and a UsnFileBackupPlugin that
 * wraps it. IsTaskFitToUseUsn deserializes the task's stored UsnJournalData. It picks the USN path
 * only when the scheduler's last start or task creation time is not earlier than that data's
 * LastAccessTime, and the UsnJournalProcessor singleton reports no changed volume.
 */
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.Technologies.UsnJournal;
using GarneVio.DomainObjects.UserJournal;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Business.Backuper.Plugins.File
{
    public class FileBackupPluginSwitcher
    {
        public FileBackupPluginSwitcher(FileBackupPlugin fileBackupPlugin)
        {
            FileBackupPlugin = fileBackupPlugin;
            UsnFileBackupPlugin = new UsnFileBackupPlugin(fileBackupPlugin);
        }

        private FileBackupPlugin FileBackupPlugin { get; set; }

        private UsnFileBackupPlugin UsnFileBackupPlugin { get; set; }

        /// <summary>
        /// Both plugins are built once in the constructor, so every call returns one of the same
        /// two instances.
        /// </summary>
        public IBackupPlugin Switch(AbstractSchedulePluginTask task)
        {
            if (!IsTaskFitToUseUsn(task))
            {
                return FileBackupPlugin;
            }
            return UsnFileBackupPlugin;
        }

        public static bool IsTaskFitToUseUsn(AbstractSchedulePluginTask task)
        {
            var data = task.PluginTask.Get("UsnJournalData");
            var usnJournalData = ObjectSerializer.DeserializeObject<UsnJournalDataDo>(data);

            return task.RealScheduler.LastStartOrTaskCreateTime >= usnJournalData.LastAccessTime && !Singleton<UsnJournalProcessor>.Instance.IsAnyVolumeChanged;
        }
    }
}
