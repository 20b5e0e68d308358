/*
 * Holds the string keys for the application's view and task states. ScheduleTaskStateData is an
 * immutable pair of a schedule plugin task and a resource name that can travel with those states.
 */
using GarneVio.Business.Scheduler.Abstract;

namespace GarneVio.Business.Common
{
    public class StateConstants
    {
        public const string ACTIVATE_LAST_ACTIVE_VIEW = "last-active-view";
        public const string INITIALIZATION_STATE = "initialization";
        public const string NEW_SCHEDULE_TASK_STATE = "new-scheduler-task";
        public const string EDIT_SCHEDULE_TASK_STATE = "edit-scheduler-task";
        public const string SCHEDULE_RESOURCE_STATE = "scheduler-view";
        public const string BACKUPING_RESOURCES_STATE = "backuping-resources";
        public const string RESTORING_RESOURCES_STATE = "restoring-resources";

        public class ScheduleTaskStateData
        {
            public readonly AbstractSchedulePluginTask Task;
            public readonly string Resource;

            /// <summary>
            /// Both values are stored exactly as given; neither is checked for null.
            /// </summary>
            public ScheduleTaskStateData(AbstractSchedulePluginTask task, string resource)
            {
                Task = task;
                Resource = resource;
            }
        }
    }
}
