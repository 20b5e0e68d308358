using System;
using System.Windows.Forms;

namespace GarneVio.Client.XPTaskBar
{
	/// <summary>A group of tasks in the task bar.</summary>
	public class Expando : Panel
	{
	}

	public class ExpandoEventArgs : EventArgs
	{
	}

	/// <summary>The heading of the active view: its description and large image.</summary>
	public class DescriptionPanel : UserControl
	{
		public readonly Label lblHeading = new Label { Dock = DockStyle.Fill };
		public readonly PictureBox picHeading = new PictureBox { Dock = DockStyle.Left, SizeMode = PictureBoxSizeMode.CenterImage };

		public DescriptionPanel()
		{
			Controls.Add(lblHeading);
			Controls.Add(picHeading);
		}
	}
}
