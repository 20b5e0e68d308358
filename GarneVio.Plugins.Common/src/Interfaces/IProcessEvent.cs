namespace GarneVio.Plugins.Common.Interfaces
{
    /// <summary>
    /// Payload of a ProcessEvent raised by a plugin context (see Implementation.Events).
    /// </summary>
    public interface IProcessEvent
    {
    }
}
