/*
 * Result of checking a task's schedule: OK, or which part is missing or lies in the past.
 */
namespace GarneVio.Entities.Tasks
{
    public enum TaskValidationStatus
    {
        OK,
        OnceBackupInThePast,
        WeeklyTimesNotSelected,
        MonthlyBackupDayNotSelected,
        MonthlyBackupWeekNotSelected,
        MultipleDailyTimeNotSelected
    }
}
