/*
 * Describes a scheduled task for the common plugin. Its constructor fills the inherited
 * description, vendor name and plugin id, and creates the plugin resource scope up front.
 */
using System;

using System.Xml.Serialization;
using System.Runtime.InteropServices;

using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.Resources;
namespace GarneVio.DomainObjects.SchedultTasks
{
    [Serializable]
    [XmlType(TypeName = "CommonPluginTask")]
    [ComVisible(false)]
    public class CommonPluginTaskDo : AbstractPluginTaskDo
    {
        public CommonPluginTaskDo()
        {
            Description = "Common plugin";
            VendorName  = String.Empty;
            PluginId    = "C7991297-D7D9-47F6-A480-2EB5B82635EE";
            // Created here so a new task never holds a null scope.
            PluginResourcesScope = new PluginResourcesScopeDo();
        }

        [ComVisible(false)]
        public PluginResourcesScopeDo PluginResourcesScope { get; set; }
    }
}
