/*
 * Asks the backup service to change server-side retention for local files and folders. Each public
 * Alter overload first checks IsAlterRetentionRequired on the injected IBackupService and does
 * nothing when it is false. Otherwise it turns each local path into a server path that starts with
 * the service's ComputerName. It wraps that path as a ServerFile or ServerFolder in one Resources
 * collection and sends the collection through StartAlterRetention, together with the service's
 * NewRetentionValue.
 */
using System.Collections.Generic;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.ResourceModel;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper
{
    using Resources = GarneVio.Business.ResourceModel.Resources;
    public class AlterManager
    {
        #region Constructors, Destructor

        public AlterManager(IBackupService backupService)
        {
            BackupService = backupService;
        }
        #endregion

        #region Protected Properties

        protected IBackupService BackupService { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Every colon becomes "_Root" and the computer name is put in front. For example,
        /// ComputerName "PC1" and "C:\Data\a.txt" give "PC1\C_Root\Data\a.txt".
        /// </summary>
        private string FormServerPath(string localPath)
        {
            var localFolder = localPath.Replace(":", "_Root");
            return BackupService.ComputerName + "\\" + localFolder;
        }

        private void Alter(Resources resources)
        {
            BackupService.StartAlterRetention(resources, BackupService.ComputerName, BackupService.NewRetentionValue);
        }
        #endregion

        #region Public methods

        public void Alter(CustomFileInfo file)
        {
            if (BackupService.IsAlterRetentionRequired)
            {
                var serverFile = new ServerFile(FormServerPath(file.OriginalPath), 0, null);

                Alter(new Resources {serverFile});
            }
        }

        /// <summary>
        /// All files go into one Resources batch and one StartAlterRetention call. An empty list
        /// still makes the call, with an empty batch.
        /// </summary>
        public void Alter(List<CustomFileInfo> files)
        {
            if (BackupService.IsAlterRetentionRequired)
            {
                var resources = new Resources();

                files.ForEach(item =>
                                  {
                                      var serverFile = new ServerFile(FormServerPath(item.OriginalPath), 0, null);

                                      resources.Add(serverFile);
                                  });
                Alter(resources);
            }
        }

        public void Alter(CustomDirectoryInfo folder)
        {
            if (BackupService.IsAlterRetentionRequired)
            {
                var serverFolder = new ServerFolder(FormServerPath(folder.OriginalPath));

                Alter(new Resources {serverFolder});
            }
        }

        /// <summary>
        /// Unlike FormServerPath, this cuts the temp directory prefix off by its length and appends
        /// the rest directly. For example, "C:\Temp" and "C:\Temp\mail\x.msg" give
        /// "PC1\mail\x.msg". FullName must be at least as long as tempDirectoryPath, or Remove
        /// throws.
        /// </summary>
        public void AlterMapi(CustomFileInfo file, string tempDirectoryPath)
        {
            if (BackupService.IsAlterRetentionRequired)
            {
                var serverFull = BackupService.ComputerName + file.FullName.Remove(0, tempDirectoryPath.Length);
                var serverFile = new ServerFile(serverFull, 0, null);
                Alter(new Resources {serverFile});
            }
        }
        #endregion
    }
}
