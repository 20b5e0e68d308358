/*
 * Gives the same typed int and string indexers as ClientExchangeStores, read-only, by passing each
 * lookup straight to the base class. It adds no storage or behaviour of its own.
 */
using System;
using System.Xml.Serialization;
using GarneVio.ExchangeVssHelper;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Plugins.MAPI;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientExchangeServerStores : ClientExchangeStores
    {
        public ClientExchangeServerStores()
        { }

        public new ClientExchangeStore this[int index]
        {
            get
            {
                return base[index];
            }
        }

        public new ClientExchangeStore this[string name]
        {
            get
            {
                return base[name];
            }
        }
    }
}
