/*
 * Group bases are spaced 0x100 apart, and each EventCode adds a small offset, so
 * ServicesInformation 0x100 plus 2 gives ServiceStatus 0x102.
 */
namespace GarneVio.Service.ManagementFramework.Notifications
{
    public enum EventGroup : ushort
    {
        EmptyGroup = 0x0,

        ServicesInformation = 0x100,

        TaskManagement = 0x200,
        
        BackupProcess = 0x300,
        
        RestoreProcess = 0x400,

        RemoveDataProcess = 0x500,

        ClientUpdates = 0x600,

        DestinationManagement = 0x700
    }
}
