/*
 * Finds a control by Name with a depth-first search of the child tree, returning the first match
 * in Controls order or null; ContainControl turns that result into a bool.
 */
namespace GarneVio.Client.Shared.SystemCore
{
	using System.Windows.Forms;

	public sealed class ControlFacade
	{
		public static Control GetControl(Control parent, string controlName)
		{
			Control container = null;
			foreach (Control control in parent.Controls)
			{
				if (control.Name == controlName)
				{
					container = control;
					break;
				}
				// A child's whole subtree is searched before its next sibling.
				container = GetControl(control, controlName);
				if (container != null)
				{
					break;
				}
			}
			return container;
		}

		public static bool ContainControl(Control parent, string controlName)
		{
			return GetControl(parent, controlName) != null;
		}
	}
}
