/*
 * Picks a backup strategy for a resource from its runtime type, using BackupVersionsManager.
 * CustomFileInfo maps to Version_2004_01. ServerFile uses the version read from its latest
 * version's name, or Version_2004_01 when it has none. The delegate given to QuickFactory's
 * constructor selects Version_Plugins_2006_01. Every delegate captures the same subject and
 * processState.
 */
namespace GarneVio.Business.Backuper.Stategies
{
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Business.Backuper.Versioning;
    using GarneVio.Business.Framework;
    using GarneVio.Interfaces;
    using System;

    internal class BackupStrategyFactory
    {
        private QuickFactory<Type, IBackupStrategy, object> factory;

        public BackupStrategyFactory(INotifier subject, BackupProcessState processState)
        {
            this.factory = new QuickFactory<Type, IBackupStrategy, object>(param0 => BackupVersionsManager.Instance.GetBackupStrategy(BackupAlgorithmVersion.Version_Plugins_2006_01, subject, processState));
            this.factory.Register(typeof(CustomFileInfo), param0 => BackupVersionsManager.Instance.GetBackupStrategy(BackupAlgorithmVersion.Version_2004_01, subject, processState));
            this.factory.Register(typeof(ResourceModel.ServerFile), param =>
            {
                ResourceModel.ServerFile serverFile = (ResourceModel.ServerFile)param;
                BackupAlgorithmVersion version = BackupAlgorithmVersion.Version_2004_01;
                if (serverFile.LatestVersion != null)
                {
                    version = FileVersioningHelper.GetFileStoreVersion(serverFile.LatestVersion.fullName);
                }
                return BackupVersionsManager.Instance.GetBackupStrategy(version, subject, processState);
            });
        }

        public IBackupStrategy GetBackupStrategy(object resource)
        {
            // The key is the exact runtime type from GetType(), and resource must not be null; the
            // resource is also passed to the chosen delegate.
            return this.factory.Create(resource.GetType(), resource);
        }
    }
}
