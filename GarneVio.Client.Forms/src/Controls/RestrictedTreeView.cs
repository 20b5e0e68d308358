using System.Windows.Forms;

namespace GarneVio.Client.Forms.Controls
{
	/// <summary>A tree view whose double clicks do not toggle a node's check box a second time.</summary>
	public class RestrictedTreeView : TreeView
	{
		private const int WM_LBUTTONDBLCLK = 0x203;

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_LBUTTONDBLCLK && CheckBoxes && HitTest(PointToClient(MousePosition)).Location == TreeViewHitTestLocations.StateImage)
				return;
			base.WndProc(ref m);
		}
	}
}
