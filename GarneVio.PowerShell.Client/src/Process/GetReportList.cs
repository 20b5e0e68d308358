/*
 * Declares a parameterless cmdlet class whose ProcessRecord body is empty, so it writes no output.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model;

namespace GarneVio.PowerShell.Client.Process
{
    public class GetReportList : Cmdlet
    {
        protected override void ProcessRecord()
        {
        }
    }
}
