using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace GarneVio.PowerShell.Communication.Service
{
    /// <summary>
    /// Mono's ServiceHost writes a WS-Addressing Action header into SOAP 1.1 faults, which a BasicHttpBinding client
    /// (PowerShell's WCF) refuses; the fault goes out without it, as on BasicHttpBinding it should.
    /// </summary>
    internal class FaultActionRemover : IEndpointBehavior, IDispatchMessageInspector
    {
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (reply != null && reply.IsFault)
            {
                reply.Headers.Action = null;
            }
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext) { return null; }
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }
}
