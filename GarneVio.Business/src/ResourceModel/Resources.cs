/*
 * Holds an ordered list of Resource items and exposes it as an enumerable collection, with lookup
 * by position or by name. Clear walks the list from the front. When asked, it passes each item's
 * name to the overridable DeletePermanently hook before dropping the entry, so a derived
 * collection can remove the real resource while the base only forgets it. The KnownType attributes
 * let the data-contract serializer handle the listed derived types inside ResourceList.
 */
using System;
using GarneVio.Client.Shared.Text;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Resources;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.ExchangeVssHelper;
using GarneVio.Plugins.MAPI;
using GarneVio.Business.Backuper;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Plugins;
using System.Collections.Generic;
using System.Windows.Forms;
using GarneVio.DomainObjects;
using System.Runtime.Serialization;
using GarneVio.DomainObjects.Resources;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.Communication;
using GarneVio.Client.Shared.Common;

namespace GarneVio.Business.ResourceModel
{
    [DataContract]
    [KnownType(typeof(ServerFolder))]
    [KnownType(typeof(ServerFile))]
    [KnownType(typeof(Computer))]
    public class Resources : IEnumerable<Resource>
    {
        [DataMember]
        public List<Resource> ResourceList { get; set; }

        public Resources()
        {
            ResourceList = new List<Resource>();
        }

        /// <summary>
        /// A missing name gives index -1, so the list throws ArgumentOutOfRangeException, which is
        /// rethrown here as IndexOutOfRangeException with a localized message.
        /// </summary>
        protected Resource this[string name]
        {
            get
            {
                try
                {
                    return ResourceList[GetResourceIndexByName(name)];
                }
                catch (ArgumentOutOfRangeException toCatch)
                {
                    string error = MessageFormat.DoFormat(ResourceStrings.GetString("RESOURCE_NOT_EXIST"),
                                                          ResourceStrings.GetString("RESOURCE"), name);
                    throw new IndexOutOfRangeException(error, toCatch.InnerException);
                }
            }
        }

        public Resource this[int index]
        {
            get { return ResourceList[index]; }
        }


        public object GetResourceAsObject(int index)
        {
            return ResourceList[index];
        }

        /// <summary>
        /// Get the Index of the ClientResource or ServerResource by Name
        /// </summary>
        /// <param name="name">Name of the Resource to look for whether in the ClientResources or Serverresources</param>
        /// <returns>Index of Resource or -1 if not found</returns>
        private int GetResourceIndexByName(string name)
        {
            // Stops at the first match, so with duplicate names the lowest index wins.
            // string.Equals is case-sensitive, so "Data" does not match "data".
            int result = -1;

            for (int i = 0; i < ResourceList.Count; i++)
            {
                if (ResourceList[i].Name.Equals(name))
                {
                    result = i;
                    break;
                }
            }            
            
            return result;
        }

        public void Add(Resource resource)
        {
            ResourceList.Add(resource);
        }

        public void AddRange(IEnumerable<Resource> clientExchangeStores)
        {
            ResourceList.AddRange(clientExchangeStores);
        }

        /// <summary>
        /// Drops only the list entry; unlike Clear, it never calls DeletePermanently.
        /// </summary>
        public void Remove(Resource itemToDelete)
        {
            ResourceList.Remove(itemToDelete);
        }

        public int Count { get { return ResourceList.Count; } }

        /// <summary>
        /// The public Clear always deletes permanently; the protected overload lets derived classes
        /// empty the list without doing so.
        /// </summary>
        public virtual void Clear()
        {
            Clear(true);
        }

        protected void Clear(bool permanently)
        {
            // Always takes index 0 until the list is empty, so each item is visited exactly once
            // as the rest shift forward.
            while (ResourceList.Count > 0)
            {
                Remove(0, permanently);
            }
        }

        private void Remove(int index, bool permanently)
        {
            string name = ResourceList[index].Name;

            // The hook runs while the entry is still in the list, using the name read just before.
            if (permanently)
                DeletePermanently(name);

            ResourceList.RemoveAt(index);
        }

        /// <summary>
        /// Empty in the base; an override deletes the resource behind the given name.
        /// </summary>
        protected virtual void DeletePermanently(string name)
        { }

        /// <summary>
        /// No-op in the base collection.
        /// </summary>
        public virtual void Refresh(bool getByteInformation, BackupRestoreMemento information)
        {}

        public IEnumerator<Resource> GetEnumerator()
        {
            return ResourceList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
