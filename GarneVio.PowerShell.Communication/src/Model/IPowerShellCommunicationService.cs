using System.Collections.Generic;
using System.ServiceModel;
using GarneVio.PowerShell.Communication.Model.Monitoring;
using GarneVio.PowerShell.Communication.Model.Tasks;

namespace GarneVio.PowerShell.Communication.Model
{
    /// <summary>
    /// The contract the management plug-in serves to the PowerShell cmdlets.
    /// </summary>
    [ServiceContract]
    public interface IPowerShellCommunicationService : IMonitoringManager, ITaskManager
    {
        /// <summary>GUIDs of the destinations (accounts) matching the one filter given.</summary>
        [OperationContract]
        IEnumerable<string> GetUsers(string guid, string server, string name);

        [OperationContract]
        string RemoveUser(string guid);
    }
}
