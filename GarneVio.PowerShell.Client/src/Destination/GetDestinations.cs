/*
 * Cmdlet Get-Destinations fetches the destination list from the shared ClientHelper instance and
 * writes each DestinationData to the pipeline as a separate object.
 */
using System.Collections.Generic;
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.DomainObjects.Destination;

namespace GarneVio.PowerShell.Client.Destination
{
    [Cmdlet(VerbsCommon.Get, "Destinations")]
    public class GetDestinations : Cmdlet
    {
        protected override void ProcessRecord()
        {
            List<DestinationData> destinationList = ClientHelper.Instance.GetDestinationsList();
            // A null list or an empty list produces no output and no error.
            if (destinationList != null && destinationList.Count > 0)
            {
                foreach (var destination in destinationList)
                {
                    WriteObject(destination);
                }
            }
        }
    }
}
