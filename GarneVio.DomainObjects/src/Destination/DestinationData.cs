/*
 * A plain holder of four strings whose properties read and write their backing fields directly,
 * with no checks, so any value may be null.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.DomainObjects.Destination
{
    /// <summary>
    /// Under DataContract only members marked DataMember are serialized, so a new property needs
    /// that attribute too.
    /// </summary>
    [DataContract()]
    public class DestinationData
    {
        private string _id;
        private string _userName;
        private string _server;
        private string _type;

        [DataMember()]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        [DataMember()]
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        [DataMember()]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }
        [DataMember()]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
