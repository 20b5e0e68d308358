using System.Windows;
using System.Windows.Controls;
using GarneVio.Client.WpfForms.Interfaces;
using GarneVio.Client.WpfForms.ResourceHelpers;

namespace GarneVio.Client.WpfForms.Abstract
{
	/// <summary>Base of the client's WPF windows: localizable, with the reseller's resources.</summary>
	public class BaseWindow : Window, ILocalizable, ICustomizable
	{
		public virtual void Localize()
		{
		}

		public virtual void ApplyCustomResources()
		{
			CustomResources.ApplyCustomResources(Resources);
		}
	}

	/// <summary>Base of the client's WPF user controls: localizable, with the reseller's resources.</summary>
	public class BaseControl : UserControl, ILocalizable, ICustomizable
	{
		public virtual void Localize()
		{
		}

		public virtual void ApplyCustomResources()
		{
			CustomResources.ApplyCustomResources(Resources);
		}
	}
}
