/*
 * A handler added through IServiceHelper.RegisterMessageHandler receives messages through
 * HandleMessage.
 */
namespace GarneVio.Service.ManagementFramework.Notifications
{
    public interface IMessageHandler
    {
        void HandleMessage(IMessage message);
    }
}
