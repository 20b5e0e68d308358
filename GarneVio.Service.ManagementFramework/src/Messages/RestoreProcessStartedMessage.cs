namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class RestoreProcessStartedMessage: ProcessBaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreProcessStartedMessage"/> class.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        public RestoreProcessStartedMessage(long processId)
            : base(EventCode.RestoreStarted, processId)
        {
        }
    }
}
