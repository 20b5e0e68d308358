/*
 * Carries the UpdateAutomatically setting from the client settings file into the service settings
 * file. Nothing changes in any of these cases: either file is missing, the client has no such
 * setting, the service file already has one, or the service file has no Settings root. Otherwise
 * the client node is imported with its content, appended under Settings, and the service file is
 * saved.
 */
using System.IO;
using System.Xml;
using ClientUpdater.Common;

namespace ClientUpdater.Tasks
{
    public sealed class CopyConfigurationValuesTask : ITask
    {
        public CopyConfigurationValuesTask(LocationHelper locationHelper)
        {
            if (locationHelper == null)
                throw new System.ArgumentNullException("locationHelper");

            LocationHelper = locationHelper;
        }

        private LocationHelper LocationHelper { get; set; }

        public string Step
        {
            get { return "Copying configuration values..."; }
        }

        #region Methods

        public void Execute()
        {
            CopyUpdateAutomaticallyValue();
        }

        /// <summary>
        /// Coping the UpdateAutomatically value from client settings file to service settings file.
        /// </summary>
        private void CopyUpdateAutomaticallyValue()
        {
            if (File.Exists(LocationHelper.ClientSettingsFilePath) && File.Exists(LocationHelper.ServiceSettingsFilePath))
            {
                XmlDocument clientXmlDocument = new XmlDocument();
                clientXmlDocument.Load(LocationHelper.ClientSettingsFilePath);
                string xPath = string.Format("/{0}/Settings/UpdateAutomatically", "GarneVio");
                string xPathRoot = string.Format("/{0}/Settings", "GarneVio");
                XmlNode clientNode = clientXmlDocument.SelectSingleNode(xPath);
                if (clientNode != null)
                {
                    XmlDocument serviceXmlDocument = new XmlDocument();
                    serviceXmlDocument.Load(LocationHelper.ServiceSettingsFilePath);
                    // An existing service value always wins; the client value is never copied over
                    // it.
                    XmlNode serviceNode = serviceXmlDocument.SelectSingleNode(xPath);
                    if (serviceNode == null)
                    {
                        XmlNode serviceRootNode = serviceXmlDocument.SelectSingleNode(xPathRoot);
                        if (serviceRootNode != null)
                        {
                            // ImportNode is needed because a node from one XmlDocument cannot be
                            // appended to another, and deep=true brings along its text and
                            // attributes.
                            serviceRootNode.AppendChild(serviceXmlDocument.ImportNode(clientNode, true));
                            serviceXmlDocument.Save(LocationHelper.ServiceSettingsFilePath);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
