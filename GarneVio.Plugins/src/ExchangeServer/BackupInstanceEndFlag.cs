/*
 * Integer-backed end status of a backup instance: 0 means error, 1 means success.
 */
namespace GarneVio.Plugins.ExchangeServer
{
    public enum BackupInstanceEndFlag : int 
    { 
        ERROR   = 0,
        SUCCESS = 0x00000001
    };
}
