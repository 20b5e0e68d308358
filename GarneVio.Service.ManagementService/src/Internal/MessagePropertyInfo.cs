/*
 * Name and description pair for one property of a notification event; it can only be set from
 * within this assembly.
 */
using GarneVio.Service.ManagementFramework.Notifications;

namespace GarneVio.Service.ManagementService.Internal
{
	internal class MessagePropertyInfo : IMessagePropertyInfo
	{
		public string Name { get; internal set; }

		public string Description { get; internal set; }
	}
}
