/*
 * Wraps a BackupStorageType and answers whether it is local or online storage.
 */
using GarneVio.Plugins;

namespace GarneVio.Business.Backuper.Service
{
    public class BackupType
    {
        private BackupStorageType backupStorageType;

        public BackupType(BackupStorageType backupStorageType)
        {
            this.backupStorageType = backupStorageType;
        }

        /// <summary>
        /// Each property compares against a single value, so any other storage type makes both
        /// false.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                return backupStorageType == BackupStorageType.Local;
            }
        }

        public bool IsOnline
        {
            get
            {
                return backupStorageType == BackupStorageType.Online;
            }
        }
    }
}
