namespace GarneVio.Client.Shared.SystemCore
{
	using System;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	public class BrowseForFolderClass : FolderNameEditor
	{
		private FolderBrowserDialog folderBrowser;
		public string BrowseForFolder(string title, string startPath)
		{
			if (folderBrowser != null)
			{
				folderBrowser.Dispose();
			}
			folderBrowser = new FolderBrowserDialog();
			if (!String.IsNullOrEmpty(title))
			{
				folderBrowser.Description = title;

			}
			if (!String.IsNullOrEmpty(startPath))
			{
				folderBrowser.SelectedPath = startPath;
			}
			folderBrowser.ShowDialog();
			string selectPath = folderBrowser.SelectedPath;
			folderBrowser.Dispose();
			folderBrowser = null;
			return selectPath;
		}

		~BrowseForFolderClass()
		{
			if (folderBrowser != null)
			{
				folderBrowser.Dispose();
			}
		}
	}
}
