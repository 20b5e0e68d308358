using System.Collections.Generic;
using System.ServiceModel;

namespace GarneVio.PowerShell.Communication.Model.Tasks
{
    /// <summary>
    /// The service's backup tasks: list them and start one.
    /// </summary>
    [ServiceContract]
    public interface ITaskManager
    {
        [OperationContract]
        List<BackupTaskInfo> GetTaskList();

        [OperationContract]
        [FaultContract(typeof(StartTaskFault))]
        void StartTaskById(string id);

        [OperationContract]
        [FaultContract(typeof(StartTaskFault))]
        void StartTaskByName(string name);
    }
}
