/*
 * Shared notification contract; BaseMessage sets Id from EventDate ticks, raised when needed so it
 * keeps increasing.
 */
using System;

namespace GarneVio.Service.ManagementFramework.Notifications
{
    public interface IMessage
    {
        long Id { get; }
        DateTime EventDate { get; }
        EventCode EventCode { get; }
    }
}
