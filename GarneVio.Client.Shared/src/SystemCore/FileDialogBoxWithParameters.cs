/*
 * Shows a standard open-file dialog set up from the constructor's arguments and exposes the chosen
 * file path in Result.
 */
namespace GarneVio.Client.Shared.SystemCore
{
	using System;
	using System.Windows.Forms;

	internal class FileDialogBoxWithParameters
	{
		private readonly string initialDirectory;
		private readonly string filter;
		private readonly string fileName;
		public FileDialogBoxWithParameters(string initialDirectory, string filter, string fileName)
		{
			this.initialDirectory = initialDirectory;
			this.filter = filter;
			this.fileName = fileName;
		}

		public void ShowDialog()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// A null or empty argument leaves the dialog's own default for that setting.
			if (!String.IsNullOrEmpty(initialDirectory))
			{
				dialog.InitialDirectory = initialDirectory;
			}
			if (!String.IsNullOrEmpty(filter))
			{
				dialog.Filter = filter;
			}
			if (!String.IsNullOrEmpty(fileName))
			{
				dialog.FileName = fileName;
			}
			// On cancel Result keeps its previous value, which is null if no earlier call ended
			// with OK.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				Result = dialog.FileName;
			}
		}
		public string Result { get; private set; }
	}
}
