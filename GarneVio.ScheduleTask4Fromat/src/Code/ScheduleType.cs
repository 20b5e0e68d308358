/*
 * Kinds of backup schedule; the explicit values leave 2 unassigned.
 */
namespace GarneVio.ScheduleTask4Fromat.Code
{
    public enum ScheduleType
    {
        Monthly = 0,
        Weekly = 1,
        Once = 3,
        MultiDay = 4
    }
}
