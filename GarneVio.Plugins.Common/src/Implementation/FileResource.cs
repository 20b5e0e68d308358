/*
 * Serializable resource describing a file by the given data string and optional description kept
 * on the BaseResourceDo base.
 */
using GarneVio.DomainObjects.Plugins;
using System;

namespace GarneVio.Plugins.Common.Implementation
{
    [Serializable]
    public class FileResource : BaseResourceDo
    {
        public FileResource()
        {

        }

        public FileResource(string data, string description = null)
        {
            this.Data = data;
            this.Description = description;
        }
    }
}
