/*
 * Data contracts returned by the task list. Each task carries its ID, name, destination, plugin
 * and resources. The file also holds the fault detail that starting a task can return.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarneVio.DomainObjects.Destination;

namespace GarneVio.PowerShell.Communication.Model.Tasks
{
    [DataContract]
    public class BackupTaskInfo
    {
        [DataMember] public string TaskId { get; set; }
        [DataMember] public string TaskName { get; set; }
        [DataMember] public DestinationData Destination { get; set; }
        [DataMember] public BackupPluginInfo PluginInfo { get; set; }
        [DataMember] public List<BackupResourceInfo> Resources { get; set; }
    }

    [DataContract]
    public class BackupPluginInfo
    {
        [DataMember] public string PluginId { get; set; }
        [DataMember] public string PluginName { get; set; }
    }

    /// <summary>
    /// Has no data members, so each resource is sent as an empty element and only the number of
    /// entries reaches the client.
    /// </summary>
    [DataContract]
    public class BackupResourceInfo
    {
    }

    /// <summary>
    /// Fault of StartTaskById/StartTaskByName: a task not found, or a service-side error.
    /// </summary>
    [DataContract]
    public class StartTaskFault
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public bool IsSystemError { get; set; }
    }
}
