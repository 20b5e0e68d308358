using GarneVio.Service.ManagementFramework.Notifications.Utility;

namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    /// <summary>
    /// Message class to transfer service status.
    /// </summary>
    public class ServiceStatusMessage : BaseMessage
    {
        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        [MessageProperty(HelpMessage = "Service status - True if service is online")]
        public bool IsOnline { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceStatusMessage"/> class.
        /// </summary>
        /// <param name="code">The event code.</param>
        public ServiceStatusMessage(EventCode code, bool isOnline)
            : base(code)
        {
            IsOnline = isOnline;
        }
    }
}
