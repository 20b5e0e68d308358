/*
 * Cmdlet Remove-Destination passes the given Id to the shared ClientHelper and writes whatever
 * that call returns as its single output for each input record.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.DomainObjects.Destination;

namespace GarneVio.PowerShell.Client.Destination
{
    [Cmdlet(VerbsCommon.Remove, "Destination")]
    public class RemoveDestination : Cmdlet
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true), ValidateNotNullOrEmpty]
        public string Id { get; set; }

        protected override void ProcessRecord()
        {
            WriteObject(ClientHelper.Instance.RemoveDestination(Id));
        }
    }
}
