/*
 * Gives each behavior instance its own MessageInspector and registers it with the client runtime,
 * so every reply on that endpoint is measured. Callers can later switch on file logging and read
 * back the last reply size for an action.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace GarneVio.GarneVioWebService
{
    public class LoggingEndpointBehavior :IEndpointBehavior
    {
        public LoggingEndpointBehavior()
        {
            // Logging starts off with a null folder, so nothing is written until
            // InitResponseTracking sets both.
            MessageInspector = new MessageInspector(null, false);
        }

        #region Properties
        MessageInspector MessageInspector { get; set; }
        #endregion

        #region Public Methods
        public void InitResponseTracking(string logsFolderPath, bool shouldTrack)
        {
            MessageInspector.LogsFolderPath = logsFolderPath;
            MessageInspector.TrackResponses = shouldTrack;
        }

        /// <summary>
        /// Sizes live in a dictionary that all inspectors share, so any endpoint's reply for this
        /// action can supply the value.
        /// </summary>
        public long GetResponceLength( string actionName)
        {
            return MessageInspector.GetResponseLength(actionName);
        }
        #endregion

        #region IEndpointBehavior Members
        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(MessageInspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
        #endregion
    }
}
