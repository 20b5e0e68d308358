/*
 * Measures each client reply. BeforeSendRequest returns the last segment of the request action as
 * correlation state. AfterReceiveReply buffers the reply, stores its encoded size under that
 * action and, if tracking is on, appends the reply XML to a log file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.GarneVioWebService
{
    public sealed class MessageInspector : IClientMessageInspector
    {
        #region .Ctor
        public MessageInspector(string logsFolderPath, bool trackResponses)
        {
            LogsFolderPath = logsFolderPath;
            TrackResponses = trackResponses;
        }
        #endregion

        #region Properties
        public string LogsFolderPath { get; set; }
        public bool TrackResponses { get; set; }
        #endregion

        #region IClientMessageInspector Members
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // A Message can be read only once, so the reply is buffered, traced from copies and
            // replaced by a fresh copy for the caller.
            using (MessageBuffer messageBuffer = reply.CreateBufferedCopy(int.MaxValue))
            {
                // The correlation state is the action name from BeforeSendRequest;
                // Convert.ToString turns null into an empty string.
                var actionName = Convert.ToString(correlationState);
                TraceMessage(messageBuffer, actionName);
                reply = messageBuffer.CreateMessage();
            }
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            using (MessageBuffer messageBuffer = request.CreateBufferedCopy(int.MaxValue))
            {
                Message target = messageBuffer.CreateMessage();
                // For an action ending in ".../IGarneVioService/GetUsage" the key becomes
                // "GetUsage".
                string actionName = target.Headers.Action.Split('/').LastOrDefault() ?? string.Empty;
                // Buffering consumed the original request, so it must be replaced by a copy.
                request = messageBuffer.CreateMessage();
                return actionName;
            }
        }
        #endregion

        #region Public Methods
        internal long GetResponseLength(string actionName)
        {
            long responseLength;
            // An action never seen yields 0, the default TryGetValue leaves.
            ResponseLength.TryGetValue(actionName, out responseLength);
            return responseLength;
        }
        #endregion

        #region Private Members
        private readonly static ConcurrentDictionary<string, long> ResponseLength = new ConcurrentDictionary<string, long>();
        #endregion

        #region Private Methods
        private void CalculateResponseLength(Message message, string actionName)
        {
            using (var ms = new MemoryStream())
            {
                using (var mtomWriter = XmlDictionaryWriter.CreateMtomWriter(ms, Encoding.UTF8, 10485760, "application/xop+xml"))
                {
                    message.WriteMessage(mtomWriter);
                    mtomWriter.Flush();
                    // The stream position here is taken as the reply size, and it replaces any
                    // earlier value for the action.
                    long messageSize = ms.Position;
                    ResponseLength.AddOrUpdate(actionName, messageSize, (key, oldValue) => messageSize);
                }
            }
        }
        
        private string GetTargetLogFileName(string contentType)
        {
            // An entry module named app.exe gives response.app.exe.xml, or response.app.exe.html
            // for an HTML reply.
            var moduleName = Assembly.GetEntryAssembly().ManifestModule.Name;
            return contentType.Equals("text/html")
                             ? string.Format("response.{0}.html", moduleName)
                             : string.Format("response.{0}.xml", moduleName);
        }

        private void TraceMessage(MessageBuffer messageBuffer, string actionName)
        {
            Message message = messageBuffer.CreateMessage();
            CalculateResponseLength(message, actionName);

            if (TrackResponses)
            {
                using (var stringWriter = new StringWriter())
                {
                    using (var writer = new XmlTextWriter(stringWriter))
                    {
                        // A fresh copy is needed because the size calculation already consumed the
                        // first one.
                        message = messageBuffer.CreateMessage();

                        message.WriteMessage(writer);
                    }

                    WriteStreamToFile(GetTargetLogFileName(messageBuffer.MessageContentType), stringWriter);
                }
            }
        }

        private void WriteStreamToFile(string fileName, StringWriter stringWriter)
        {
            try
            {
                var path = Path.Combine(LogsFolderPath, fileName);
                using (var writer = new StreamWriter(path, true))
                {
                    writer.Write(stringWriter.ToString());
                    // Each append ends with a separator holding the local write time, so one file
                    // collects many replies.
                    writer.Write("\n--{0}--\n\n", System.DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                // Write failures, including a null folder path, are reported and swallowed so that
                // the service call goes on.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                    Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { fileName, stringWriter }, ex);
            }
        }
        #endregion
    }
}
