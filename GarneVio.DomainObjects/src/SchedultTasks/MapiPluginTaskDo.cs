/*
 * Describes a scheduled MAPI plugin task, serialized as MapiPluginTask. The constructor sets the
 * inherited description, vendor name and plugin id, and starts an empty MapiResources list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.ScheduleTime.Base;

namespace GarneVio.DomainObjects.SchedultTasks
{
    [Serializable]
    [XmlType(TypeName = "MapiPluginTask")]
    [ComVisible(false)]
    public class MapiPluginTaskDo : AbstractPluginTaskDo
    {
        public MapiPluginTaskDo()
        {
            Description = "Mapi plugin";
            VendorName = String.Empty;
            PluginId = "EMA18338-0C3E-40A0-B8D0-17ED4D0AACBD";
            // Empty rather than null, so callers and deserialization can add items straight away.
            MapiResources = new List<MapiResourceDo>();
        }

        [ComVisible(false)]
        public List<MapiResourceDo> MapiResources
        {
            get;
            set;
        }
    }
}
