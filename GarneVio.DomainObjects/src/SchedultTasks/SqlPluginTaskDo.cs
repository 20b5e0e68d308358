/*
 * Describes a scheduled SQL plugin task, serialized as SqlPluginTask. The constructor sets the
 * inherited description, vendor name and plugin id, and creates an empty SqlResources list.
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
    [XmlType(TypeName = "SqlPluginTask")]
    [ComVisible(false)]
    public class SqlPluginTaskDo : AbstractPluginTaskDo
    {
        public SqlPluginTaskDo()
        {
            Description = "SQL plugin";
            VendorName = String.Empty;
            PluginId = "S7B7D894-EB0C-4157-B51C-DD260A4AFF02";
            // Starts empty so a new task never holds a null resource list.
            SqlResources = new List<SqlResourceDo>();
        }

        [ComVisible(false)]
        public List<SqlResourceDo> SqlResources
        {
            get;
            set;
        }
    }
}
