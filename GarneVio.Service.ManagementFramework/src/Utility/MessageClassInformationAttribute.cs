/*
 * Placed on each EventCode member to pair the code with its message class and group, so
 * BackupProgress maps to BackupProcessProgressMessage under BackupProcess.
 */
using System;

namespace GarneVio.Service.ManagementFramework.Notifications.Utility
{
    /// <summary>
    /// Restricted to fields, which includes enum members such as EventCode's.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MessageClassInformationAttribute: Attribute
    {
        public Type MessageType { get; private set; }

        public EventGroup GroupId { get; private set; }

        public MessageClassInformationAttribute(Type messageType, EventGroup groupId)
        {
            MessageType = messageType;
            GroupId = groupId;
        }
    }
}
