using GarneVio.Diagnostics.Interfaces;
using GarneVio.Service.ManagementFramework.Notifications;
using System.Collections.Generic;

namespace GarneVio.Service.ManagementFramework
{
    public interface IServiceHelper
    {
        /// <summary>
        /// Gets the service setting folder.
        /// </summary>
        /// <value>The service setting folder.</value>
        string ServiceSettingsFolder { get; }

        /// <summary>
        /// Gets the diagnostics service.
        /// </summary>
        /// <value>The diagnostics service.</value>
        DiagnosticsService Diagnostics { get; }

        /// <summary>
        /// Registers the message handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        void RegisterMessageHandler(IMessageHandler handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler(IMessageHandler handler);

        /// <summary>
        /// Gets the message infos.
        /// </summary>
        /// <returns>List of available messages.</returns>
        IList<IMessageInfo> GetMessageInfos();
    }
}
