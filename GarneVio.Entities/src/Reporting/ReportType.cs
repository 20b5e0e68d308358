/*
 * Report kinds: backup and restore, each in a plain and an event form.
 */
namespace GarneVio.Entities.Reporting
{
    public enum ReportType
    {
        Backup,
        Restore,
        BackupEvent,
        RestoreEvent
    }
}
