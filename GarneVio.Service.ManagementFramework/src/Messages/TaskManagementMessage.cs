using GarneVio.Service.ManagementFramework.Notifications.Utility;

namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    /// <summary>
    /// Message to tranfer information about task management events (adding, modification, removal).
    /// </summary>
    public class TaskManagementMessage: BaseMessage
    {
        [MessageProperty(HelpMessage = "Task Id")]
        public string TaskId { get; private set; }

        [MessageProperty(HelpMessage = "Task status - active or inactive")]
        public bool IsActive { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskManagementMessage"/> class.
        /// </summary>
        /// <param name="code">The event code.</param>
        /// <param name="taskId">The task id.</param>
        public TaskManagementMessage(EventCode code, string taskId, bool active = false)
            : base(code)
        {
            TaskId = taskId;
            IsActive = active;
        }
    }
}
