using System.Collections.Generic;
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model.Destination;
using GarneVio.DomainObjects.Destination;

namespace GarneVio.PowerShell.Client.Destination
{
    public class GetDestinations : Cmdlet
    {
        protected override void ProcessRecord()
        {
            List<DestinationData> destinationList = ClientHelper.Instance.GetDestinationsList();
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
