/*
 * Two storage targets, where Online is 0 and Local is 1.
 */
namespace GarneVio.Business.Backuper.Service
{
    public enum BackupStorageType
    {
        Online,
        Local
    }
}
