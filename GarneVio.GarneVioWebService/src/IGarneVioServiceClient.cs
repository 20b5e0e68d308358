using System;
using System.ServiceModel;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.GarneVioWebService
{
    public interface IGarneVioServiceFactory
    {
        IGarneVioServiceClient NewGarneVioServiceClient(string serverUrl, string userName, string password);
    }

    /// <summary>
    /// The web-service proxy as the programs hold it: the contract, the channel state and the
    /// operation timeout in milliseconds.
    /// </summary>
    public interface IGarneVioServiceClient : IGarneVioService, IDisposable
    {
        string Url { get; }
        CommunicationState State { get; }
        int Timeout { get; }
        void SetTimeout(int milliseconds);
        void InitResponseTracking(string logsFolderPath, bool shouldTrack);
        long GetResponseLength(string actionName);
    }
}
