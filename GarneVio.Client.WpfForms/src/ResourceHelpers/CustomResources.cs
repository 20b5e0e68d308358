/*
 * Turns the reseller's Client.CustomColor into a WPF brush under the CustomColor key, where styles
 * in that dictionary can look it up.
 */
using System.Windows;
using System.Windows.Media;
using GarneVio.Resources;

namespace GarneVio.Client.WpfForms.ResourceHelpers
{
	/// <summary>Puts the reseller's colour into a resource dictionary.</summary>
	public static class CustomResources
	{
		public const string CustomColorKey = "CustomColor";

		public static void ApplyCustomResources(ResourceDictionary resources)
		{
			System.Drawing.Color color = ResellerResources.Instance.GetColor("Client.CustomColor");
			// Copies the four ARGB channels one by one, as System.Drawing and WPF colours are
			// separate types.
			resources[CustomColorKey] = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
		}
	}
}
