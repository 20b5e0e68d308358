/*
 * Serializable resource describing a folder by the given data string and optional description kept
 * on the BaseResourceDo base.
 */
using GarneVio.DomainObjects.Plugins;
using System;

namespace GarneVio.Plugins.Common.Implementation
{
    [Serializable]
    public class FolderResource : BaseResourceDo
    {
        public FolderResource()
        {

        }

        public FolderResource(string data, string description = null)
        {
            this.Data = data;
            this.Description = description;
        }
    }
}
