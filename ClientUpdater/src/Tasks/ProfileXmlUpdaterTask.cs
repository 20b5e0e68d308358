/*
 * Adds missing folder tokens to two profiles in a profile XML file: profile 2 gets $COOKIES$,
 * $MYDOC$, $MYFAV$ and $DESKTOP$, profile 1 the same plus $MYOUTLOOK$. Each profile is a separate
 * load, edit and save.
 */
using System.Xml;
using ClientUpdater.Common;

namespace ClientUpdater.Tasks
{
	internal class ProfileXmlUpdaterTask : ITask
	{
		private readonly string profileXmlPath;

		public ProfileXmlUpdaterTask(string profileXmlPath)
		{
			this.profileXmlPath = profileXmlPath;
		}

		#region ITask Members

		public void Execute()
		{
			UpdateMyDocumentsProfileXml();
			UpdateDesktopProfileXml();
		}

		#endregion

		private void UpdateDesktopProfileXml()
		{
			string[] paths =
				{
					"$COOKIES$",
					"$MYDOC$",
					"$MYFAV$",
					"$DESKTOP$",
					"$MYOUTLOOK$"
				};
			UpdateProfileXml(1, paths);
		}

		private void UpdateMyDocumentsProfileXml()
		{
			string[] paths =
				{
					"$COOKIES$",
					"$MYDOC$",
					"$MYFAV$",
					"$DESKTOP$"
				};
			UpdateProfileXml(2, paths);
		}

		private void UpdateProfileXml(int profileId, string[] folders)
		{
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(profileXmlPath);
			// A file without the requested profile id leaves profileNode null and the next line
			// throws.
			XmlNode profileNode = doc.SelectSingleNode(string.Format("profiles/profile[id={0}]", profileId));
			XmlNode pathsNode = profileNode.SelectSingleNode("paths");

			foreach (string folder in folders)
			{
				// Matches a paths element having a path child with exactly this text; only missing
				// tokens are appended to the first paths element, so reruns add no duplicates.
				XmlNode folderNode = profileNode.SelectSingleNode(string.Format("paths[path='{0}']", folder));

				if (folderNode == null)
				{
					XmlElement newFolderPath = XmlHelper.CreateXmlElement(doc, "path", folder);

					pathsNode.AppendChild(newFolderPath);
				}
			}

			doc.Save(profileXmlPath);
		}
	}
}
