using GarneVio.DomainObjects;
using GarneVio.ScheduleTask4Fromat;

namespace GarneVio.ScheduleTasks4to5Convertor
{
    /// <summary>
    /// Makes the v5 task of one plug-in from a v4 task (taskNumber of taskCount made from it).
    /// </summary>
    public interface IConverter
    {
        SchedulePluginTaskDo Convert(ScheduleTask scheduleTask, int taskNumber, int taskCount);
    }
}
