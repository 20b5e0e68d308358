namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class ProcessBaseMessage: BaseMessage
    {
        /// <summary>
        /// Gets the process identifier.
        /// </summary>
        /// <value>The process identifier.</value>
        public long ProcessId { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessBaseMessage"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="processId">The process id.</param>
        public ProcessBaseMessage(EventCode code, long processId)
            : base(code)
        {
            ProcessId = processId;
        }
    }
}
