/*
 * Cmdlet Get-EventHandler reads event handler scripts from the shared ClientHelper in one of two
 * modes. Given an EventMask, it writes whatever GetEventHandler returns for that mask. With -All
 * it asks for every handler and writes each one as a HandlerInformation that pairs the mask with
 * its script text. Failures in either mode become non-terminating errors, so the pipeline keeps
 * running.
 */
using System;
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;


namespace GarneVio.PowerShell.Client.Monitoring
{
    [Cmdlet(VerbsCommon.Get, "EventHandler", DefaultParameterSetName = GetByEventMaskParamSetName)]
    [OutputType(typeof(string), typeof(GetEventHandler.HandlerInformation))]
    public class GetEventHandler : PSCmdlet
    {
        private const string GetByEventMaskParamSetName = "GetByEventMaskParamSet";

        private const string GetAllHandlersParamSetName = "GetAllHandlersParamSet";

        [Parameter(Mandatory = true, ParameterSetName = GetByEventMaskParamSetName)]
        public int EventMask { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = GetAllHandlersParamSetName)]
        public SwitchParameter All { get; set; }

        protected override void ProcessRecord()
        {
            switch (ParameterSetName)
            {
                // This is the default set, which PowerShell picks when the supplied parameters do
                // not settle the choice.
                case GetByEventMaskParamSetName:
                    try
                    {
                        WriteObject(ClientHelper.Instance.GetEventHandler(EventMask));
                    }
                    catch (Exception e)
                    {
                        // The mask is attached as the error's target object, so the failing
                        // request can be identified.
                        WriteError(new ErrorRecord(e, "GetEventHandlerFailed", ErrorCategory.NotSpecified, EventMask));
                    }
                    break;
                case GetAllHandlersParamSetName:
                    try
                    {
                        var handlers = ClientHelper.Instance.GetAllEventHandlers();
                        // Each entry's Key is read as the mask and its Value as the script text.
                        foreach(var handler in handlers)
                        {
                            HandlerInformation info = new HandlerInformation()
                            {
                            EventMask = handler.Key,
                            ScriptCode = handler.Value
                            };
                            WriteObject(info);
                        }
                    }
                    catch (Exception e)
                    {
                        // No target object is attached because the failure is not tied to one
                        // mask; handlers written before the exception stay in the output.
                        WriteError(new ErrorRecord(e, "GetAllEventHandlersFailed", ErrorCategory.NotSpecified, null));
                    }
                    break;
                default:
                    throw new ArgumentException("Invalid ParameterSet name - " + ParameterSetName);
            }
        }

        /// <summary>
        /// Gives each -All result named EventMask and ScriptCode properties for display and further
        /// piping.
        /// </summary>
        public class HandlerInformation
        {
            public int EventMask {get; set;}
            public string ScriptCode {get; set;}
        }
    }
}
