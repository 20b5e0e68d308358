/*
 * Bit flags for ending a session; LOGOFF is zero, so it means no other bit is set.
 */
using System;

namespace GarneVio.Client.Shared.SystemCore.Enums
{
    [Flags]
    public enum ShutdownFlags : short
    {
        LOGOFF = 0,
        SHUTDOWN = 1,
        REBOOT = 2,
        FORCE = 4,
        POWEROFF = 8
    }
}
