/*
 * Cmdlet Start-Task asks the service, through the shared ClientHelper, to start one task
 * identified either by Id or by Name. Each identifier has its own parameter set and can also be
 * bound from a piped object's property. The cmdlet writes true once the start call returns without
 * throwing. A WCF fault carrying StartTaskFault becomes a non-terminating error and a false
 * result; any other exception is not caught here.
 */
using System.ServiceModel;
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model.Tasks;

namespace GarneVio.PowerShell.Client.TasksManager
{
    /// <summary>
    /// Task to start background task by its name (or id).
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, "Task")]
    [OutputType(typeof(bool))]
    public class StartTask : PSCmdlet
    {
        private const string StartTaskByIdParamSetName = "StartTaskByIdParamSet";
        private const string StartTaskByNameParamSetName = "StartTaskByNameParamSet";

        /// <summary>
        /// Gets or sets the id of the task
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = StartTaskByIdParamSetName)]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the task
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = StartTaskByNameParamSetName)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                switch (ParameterSetName)
                {
                    case StartTaskByIdParamSetName:
                        ClientHelper.Instance.StartTaskById(Id);
                        break;
                    case StartTaskByNameParamSetName:
                        ClientHelper.Instance.StartTaskByName(Name);
                        break;
                    default:
                        // This ArgumentException is not a FaultException, so the catch below does
                        // not handle it and it propagates out of ProcessRecord.
                        throw new System.ArgumentException("Invalid ParameterSet name - " + ParameterSetName);
                }
                WriteObject(true);
            }
            catch (FaultException<StartTaskFault> e)
            {
                // IsSystemError decides how the fault is reported: true becomes a service-side
                // error, and false becomes an argument value error in the ObjectNotFound category.
                WriteError(e.Detail.IsSystemError
                               ? new ErrorRecord(e, "ServiceSideError", ErrorCategory.NotSpecified, this)
                               : new ErrorRecord(e, "ArgumentValueError", ErrorCategory.ObjectNotFound, this));
                WriteObject(false);
            }
        }
    }
}
