namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class BackupProcessFinishedMessage : BackupProcessBaseMessage
    {
        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public ProcessStatus Status { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupProcessFinishedMessage"/> class.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="status">The status.</param>
        public BackupProcessFinishedMessage(long processId, string taskId, ProcessStatus status)
            : base(EventCode.BackupFinished, processId, taskId)
        {
            Status = status;
        }
    }
}
