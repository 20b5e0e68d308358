/*
 * Applies a list of edits, given as XML text, to configuration files in the application directory.
 * Each child of the Diffs root names a file and an action. For ModifyPath it also gives an XPath
 * to a node whose value attribute is pointed into the log files directory. Each target file is
 * loaded, edited and saved on its own.
 */
using System.IO;
using System.Xml;
using GarneVio.Updater.Shared;

namespace ClientUpdater.Tasks
{
	public class LoggingPathUpdaterTask : ITask
	{
		private const string AttrNameAction = "Action";
		private const string AttrNameFileName = "FileName";
		private const string AttrNameNodePath = "NodePath";
		private const string AttrNameNewFileName = "NewFileName";
		private const string ActionModifyPath = "ModifyPath";

		private readonly string applicationDirectory;
		private readonly string logFilesDirectory;
		private readonly string xmlData;

		public LoggingPathUpdaterTask(string applicationDirectory, string logFilesDirectory, string xmlData)
		{
			this.applicationDirectory = applicationDirectory;
			this.logFilesDirectory = logFilesDirectory;
			this.xmlData = xmlData;
		}

		#region ITask Members

		public void Execute()
		{
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xmlData);
			XmlNode diffsNode = doc.SelectSingleNode("/Diffs");
			if (diffsNode != null)
			{
				foreach (XmlNode diffNode in diffsNode.ChildNodes)
					ProcessChildNode(diffNode);
			}
		} 

		#endregion

		private void ProcessChildNode(XmlNode diffNode)
		{
			// Children without attributes, such as comments or text, are skipped; an element
			// lacking Action or FileName makes the indexer return null and .Value throw.
			if (diffNode != null && diffNode.Attributes != null)
			{
				string action = diffNode.Attributes[AttrNameAction].Value;
				string fileName = diffNode.Attributes[AttrNameFileName].Value;

				string filePath = IOHelper.CombinePath(applicationDirectory, fileName);

				// Files named in a diff but absent from the application directory are skipped.
				if (File.Exists(filePath))
				{
					var doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load(filePath);

					if (action == ActionModifyPath)
						UpdateFilePath(doc, diffNode);

					// Saved even when the action is not ModifyPath.
					doc.Save(filePath);
				}
			}
		}

		private void UpdateFilePath(XmlDocument xmlDocument, XmlNode diffNode)
		{
			if (xmlDocument != null && diffNode != null && diffNode.Attributes != null)
			{
				XmlNode modifiedNode = xmlDocument.SelectSingleNode(diffNode.Attributes[AttrNameNodePath].Value);
					
				if (modifiedNode != null && modifiedNode.Attributes != null)
					modifiedNode.Attributes["value"].Value = IOHelper.CombinePath(logFilesDirectory, diffNode.Attributes[AttrNameNewFileName].Value);
			}
		}
	}
}
