/*
 * Result of validating a schedule task: OK, or which setting is missing or in the past.
 */
namespace GarneVio.ScheduleTask4Fromat.Code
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
