using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model.Destination;
using GarneVio.DomainObjects.Destination;

namespace GarneVio.PowerShell.Client.Destination
{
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
