/*
 * Shows the standard folder picker, with an optional title and starting folder, and returns the
 * path it holds once closed, whichever button closed it.
 */
namespace GarneVio.Client.Shared.SystemCore
{
	using System;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	public class BrowseForFolderClass : FolderNameEditor
	{
		public string BrowseForFolder(string title, string startPath)
		{
			using (FolderBrowserDialog folderBrowser = new FolderBrowserDialog())
			{
				if (!String.IsNullOrEmpty(title))
				{
					folderBrowser.Description = title;

				}
				if (!String.IsNullOrEmpty(startPath))
				{
					folderBrowser.SelectedPath = startPath;
				}
				folderBrowser.ShowDialog();
				return folderBrowser.SelectedPath;
			}
		}
	}
}
