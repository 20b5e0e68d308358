/*
 * Adds default RetentionValue entries to two files in the settings directory. ServiceSettings.xml
 * gets a value of 30 under Settings if it has none. Schedule.xml gets a value of 0 in every
 * ScheduleTask lacking one. Either file is skipped when it does not exist.
 */
using System.Xml;
using GarneVio.Updater.Shared;

namespace ClientUpdater.Tasks
{
	public class RetentionUpdaterTask : ITask
	{
		#region
		private readonly string settingsDirectory;

		public RetentionUpdaterTask(string settingsDirectory)
		{
			this.settingsDirectory = settingsDirectory;
		}
		#endregion

		public void Execute()
		{
			string settingsFile = IOHelper.CombinePath(settingsDirectory, "ServiceSettings.xml");
			UpdateSettings(settingsFile);

			string scheduleFile = IOHelper.CombinePath(settingsDirectory, "Schedule.xml");
			UpdateSchedule(scheduleFile);
		}

		private void UpdateSettings(string file)
		{
			if (System.IO.File.Exists(file))
			{
                var xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(file);
				var nodes = xmlDocument.SelectNodes(string.Format("/{0}/Settings/RetentionValue", SettingsTags.BaseTag));

				if (nodes == null || nodes.Count == 0)
				{
					XmlNode settingsNode = xmlDocument.SelectSingleNode(string.Format("/{0}/Settings", SettingsTags.BaseTag));
					// Appending to InnerXml re-parses the existing children together with the new
					// element; a file with no Settings node leaves settingsNode null and this
					// throws.
					settingsNode.InnerXml += "<RetentionValue>30</RetentionValue>";
					xmlDocument.Save(file);
				}
			}
		}

		private void UpdateSchedule(string file)
		{
			if (System.IO.File.Exists(file))
			{

				var xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(file);
				XmlNodeList taskNodes = xmlDocument.SelectNodes("/ArrayOfScheduleTask/ScheduleTask");

				if (taskNodes != null && taskNodes.Count > 0)
				{
					foreach (XmlNode task in taskNodes)
					{
						XmlNode retentionNode = task.SelectSingleNode("RetentionValue");

						if (retentionNode == null)
							task.InnerXml += "<RetentionValue>0</RetentionValue>";
					}
					
					// Saved whenever tasks exist, even if every task already had a value.
					xmlDocument.Save(file);
				}
			}
		}
	}
}
