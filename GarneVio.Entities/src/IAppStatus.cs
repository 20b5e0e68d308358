/*
 * Read-only flags for what the application is doing, whether it may back up or restore, and
 * whether it is online.
 */
namespace GarneVio.Entities
{
    public interface IAppStatus
    {
        bool CanBackup { get; }
        bool CanRestore { get; }
        bool IsBackuping { get; }
        bool IsRestoring { get; }
        bool IsDeleting { get; }
        bool IsProcessingBackupOrRestore { get; }
        bool IsStatusOnline { get; }
    }
}
