/*
 * Shows a System.Drawing image as a WPF image at natural size, left-aligned; passing null clears
 * it.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace GarneVio.Client.WpfForms
{
	/// <summary>The reseller's logo at the top of the main window.</summary>
	public class PanelLogoControl : UserControl
	{
		private readonly Image logo = new Image { Stretch = System.Windows.Media.Stretch.None, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };

		public PanelLogoControl()
		{
			Content = logo;
		}

		public void SetImage(System.Drawing.Image image)
		{
			if (image == null)
			{
				logo.Source = null;
				return;
			}
			// A System.Drawing image can't be a WPF source directly, so it is saved as PNG into
			// memory and rewound to the start for BitmapImage to read.
			var stream = new MemoryStream();
			image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			stream.Position = 0;
			var bitmap = new BitmapImage();
			bitmap.BeginInit();
			// OnLoad makes EndInit decode the whole stream at once, so the bitmap doesn't read
			// from the stream later.
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.StreamSource = stream;
			bitmap.EndInit();
			logo.Source = bitmap;
		}
	}
}
