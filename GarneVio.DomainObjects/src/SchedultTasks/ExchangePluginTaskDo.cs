/*
 * Describes a scheduled Exchange plugin task, which XmlSerializer writes under the
 * ExchangeVssPluginTask type name. The constructor fills the inherited identity fields, gives an
 * empty resource list and leaves log truncation off.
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
    [XmlType(TypeName = "ExchangeVssPluginTask")]
    [ComVisible(false)]
    public class ExchangePluginTaskDo : AbstractPluginTaskDo
    {
        public ExchangePluginTaskDo()
        {
            Description = "Exchange plugin";
            VendorName = String.Empty;
            PluginId = "EV0A5C75-B515-4285-95D6-45843500910C";
            // Empty rather than null, so callers can add resources straight away.
            ExchangeVssResources = new List<ExchangeResourceDo>();
            // Log truncation stays off unless a caller turns it on.
            ExchangeTruncateLogs = false;
        }

        [ComVisible(false)]
        public List<ExchangeResourceDo> ExchangeVssResources
        {
            get;
            set;
        }

        [ComVisible(false)]
        public Boolean ExchangeTruncateLogs
        {
            get;
            set;
        }
    }
}
