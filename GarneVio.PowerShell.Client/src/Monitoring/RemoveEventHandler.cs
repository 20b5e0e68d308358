/*
 * Cmdlet Remove-EventHandler deletes event handlers through the shared ClientHelper, either the
 * one selected by EventMask (the default set) or all of them with -All. Each mode runs through a
 * private helper. The helper returns the service's bool result, or reports the exception as a
 * non-terminating error and returns false, so each record writes exactly one bool. -StopOnError
 * exists only in the -All set and is passed straight through to the service call.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using System;


namespace GarneVio.PowerShell.Client.Monitoring
{
    [Cmdlet(VerbsCommon.Remove, "EventHandler", DefaultParameterSetName = RemoveByEventMaskParamSetName)]
    [OutputType(typeof(bool))]
    public class RemoveEventHandler : PSCmdlet
    {
        private const string RemoveByEventMaskParamSetName = "RemoveByEventMaskParamSet";

        private const string RemoveAllParamSetName = "RemoveAllParamSet";

        [Parameter(Mandatory = true, ParameterSetName = RemoveByEventMaskParamSetName), ValidateNotNullOrEmpty]
        public int EventMask { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = RemoveAllParamSetName)]
        public SwitchParameter All { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = RemoveAllParamSetName)]
        public SwitchParameter StopOnError { get; set; }

        protected override void ProcessRecord()
        {
            switch (ParameterSetName)
            {
                case RemoveByEventMaskParamSetName:
                    WriteObject(RemoveByEventMask(EventMask));
                    break;
                case RemoveAllParamSetName:
                    // ToBool turns an absent switch into false, so the service receives an
                    // ordinary bool.
                    WriteObject(RemoveAll(StopOnError.ToBool()));
                    break;
                default:
                    throw new ArgumentException("Invalid ParameterSet name - " + ParameterSetName);
            }
        }

        private bool RemoveByEventMask(int eventMask)
        {
            try
            {
                return ClientHelper.Instance.RemoveEventHandler(eventMask);
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "RemoveEventHandler", ErrorCategory.InvalidResult, eventMask));
            }
            // Reached only after the catch above has written the error.
            return false;
        }

        private bool RemoveAll(bool stopOnError)
        {
            try
            {
                return ClientHelper.Instance.RemoveAllEventHandlers(stopOnError);
            }
            catch (Exception e)
            {
                // The cmdlet is the error target because no single mask is involved.
                WriteError(new ErrorRecord(e, "RemoveAllEventHandlers", ErrorCategory.InvalidResult, this));
            }
            return false;
        }
   }
}
