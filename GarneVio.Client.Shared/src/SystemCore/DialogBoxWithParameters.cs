/*
 * Wraps a folder-browse dialog and stores the chosen path in Result after ShowDialog; with the
 * one-argument constructor the start path stays null.
 */
namespace GarneVio.Client.Shared.SystemCore
{
	internal class DialogBoxWithParameters
	{
		private readonly string title;
		private readonly string startPath;

		public DialogBoxWithParameters(string title)
		{
			this.title = title;
		}

		public DialogBoxWithParameters(string title, string startPath)
		{
			this.title = title;
			this.startPath = startPath;
		}

		public void ShowDialog()
		{
			BrowseForFolderClass dialog = new BrowseForFolderClass();
			Result = dialog.BrowseForFolder(title, startPath);
		}
		/// <summary>
		/// Null until ShowDialog runs, then whatever BrowseForFolder returned on the last call.
		/// </summary>
		public string Result { get; private set; }
	}
}
