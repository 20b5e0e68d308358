/*
 * Defines a cmdlet class that collects a destination's server, user name, password and key as four
 * mandatory string parameters. Each one can be bound directly, from a piped value, or from a piped
 * object's property of the same name. ValidateNotNullOrEmpty makes PowerShell reject a null or
 * empty value before ProcessRecord runs.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.DomainObjects.Destination;

namespace GarneVio.PowerShell.Client.Destination
{
    public class AddDestination : Cmdlet
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true), ValidateNotNullOrEmpty]
        public string Server { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true), ValidateNotNullOrEmpty]
        public string UserName { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true), ValidateNotNullOrEmpty]
        public string Password { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true), ValidateNotNullOrEmpty]
        public string Key { get; set; }

        protected override void ProcessRecord()
        {
        }
    }
}
