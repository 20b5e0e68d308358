using System;

namespace GarneVio.Plugins.ExchangeServer
{
    /// <summary>
    /// Flags used to specify various database options
    /// </summary>
    public enum DatabaseFlags : int 
    { 
        BACKUPABLE = 0x00000010,
    };
}
