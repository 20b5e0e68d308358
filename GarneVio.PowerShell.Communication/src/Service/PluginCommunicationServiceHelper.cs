/*
 * Hosts the service implementation T on the same address and binding that ClientHelper uses, with
 * FaultActionRemover attached to the endpoint. There is one instance for each T. Start does
 * nothing while a host exists, and Stop does nothing when none exists.
 */
using System.ServiceModel;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model;

namespace GarneVio.PowerShell.Communication.Service
{
    /// <summary>
    /// Hosts the plug-in's communication service at <see cref="ClientHelper.ServiceAddress"/>.
    /// </summary>
    public class PluginCommunicationServiceHelper<T> where T : IPowerShellCommunicationService
    {
        private ServiceHost host;

        private PluginCommunicationServiceHelper()
        {
        }

        public static PluginCommunicationServiceHelper<T> Instance { get; } = new PluginCommunicationServiceHelper<T>();

        public void Start()
        {
            if (host != null)
            {
                return;
            }
            host = new ServiceHost(typeof(T));
            // The endpoint is always exposed under the full IPowerShellCommunicationService
            // contract, whatever else T implements.
            host.AddServiceEndpoint(typeof(IPowerShellCommunicationService), ClientHelper.CreateBinding(), ClientHelper.ServiceAddress)
                .Behaviors.Add(new FaultActionRemover());
            host.Open();
        }

        public void Stop()
        {
            if (host != null)
            {
                host.Close();
                // Clearing the field lets a later Start open a fresh host.
                host = null;
            }
        }
    }
}
