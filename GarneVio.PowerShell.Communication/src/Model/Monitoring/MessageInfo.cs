/*
 * Data contracts that describe an event to the cmdlets: its group, code and name, plus the named
 * and described properties a handler script can use.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarneVio.Service.ManagementFramework.Notifications;

namespace GarneVio.PowerShell.Communication.Model.Monitoring
{
    [DataContract]
    public class MessageInfo
    {
        [DataMember] public EventGroup GroupId { get; set; }
        [DataMember] public EventCode EventId { get; set; }
        [DataMember] public string EventName { get; set; }
        [DataMember] public List<MessagePropertyInfo> Properties { get; set; }
    }

    [DataContract]
    public class MessagePropertyInfo
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
    }
}
