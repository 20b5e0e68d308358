/*
 * Holds the three identifying strings of a backup plugin task, which are the plugin id, the
 * description and the vendor name. Each is a plain getter and setter with no checks, and
 * XmlSerializer writes the object as a PluginTask element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.SchedultTasks
{
    /// <summary>
    /// The class is concrete, so it can be created and serialized directly; SchedulePluginTaskDo
    /// uses it as the declared type of its PluginTask property.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    [XmlType(TypeName = "PluginTask")]
    public class AbstractPluginTaskDo
    {
        #region Private members

        /// <summary>
        /// All three start null, and XmlSerializer leaves out null strings, so an unset value
        /// produces no element in the XML.
        /// </summary>
        private string pluginId = null;
        private string description = null;
        private string vendorName = null;

        #endregion

        #region Public Members

        [ComVisible(false)]
        public string PluginId
        {
            [ComVisible(false)]
            get { return pluginId; }
            [ComVisible(false)]
            set { pluginId = value; }
        }

        [ComVisible(false)]
        public string Description
        {
            [ComVisible(false)]
            get { return description; }
            [ComVisible(false)]
            set { description = value; }
        }

        [ComVisible(false)]
        public string VendorName
        {
            [ComVisible(false)]
            get { return vendorName; }
            [ComVisible(false)]
            set { vendorName = value; }
        }

        #endregion
    }
}
