namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class RemoveProcessStartedMessage : ProcessBaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveProcessStartedMessage"/> class.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        public RemoveProcessStartedMessage(long processId)
            : base(EventCode.RemoveStarted, processId)
        {
        }
    }
}
