/*
 * Typed collection of ClientMAPIResource objects, keyed by the path held in Name.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using GarneVio.Plugins.MAPI;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.ExchangeVssHelper;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientMAPIResources : Resources
    {
        public ClientMAPIResources()
        { }

        public new ClientMAPIResource this[int index]
        {
            get
            {
                return (ClientMAPIResource)base[index];
            }
        }

        /// <summary>
        /// Reuses an entry whose Name equals element.Path and otherwise builds one from the element
        /// and adds it, so each path appears once.
        /// </summary>
        public ClientMAPIResource Add(ELEMENT element, string taskID, TreeNode rootNode)
        {
            ClientMAPIResource resource = FindResource(element.Path);
            if (resource == null)
            {
                resource = new ClientMAPIResource(element);
                Add(resource);
            }
            return resource;
        }

        public ClientMAPIResource FindResource(string path)
        {
            // Linear, case-sensitive comparison that returns null when nothing matches.
            foreach (ClientMAPIResource clientResource in this)
            {
                if (clientResource.Name == path)
                {
                    return clientResource;
                }
            }

            return null;
        }
    }
}
