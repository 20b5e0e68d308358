/*
 * Adds the three bandwidth work-hours settings to the service settings file with default values
 * (False, 8:00 AM, 8:00 PM) when they are absent, then saves the file. Values that already exist
 * are left unchanged.
 */
using System;
using System.Xml;
using ClientUpdater.Common;

namespace ClientUpdater.Tasks
{
    class BandwidthUsageUpdaterTask : ITask
    {
        readonly string ServiceSettingsPath;

        public BandwidthUsageUpdaterTask(string serviceSettingsPath)
        {
            ServiceSettingsPath = serviceSettingsPath;
        }

        public void Execute()
        {
            UpdateServiceSettings();
        }

        private void UpdateServiceSettings()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(ServiceSettingsPath);

            CreateXmlElementIfNotExist(xmlDocument, "GarneVio/Settings/BandwidthUsageOnlyInWorkHours", "BandwidthUsageOnlyInWorkHours", false);
            CreateXmlElementIfNotExist(xmlDocument, "GarneVio/Settings/BandwidthUsageStartWorkingHour", "BandwidthUsageStartWorkingHour", "8:00 AM");
            CreateXmlElementIfNotExist(xmlDocument, "GarneVio/Settings/BandwidthUsageEndWorkingHour", "BandwidthUsageEndWorkingHour", "8:00 PM");

            xmlDocument.Save(ServiceSettingsPath);
        }

        /// <summary>
        /// Throws when the Settings root is missing, before anything is saved. The element is
        /// appended under Settings only when GetValue returns null, so an element that exists but
        /// has no text also counts as absent.
        /// </summary>
        private void CreateXmlElementIfNotExist(XmlDocument xmlDocument, string xPath, string tagName, object defaultValue)
        {
            XmlNode rootNode = xmlDocument.SelectSingleNode("GarneVio/Settings");
            if (rootNode == null)
                throw new ArgumentNullException("ServiceSettings.xml doesn't have Settings tag");

            string configValue = XmlHelper.GetValue(xmlDocument, xPath);
            if (configValue == null)
            {
                // For the bool default, ToString writes "False".
                XmlElement xmlElement = XmlHelper.CreateXmlElement(xmlDocument, tagName, defaultValue.ToString());
                rootNode.AppendChild(xmlElement);
            }
        }
    }
}
