/*
 * Declares a cmdlet class with one mandatory parameter, ProcessId, a long; its ProcessRecord body
 * is empty, so it writes nothing.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;

namespace GarneVio.PowerShell.Client.Process
{
    public class GetReportByProcessId : Cmdlet
    {
        [Parameter(Mandatory = true), ValidateNotNullOrEmpty]
        public long ProcessId { get; set; }

        protected override void ProcessRecord()
        {
        }
    }
}
