/*
 * Picks the folder backup plugin for a task, using the same test
 * FileBackupPluginSwitcher.IsTaskFitToUseUsn applies to files. The constructor builds one
 * FolderBackupPlugin and one UsnFolderBackupPlugin from the same diagnostics, backup service,
 * batch processor, file plugin and local plugin.
 */
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.Technologies.UsnJournal;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Business.Backuper.Plugins.File
{
    public class FolderBackupPluginSwitcher
    {
        public FolderBackupPluginSwitcher(DiagnosticsService diagnosticsService, IBackupService backupService, BatchProcessor batchProcessor, FileBackupPlugin fileBackupPlugin, LocalBackupPlugin localBackupPlugin)
        {
            FolderBackupPlugin = new FolderBackupPlugin(diagnosticsService, backupService, batchProcessor, fileBackupPlugin, localBackupPlugin);
            UsnFolderBackupPlugin = new UsnFolderBackupPlugin(diagnosticsService, backupService, batchProcessor, fileBackupPlugin, localBackupPlugin);
        }

        private FolderBackupPlugin FolderBackupPlugin { get; set; }

        private UsnFolderBackupPlugin UsnFolderBackupPlugin { get; set; }

        /// <summary>
        /// Returns the USN-based plugin only when the task's journal data is current and no volume
        /// changed; otherwise returns the full folder plugin.
        /// </summary>
        public IBackupPlugin Switch(AbstractSchedulePluginTask task)
        {
            if (!FileBackupPluginSwitcher.IsTaskFitToUseUsn(task))
            {
                return FolderBackupPlugin;
            }
            return UsnFolderBackupPlugin;
        }
    }
}
