/*
 * Backs up single files; one overload leaves out ResourceFileType, so the implementation decides
 * which type that call uses.
 */
using GarneVio.Business.Backuper.BackupEntities;

namespace GarneVio.Business.Backuper.Service
{
    public interface IBackuper
    {

        bool BackupFile(CustomFileInfo file, BackupMemento information, bool isFirstTry);
        bool BackupFile(CustomFileInfo file, BackupMemento information, ResourceFileType resourceFileType, bool isFirstTry);

    }
}
