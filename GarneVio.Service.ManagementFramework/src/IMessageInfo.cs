/*
 * Describes one event for IServiceHelper.GetMessageInfos: its code, name and group, plus the
 * named, described properties its message carries.
 */
using System.Collections.Generic;

namespace GarneVio.Service.ManagementFramework.Notifications
{
    public interface IMessageInfo
    {
        EventGroup GroupId { get; set; }
        EventCode EventId { get; }
        string EventName { get; }
        IList<IMessagePropertyInfo> Properties { get; }
    }

    public interface IMessagePropertyInfo
    {
        string Name { get; }
        string Description { get; }
    }
}
