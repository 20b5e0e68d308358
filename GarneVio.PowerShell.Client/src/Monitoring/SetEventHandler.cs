/*
 * Cmdlet Set-EventHandler registers a script for an event mask through the shared ClientHelper.
 * The script comes either as inline text (the default set) or from a file. The file path is
 * resolved against the current PowerShell location and the whole file is read; its text is
 * forwarded only if it is non-empty. Each record writes one bool: true once the service call
 * returns without throwing, and false when the read fails, the file is empty, or the call throws.
 * Errors are reported as non-terminating records.
 */
using System;
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using System.IO;


namespace GarneVio.PowerShell.Client.Monitoring
{
    [Cmdlet(VerbsCommon.Set, "EventHandler", DefaultParameterSetName = ScriptAsCodeParamSetName)]
    [OutputType(typeof(bool))]
    public class SetEventHandler : PSCmdlet
    {
        private const string ScriptAsFileParamSetName = "ScriptAsFileParamSet";

        private const string ScriptAsCodeParamSetName = "ScriptAsCodeParamSet";


        /// <summary>
        /// EventMask is mandatory in both sets, so it is required whichever way the script is
        /// given.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ScriptAsCodeParamSetName), Parameter(Mandatory = true, ParameterSetName = ScriptAsFileParamSetName), ValidateNotNullOrEmpty]
        public int EventMask { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ScriptAsCodeParamSetName), ValidateNotNullOrEmpty]
        public string ScriptText { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ScriptAsFileParamSetName), ValidateNotNullOrEmpty]
        public string ScriptFile { get; set; }

        protected override void ProcessRecord()
        {
            switch (ParameterSetName)
            {
                case ScriptAsCodeParamSetName:
                    WriteObject(CallSetEventHandler(EventMask, ScriptText));
                    break;
                case ScriptAsFileParamSetName:
                    {
                        string script = LoadScriptFromFile(ScriptFile);
                        // An empty file or a failed read skips the service call and writes false;
                        // LoadScriptFromFile has already reported any read failure.
                        WriteObject((!string.IsNullOrEmpty(script)) ? CallSetEventHandler(EventMask, script) : false);
                    }
                    break;
                default:
                    throw new ArgumentException("Invalid ParameterSet name - " + ParameterSetName);
            }
        }

        private bool CallSetEventHandler(int eventMask, string script)
        {
            try
            {
                ClientHelper.Instance.SetEventHandler(eventMask, script);
                // Success means only that no exception came back; no return value from the service
                // call is used.
                return true;
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "ErrorCallSetEventHandler", ErrorCategory.InvalidResult, eventMask));
            }
            return false;
        }

        private string LoadScriptFromFile(string fileName)
        {
            try
            {
                // GetUnresolvedProviderPathFromPSPath maps a relative or PowerShell-drive path to
                // a file system path using the session's current location, without requiring the
                // file to exist.
                return File.ReadAllText(SessionState.Path.GetUnresolvedProviderPathFromPSPath(fileName));
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "UnableToReadScriptFile", ErrorCategory.ReadError, fileName));
                // Returning null tells the caller to write false without calling the service.
                return null;
            }
        }
    }
}
