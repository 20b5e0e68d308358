/*
 * Data holder that describes a notification event by its group, code, name and list of property
 * descriptors.
 */
using System.Collections.Generic;
using GarneVio.Service.ManagementFramework.Notifications;

namespace GarneVio.Service.ManagementService.Internal
{
	internal class MessageInfo : IMessageInfo
	{
		public MessageInfo()
		{
			// Starts with an empty list, so callers can add properties without a null check.
			Properties = new List<IMessagePropertyInfo>();
		}

		public EventGroup GroupId { get; set; }

		public EventCode EventId { get; internal set; }

		public string EventName { get; internal set; }

		public IList<IMessagePropertyInfo> Properties { get; private set; }
	}
}
