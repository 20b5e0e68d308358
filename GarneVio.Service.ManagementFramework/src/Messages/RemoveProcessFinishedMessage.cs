namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class RemoveProcessFinishedMessage: ProcessBaseMessage
    {
        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public ProcessStatus Status { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveProcessFinishedMessage"/> class.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="status">The status.</param>
        public RemoveProcessFinishedMessage(long processId, ProcessStatus status)
            : base(EventCode.RemoveFinished, processId)
        {
            Status = status;
        }
    }
}
