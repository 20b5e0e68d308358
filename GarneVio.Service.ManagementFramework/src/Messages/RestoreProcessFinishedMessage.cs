namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class RestoreProcessFinishedMessage: ProcessBaseMessage
    {
        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public ProcessStatus Status { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreProcessFinishedMessage"/> class.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="status">The status.</param>
        public RestoreProcessFinishedMessage(long processId, ProcessStatus status)
            : base(EventCode.RestoreFinished, processId)
        {
            Status = status;
        }
    }
}
