using GarneVio.Service.ManagementFramework.Notifications.Messages;
using GarneVio.Service.ManagementFramework.Notifications.Utility;

namespace GarneVio.Service.ManagementFramework.Notifications
{
    /// <summary>
    /// The different core events that the Service could trigger.
    /// </summary>
    public enum EventCode : ushort
    {
        [MessageClassInformation(typeof(BaseMessage), EventGroup.EmptyGroup)]
        EmptyEvent = 0,

        // Service messages
        // Code | EventCode.ServiceStarted | BaseMessage |
        // Description | Message allows management portlet be notified that service is online
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ServicesInformation)]
        ServiceStarted = (ushort)EventGroup.ServicesInformation + 1,

        // Code | EventCode.ServiceStatus | ServiceStatusMessage |
        // Description | Contains information about current service status (Active - True | Closing - False)
        [MessageClassInformation(typeof(ServiceStatusMessage), EventGroup.ServicesInformation)]
        ServiceStatus = (ushort)EventGroup.ServicesInformation + 2,

        //  Code | EventCode.ServiceFinishing |  BaseMessage|
        //  Description | Sends signal to portlet to disable updates in service.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ServicesInformation)]
        ServiceFinishing = (ushort)EventGroup.ServicesInformation + 3,

        //  Code | EventCode.ServiceStopped |  BaseMessage|
        //  Description | Raised when the service has stopped.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ServicesInformation)]
        ServiceStopped = (ushort)EventGroup.ServicesInformation + 4,

        //  Code | EventCode.ConnectionLossWithServer |  BaseMessage|
        //  Description | Raised when the connection with the backup server changed.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ServicesInformation)]
        ConnectionLossWithServer = (ushort)EventGroup.ServicesInformation + 5,

        //  Code | EventCode.WrongEventCode |  BaseMessage|
        //  Description | A status change that no management event stands for.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.EmptyGroup)]
        WrongEventCode = (ushort)EventGroup.EmptyGroup + 1,

        // Task management messages
        // Code | EventCode.TaskCreated | TaskManagementMessage |
        // Description | Raised when new task created. Management portlet is notified with task ID value.
        [MessageClassInformation(typeof(TaskManagementMessage), EventGroup.TaskManagement)]
        TaskCreated = (ushort)EventGroup.TaskManagement + 1,

        // Code | EventCode.TaskModified | TaskManagementMessage |
        // Description | Raised when task modified. Management portlet is notified with task ID value.
        [MessageClassInformation(typeof(TaskManagementMessage), EventGroup.TaskManagement)]
        TaskModified = (ushort)EventGroup.TaskManagement + 2,

        // Code | EventCode.TaskRemoved | TaskManagementMessage |
        // Description | Raised when task removed. Management portlet is notified with task ID value.
        [MessageClassInformation(typeof(TaskManagementMessage), EventGroup.TaskManagement)]
        TaskRemoved = (ushort)EventGroup.TaskManagement + 3,
        
        // Backup process event messages
        // Code | EventCode.BackupStarted | BackupProcessStartedMessage |
        // Description | Raised when backup started. Management portlet is notified with task ID value.
        [MessageClassInformation(typeof(BackupProcessStartedMessage), EventGroup.BackupProcess)]
        BackupStarted = (ushort)EventGroup.BackupProcess + 1,
        
        // Code | EventCode.BackupProgress | BackupProcessProgressMessage |
        // Description | Raised when on-going backup progress status changed.
        [MessageClassInformation(typeof(BackupProcessProgressMessage), EventGroup.BackupProcess)]
        BackupProgress = (ushort)EventGroup.BackupProcess + 2,

        // Code | EventCode.BackupFinished | BackupProcessFinishedMessage |
        // Description | Raised  when backup process finished with the specified status.
        [MessageClassInformation(typeof(BackupProcessFinishedMessage), EventGroup.BackupProcess)]
        BackupFinished = (ushort)EventGroup.BackupProcess + 3,

        // Restore process event messages
        // Code | EventCode.RestoreStarted | RestoreProcessStartedMessage |
        // Description | Raised when restore started.
        [MessageClassInformation(typeof(RestoreProcessStartedMessage), EventGroup.RestoreProcess)]
        RestoreStarted = (ushort)EventGroup.RestoreProcess + 1,

        // Code | EventCode.RestoreProgress | RestoreProcessProgressMessage |
        // Description | Raised when on-going restore progress status changed.
        [MessageClassInformation(typeof(RestoreProcessProgressMessage), EventGroup.RestoreProcess)]
        RestoreProgress = (ushort)EventGroup.RestoreProcess + 2,

        // Code | EventCode.RestoreFinished | RestoreProcessFinishedMessage |
        // Description | Raised  when restore process finished with the specified status.
        [MessageClassInformation(typeof(RestoreProcessFinishedMessage), EventGroup.RestoreProcess)]
        RestoreFinished = (ushort)EventGroup.RestoreProcess + 3,

        // Remove process event messages
        // Code | EventCode.RemoveStarted | BaseMessage |
        // Description | Raised when remove data process started.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.RemoveDataProcess)]
        RemoveStarted = (ushort)EventGroup.RemoveDataProcess + 1,

        // Code | EventCode.RemoveProgress | BaseMessage |
        // Description | Raised when on-going remove data process progress status changed.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.RemoveDataProcess)]
        RemoveProgress = (ushort)EventGroup.RemoveDataProcess + 2,

        // Code | EventCode.RemoveFinished | BaseMessage |
        // Description | Raised  when remove data process finished with the specified status.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.RemoveDataProcess)]
        RemoveFinished = (ushort)EventGroup.RemoveDataProcess + 3,

        // Client update process events
        // Code | EventCode.ClientUpdateAvailable | BaseMessage |
        // Description | Raised when client is notified about available update.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ClientUpdates)]
        ClientUpdateAvailable = (ushort)EventGroup.ClientUpdates + 1,

        // Code | EventCode.ClientUpdateStarted | BaseMessage |
        // Description | Raised when service started to update client components.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ClientUpdates)]
        ClientUpdateStarted = (ushort)EventGroup.ClientUpdates + 2,

        // Code | EventCode.ClientUpdateIgnored | BaseMessage |
        // Description | Raised when update is ignored due backup process.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ClientUpdates)]
        ClientUpdateIgnored = (ushort)EventGroup.ClientUpdates + 3,

        // Code | EventCode.ClientUpdateFinished | BaseMessage |
        // Description | Raised when update process done.
        [MessageClassInformation(typeof(BaseMessage), EventGroup.ClientUpdates)]
        ClientUpdateFinished = (ushort)EventGroup.ClientUpdates + 4,
    }
}
