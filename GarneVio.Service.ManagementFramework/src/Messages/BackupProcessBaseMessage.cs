namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    /// <summary>
    /// Class to descibe backup process started, progress and finished messages.
    /// </summary>
    public class BackupProcessBaseMessage : ProcessBaseMessage
    {
        /// <summary>
        /// Gets the task identifier.
        /// </summary>
        /// <value>The task identifier.</value>
        public string TaskId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupProcessBaseMessage"/> class.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        public BackupProcessBaseMessage(EventCode code, long processId, string taskId)
            : base(code, processId)
        {
            TaskId = taskId;
        }
    }
}
