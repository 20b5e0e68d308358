/*
 * Moves the account settings in a service settings file into a multi-user layout. The WebRef
 * element's text becomes a WebReference attribute on the account element, and an empty Guid
 * attribute is added. The account then moves into a new Users element, and an empty
 * ActiveAccountGuid element is added under Settings.
 */
using System;
using System.Security.Principal;
using System.Xml;
using ClientUpdater.Common;

namespace ClientUpdater.Tasks
{
	internal class UserCredentialsUpdaterTask : ITask
	{
		private readonly string ServiceSettingsPath;

		public UserCredentialsUpdaterTask(string serviceSettingsPath)
		{
			ServiceSettingsPath = serviceSettingsPath;
		}

		public void Execute()
		{
			UpdateServiceSettings();
		}

		private void UpdateServiceSettings()
		{
			var SettingsXml = new XmlDocument();
			SettingsXml.XmlResolver = null;

			SettingsXml.Load(ServiceSettingsPath);

			XmlNode settingsTag = SettingsXml.SelectSingleNode(SettingsTags.BaseTag + "/Settings");
			if (settingsTag == null)
				throw new ArgumentNullException("ServiceSettings.xml doesn't have Settings tag");

			XmlNode accountTag = settingsTag.SelectSingleNode(SettingsTags.Account);
			XmlNode webRefTag = settingsTag.SelectSingleNode(SettingsTags.WebRef);

			// Once migrated, the WebRef element is gone, so a later run returns here without
			// saving.
			if (webRefTag == null || accountTag == null)
				return;

			var webRefAttr = SettingsXml.CreateAttribute("WebReference");
			webRefAttr.Value = webRefTag.InnerText;

			accountTag.Attributes.Append(webRefAttr);

			webRefTag.ParentNode.RemoveChild(webRefTag);

			var guidAttr = SettingsXml.CreateAttribute("Guid");
			accountTag.Attributes.Append(guidAttr);

			var userTag = SettingsXml.CreateElement(SettingsTags.Users);
			settingsTag.AppendChild(userTag);

			// Appending an existing node moves it, so the account leaves its old parent.
			userTag.AppendChild(accountTag);

			var activeUserGuid = SettingsXml.CreateElement(SettingsTags.ActiveAccountGuid);
			settingsTag.AppendChild(activeUserGuid);

			SettingsXml.Save(ServiceSettingsPath);
		}
	}
}
