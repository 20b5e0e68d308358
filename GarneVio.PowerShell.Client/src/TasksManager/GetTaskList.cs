/*
 * Cmdlet Get-TaskList asks the shared ClientHelper for the available tasks and writes each one to
 * the pipeline as its own object, in the order the returned collection enumerates them.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model.Tasks;

namespace GarneVio.PowerShell.Client.TasksManager
{
    /// <summary>
    /// Task to get all available background task.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "TaskList")]
    [OutputType(typeof(BackupTaskInfo), typeof(BackupPluginInfo))]
    public class GetTaskList : Cmdlet
    {
        protected override void ProcessRecord()
        {
            var tasks = ClientHelper.Instance.GetTaskList();

            foreach (var task in tasks)
            {
                WriteObject(task);
            }
        }

    }
}
