/*
 * A system state resource that carries only its name, set from the path given to the constructor.
 */
using System;
using System.Xml.Serialization;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientSystemstate : Resource
    {
        public ClientSystemstate()
        { }

        public ClientSystemstate(string path)
        {
            Name = path;
        }
    }
}
