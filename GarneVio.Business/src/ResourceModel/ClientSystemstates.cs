/*
 * Typed collection of ClientSystemstate objects in which both Add overloads keep Name unique by
 * searching with FindSystemstate first.
 */
using System;
using System.Xml.Serialization;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientSystemstates : Resources
    {
        public ClientSystemstates()
        { }

        public new ClientSystemstate this[int index]
        {
            get
            {
                return (ClientSystemstate)base[index];
            }
        }

        public new ClientSystemstate this[string name]
        {
            get
            {
                return (ClientSystemstate)base[name];
            }
        }

        /// <summary>
        /// A duplicate name leaves the collection unchanged, yet the argument is still returned
        /// rather than the entry already stored.
        /// </summary>
        public ClientSystemstate Add(ClientSystemstate systemstate)
        {
            if (FindSystemstate(systemstate.Name) == null)
            {
                base.Add(systemstate);
            }
            return systemstate;
        }

        /// <summary>
        /// Returns the existing entry for that name, or creates and adds a new one.
        /// </summary>
        public ClientSystemstate Add(string systemstateName)
        {
            ClientSystemstate systemstate = FindSystemstate(systemstateName);
            if (systemstate == null)
            {
                systemstate = new ClientSystemstate(systemstateName);
                base.Add(systemstate);
            }
            return systemstate;
        }

        public bool Contain(string systemstateName)
        {
            return (FindSystemstate(systemstateName) != null);
        }

        public ClientSystemstate FindSystemstate(string name)
        {
            // Linear, case-sensitive match. An element of another type makes the foreach cast
            // throw.
            foreach (ClientSystemstate clientResource in this)
            {
                if (clientResource.Name == name)
                {
                    return clientResource;
                }
            }

            return null;
        }
    }
}
