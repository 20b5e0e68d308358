/*
 * Resource subclass that only sets the inherited Data and Description; the empty constructor lets
 * serializers create instances.
 */
using System;
using GarneVio.DomainObjects.Plugins;

namespace GarneVio.Plugins.Common.Implementation
{
    [Serializable]
    public class ComputerResource : BaseResourceDo
    {
        public ComputerResource()
        {
        }

        public ComputerResource(string data, string description = null)
        {
            Data = data;
            Description = description;
        }
    }
}
