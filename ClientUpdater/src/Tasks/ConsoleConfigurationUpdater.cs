/*
 * Points the console application's .exe.config at the client's application data folder.
 * UpdateConsoleConfig loads the config file and finds the appSettings entry whose key is
 * SettingsFolder. It then overwrites that entry's value attribute and saves the file in place.
 */
using System;
using System.IO;
using System.Xml;
using ClientUpdater.Common;

namespace ClientUpdater.Tasks
{
    public sealed class ConsoleConfigurationUpdater
    {
        #region Fields

        /// <summary>
        /// Node with settings folder path
        /// [0] - Key name
        /// </summary>
        private const string SettingsFolderNode = "configuration/appSettings/add[@key='{0}']";

        /// <summary>
        /// Attribute key name
        /// </summary>
        private const string SettingsNodeKey = "SettingsFolder";

        /// <summary>
        /// Backup Console configuration file extension
        /// </summary>
        private const string ConsoleConfigExtension = ".exe.config";
        #endregion
        #region Constructor

        public ConsoleConfigurationUpdater(LocationHelper locationHelper, string consoleApplicationName)
        {
            if (locationHelper == null)
                throw new ArgumentNullException("locationHelper");

            LocationHelper = locationHelper;
            ConsoleApplicationName = consoleApplicationName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The extension is appended after Path.Combine. Example: a name of "Console" gives
        /// ApplicationFolder\Console.exe.config.
        /// </summary>
        private string ConsoleConfigPath
        {
            get { return Path.Combine(LocationHelper.ApplicationFolder, ConsoleApplicationName) + ConsoleConfigExtension; }
        }

        private LocationHelper LocationHelper { get; set; }

        public string ConsoleApplicationName { get; set; }

        #endregion

        #region Methods

        
        public void UpdateConsoleConfig()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(ConsoleConfigPath);

            // Throws NullReferenceException when the entry is absent. If the entry has no value
            // attribute, the indexer returns null and the assignment below throws as well.
            XmlNode settingsFolderPathNode = xmlDocument.SelectSingleNode(string.Format(SettingsFolderNode, SettingsNodeKey));

            if (settingsFolderPathNode == null)
                throw new NullReferenceException("Cannot find node with settings folder path");

            //Other app settings are the same
            settingsFolderPathNode.Attributes["value"].Value = LocationHelper.ClientApplicationDataFolder;

            xmlDocument.Save(ConsoleConfigPath);
        }
        #endregion
    }
}
