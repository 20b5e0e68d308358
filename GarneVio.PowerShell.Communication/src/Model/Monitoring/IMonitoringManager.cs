/*
 * Service contract for managing event handler scripts keyed by an integer event mask, and for
 * listing the events those scripts can handle.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace GarneVio.PowerShell.Communication.Model.Monitoring
{
    /// <summary>
    /// Event handler scripts and the list of events they can handle.
    /// </summary>
    [ServiceContract]
    public interface IMonitoringManager
    {
        [OperationContract]
        void SetEventHandler(int eventMask, string script);

        [OperationContract]
        string GetEventHandler(int eventMask);

        [OperationContract]
        Dictionary<int, string> GetAllEventHandlers();

        [OperationContract]
        bool RemoveEventHandler(int eventMask);

        [OperationContract]
        bool RemoveAllEventHandlers(bool stopOnError);

        /// <summary>
        /// Gives each event's group, code, name and the properties a handler script receives.
        /// </summary>
        [OperationContract]
        IList<MessageInfo> GetEventList();
    }
}
