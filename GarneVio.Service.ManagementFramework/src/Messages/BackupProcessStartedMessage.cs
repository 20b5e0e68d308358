namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class BackupProcessStartedMessage : BackupProcessBaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupProcessStartedMessage"/> class.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="taskId">The task id.</param>
        public BackupProcessStartedMessage(long processId, string taskId)
            : base(EventCode.BackupStarted, processId, taskId)
        {
        }
    }
}
