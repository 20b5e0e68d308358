using System.Windows;

namespace GarneVio.Client.WpfForms.Style
{
	public static class ColorHelper
	{
		/// <summary>The application's style of that key, or null.</summary>
		public static object GetStyle(string key)
		{
			return Application.Current?.TryFindResource(key);
		}
	}
}
