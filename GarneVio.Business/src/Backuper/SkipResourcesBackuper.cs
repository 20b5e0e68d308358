using System;
using System.Collections.Generic;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Plugins.File;
using GarneVio.Business.Backuper.Service;
using GarneVio.Plugins.Enums;

namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// Keeps the files a backup skipped after an error and tries them once more at the end of the backup.
    /// </summary>
    public class SkipResourcesBackuper : ISkipResouresCollector
    {
        private readonly List<Tuple<string, PluginBackupMethod>> resources = new List<Tuple<string, PluginBackupMethod>>();

        public SkipResourcesBackuper(IBackupService backupService, FileBackupPlugin fileBackupPlugin)
        {
            BackupService = backupService;
            FileBackupPlugin = fileBackupPlugin;
        }

        private IBackupService BackupService { get; set; }

        private FileBackupPlugin FileBackupPlugin { get; set; }

        public void AddResource(string filePath, long originalSize, PluginBackupMethod method)
        {
            lock (resources)
            {
                resources.Add(Tuple.Create(filePath, method));
            }
        }

        public void Clear()
        {
            lock (resources)
            {
                resources.Clear();
            }
        }

        /// <summary>
        /// Backs the skipped files up again; a file that fails this time stays skipped.
        /// </summary>
        public void BackupSkippedResources(BackupMemento information)
        {
            List<Tuple<string, PluginBackupMethod>> toRetry;
            lock (resources)
            {
                toRetry = new List<Tuple<string, PluginBackupMethod>>(resources);
                resources.Clear();
            }

            foreach (var resource in toRetry)
            {
                if (BackupService.IsCanceled)
                {
                    break;
                }

                information.currentPluginMethod = resource.Item2;
                BackupService.Subject.Notify("retry-resource", resource.Item1);
                FileBackupPlugin.BackupFile(new CustomFileInfo(resource.Item1), information, false);
            }

            Clear();
        }
    }
}
