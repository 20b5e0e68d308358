/*
 * Client side of the PowerShell communication service. Every public method goes through the
 * private Call helper, which builds a new channel to ServiceAddress, makes one service call and
 * closes the channel. The singleton Instance holds no state. The address is a static settable
 * property that is read at each call, so changing it affects only later calls. The service host
 * also uses CreateBinding, so both ends share the same binding settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GarneVio.DomainObjects.Destination;
using GarneVio.PowerShell.Communication.Model;
using GarneVio.PowerShell.Communication.Model.Monitoring;
using GarneVio.PowerShell.Communication.Model.Tasks;

namespace GarneVio.PowerShell.Communication.Client
{
    /// <summary>
    /// The cmdlets' side of the plug-in's communication service: one channel a call.
    /// </summary>
    public class ClientHelper
    {
        private ClientHelper()
        {
        }

        public static ClientHelper Instance { get; } = new ClientHelper();

        /// <summary>Where the service's management plug-in listens.</summary>
        public static Uri ServiceAddress { get; set; } = new Uri("http://127.0.0.1:8734/GarneVio/PowerShell");

        internal static BasicHttpBinding CreateBinding()
        {
            // Raises the received message size limit to its maximum, so replies longer than the
            // default limit, such as long task or event lists, are not rejected.
            return new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
        }

        /// <summary>
        /// Void operations return true in the lambda only to satisfy Call's generic result type.
        /// </summary>
        public void SetEventHandler(int eventMask, string script) { Call(s => { s.SetEventHandler(eventMask, script); return true; }); }

        public string GetEventHandler(int eventMask) { return Call(s => s.GetEventHandler(eventMask)); }

        public Dictionary<int, string> GetAllEventHandlers() { return Call(s => s.GetAllEventHandlers()); }

        public bool RemoveEventHandler(int eventMask) { return Call(s => s.RemoveEventHandler(eventMask)); }

        public bool RemoveAllEventHandlers(bool stopOnError) { return Call(s => s.RemoveAllEventHandlers(stopOnError)); }

        public IList<MessageInfo> GetEventList() { return Call(s => s.GetEventList()); }

        public List<BackupTaskInfo> GetTaskList() { return Call(s => s.GetTaskList()); }

        public void StartTaskById(string id) { Call(s => { s.StartTaskById(id); return true; }); }

        public void StartTaskByName(string name) { Call(s => { s.StartTaskByName(name); return true; }); }

        /// <summary>The destinations are the service's accounts, each named by its GUID "user@server".</summary>
        public List<DestinationData> GetDestinationsList()
        {
            // Null filters ask for all accounts. For example, "user@host" gives UserName "user"
            // and Server "host". Without an '@', IndexOf returns -1, so UserName becomes empty and
            // Server is the whole string.
            return Call(s => s.GetUsers(null, null, null).ToList()).Select(guid => new DestinationData
                {
                    Id = guid,
                    UserName = guid.Substring(0, Math.Max(guid.IndexOf('@'), 0)),
                    Server = guid.Substring(guid.IndexOf('@') + 1)
                }).ToList();
        }

        public string RemoveDestination(string id) { return Call(s => s.RemoveUser(id)); }

        private static TResult Call<TResult>(Func<IPowerShellCommunicationService, TResult> call)
        {
            // A new factory for each call means no channel is shared between calls.
            var factory = new ChannelFactory<IPowerShellCommunicationService>(CreateBinding(), new EndpointAddress(ServiceAddress));
            var channel = factory.CreateChannel();
            try
            {
                TResult result = call(channel);
                ((IClientChannel)channel).Close();
                factory.Close();
                return result;
            }
            catch
            {
                ((IClientChannel)channel).Abort();
                // On any failure, Abort tears down the channel and factory without a graceful
                // close, which could itself throw on a faulted channel, and the original exception
                // is rethrown.
                factory.Abort();
                throw;
            }
        }
    }
}
