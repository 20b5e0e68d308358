using System;
using GarneVio.Service.ManagementFramework.Notifications.Utility;

namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    /// <summary>
    /// Common class base for all other message structures.
    /// </summary>
    public class BaseMessage : IMessage
    {
        /// <summary>
        /// Gets the message identifier.
        /// </summary>
        /// <value>The message identifier.</value>
        [MessageProperty(HelpMessage = "Message Id")]
        public long Id { get; private set; }

        /// <summary>
        /// Gets the event date.
        /// </summary>
        /// <value>The event date.</value>
        [MessageProperty(HelpMessage = "Event date")]
        public DateTime EventDate { get; private set; }

        /// <summary>
        /// Gets the event code.
        /// </summary>
        /// <value>The event code.</value>
        [MessageProperty(HelpMessage = "Message code")]
        public EventCode EventCode { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseMessage"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        public BaseMessage(EventCode code)
        {
            EventDate = DateTime.Now;
            Id = NextId(EventDate.Ticks);
            EventCode = code;
        }

        private static readonly object _idLock = new object();
        private static long _lastId;

        private static long NextId(long ticks)
        {
            lock (_idLock)
            {
                _lastId = Math.Max(ticks, _lastId + 1);
                return _lastId;
            }
        }
        
    }
}
