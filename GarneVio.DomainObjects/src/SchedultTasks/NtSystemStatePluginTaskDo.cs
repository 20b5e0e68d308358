/*
 * Describes a scheduled NT system state plugin task, serialized as NtSystemStatePluginTask. Its
 * constructor fills the inherited identity fields and creates an empty list of system state
 * resources.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Runtime.InteropServices;

using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.Resources;
namespace GarneVio.DomainObjects.SchedultTasks
{
    [Serializable]
    [XmlType(TypeName = "NtSystemStatePluginTask")]
    [ComVisible(false)]
    public class NtSystemStatePluginTaskDo : AbstractPluginTaskDo
    {
        public NtSystemStatePluginTaskDo( )
        {
            Description       = "NT system state plugin";
            VendorName        = String.Empty;
            PluginId          = "C7991297-D7D9-47F6-A480-2EB5B82635EE";
            // A new task thus never exposes a null list to callers adding resources.
            NtSystemStates    = new List<ResourceDo>( );
        }

        [ComVisible(false)]
        public List<ResourceDo> NtSystemStates { get; set; }
    }
}
