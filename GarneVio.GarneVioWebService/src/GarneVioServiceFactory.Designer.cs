using System.ServiceModel;
using System.ServiceModel.Security;

namespace GarneVio.GarneVioWebService
{
    public class GarneVioServiceFactory : IGarneVioServiceFactory
    {
        private static readonly IGarneVioServiceFactory Factory = new GarneVioServiceFactory();

        private GarneVioServiceFactory()
        {
        }

        public static IGarneVioServiceFactory Instance
        {
            get { return Factory; }
        }

        public IGarneVioServiceClient NewGarneVioServiceClient(string serverUrl,
                                                                      string userName,
                                                                      string password)
        {
            var endpointAddress = new EndpointAddress(new System.Uri(serverUrl));
            var client = new GarneVioServiceReference.GarneVioServiceClient("BasicHttpBinding_IGarneVioService", endpointAddress);

            client.Endpoint.Behaviors.Add(new LoggingEndpointBehavior()); 
            client.Endpoint.Behaviors.Add(new TimeSyncFreeEndpointBehavior());

            client.ClientCredentials.UserName.UserName = userName;
            client.ClientCredentials.UserName.Password = password;
            client.SetTimeout(client.Timeout);
            return client;
        }
    }
}
