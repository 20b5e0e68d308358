/*
 * Filter modes: all files, all except some, or only some.
 */
namespace GarneVio.ScheduleTask4Fromat.Filtering
{
    public enum DataFilterType
    {
        AllFiles,
        ExceptFiles,
        OnlyFiles
    }
}
