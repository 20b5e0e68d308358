using GarneVio.ScheduleTask4Fromat.ResourceModel;

namespace GarneVio.ScheduleTask4Fromat.Serializer
{
    public class SchedulerSerializer
    {
        /// <summary>
        /// Reads a v4 Schedule.xml; a missing file gives no tasks.
        /// </summary>
        public ScheduleTasks LoadTasks(string scheduleFilePath)
        {
            return (ScheduleTasks)ResourcesSerializer.DeserializeObject(typeof(ScheduleTasks), scheduleFilePath);
        }
    }
}
