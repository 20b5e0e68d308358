/*
 * Typed collection of ClientExchangeStore objects over Resources, in which Add keeps Name unique
 * by checking FindExchangeStore first.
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
    public class ClientExchangeStores : Resources
    {
        public ClientExchangeStores()
        { }

        public new ClientExchangeStore this[int index]
        {
            get
            {
                return (ClientExchangeStore)base[index];
            }
        }

        public new ClientExchangeStore this[string name]
        {
            get
            {
                return (ClientExchangeStore)base[name];
            }
        }

        /// <summary>
        /// When a store with the same Name is already present, the argument is not added but is
        /// still returned, so callers may hold an object that is not in the collection.
        /// </summary>
        public ClientExchangeStore Add(ClientExchangeStore exchangeStore)
        {
            if (FindExchangeStore(exchangeStore.Name) == null)
            {
                base.Add(exchangeStore);
            }
            return exchangeStore;
        }

        /// <summary>
        /// Returns the stored instance when one exists; otherwise it creates, adds and returns a
        /// new one.
        /// </summary>
        public virtual ClientExchangeStore Add(string storeName)
        {
            ClientExchangeStore data = FindExchangeStore(storeName);
            if (data == null)
            {
                data = new ClientExchangeStore(storeName);
                base.Add(data);
            }
            return data;
        }
        
        public bool Contain(string storeName)
        {
            return (FindExchangeStore(storeName) != null);
        }

        public ClientExchangeStore FindExchangeStore(string name)
        {
            // Linear, case-sensitive match on Name. Every element must be a ClientExchangeStore,
            // or the foreach cast throws.
            foreach (ClientExchangeStore clientResource in this)
            {
                if (clientResource.Name == name)
                {
                    return clientResource;
                }
            }

            return null;
        }

        public ClientExchangeStore FindExchangeStoreByName(string name)
        {
            foreach (ClientExchangeStore clientResource in this)
            {
                // Searches the metadata name case-insensitively and skips stores built without VSS
                // data, so it can miss stores that FindExchangeStore would find.
                if (clientResource.Data !=null && clientResource.Data.Name.Equals(name,StringComparison.OrdinalIgnoreCase))
                    return clientResource;
            }
            return null;
        }
    }
}
