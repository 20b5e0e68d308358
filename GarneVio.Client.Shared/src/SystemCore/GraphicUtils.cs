/*
 * Makes bitmap copies of images by saving them as BMP into memory and loading them back, makes one
 * colour transparent (a given colour or the top-left pixel), and turns the result into icons or
 * into replacements for every image of an ImageList.
 */
namespace GarneVio.Client.Shared.SystemCore
{
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Forms;

	public sealed class GraphicUtils
	{
		public static Bitmap CreateBitmap(Image image)
		{
			MemoryStream ms = new MemoryStream();
			image.Save(ms, ImageFormat.Bmp);
			return new Bitmap(ms);
		}

		public static Bitmap MakeTransparent(Image image, Color transparentColor)
		{
			Bitmap bitmap = CreateBitmap(image);
			bitmap.MakeTransparent(transparentColor);
			return bitmap;
		}

		public static Bitmap MakeTransparent(Image image)
		{
			Bitmap bitmap = CreateBitmap(image);
			// The pixel at (0, 0) is taken as the background colour.
			bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
			return bitmap;
		}

		public static Icon CreateIcon(Image image, Color transparentColor)
		{
			using (Bitmap bitmap = MakeTransparent(image, transparentColor))
			{
				return Icon.FromHandle(bitmap.GetHicon());
			}
		}

		public static Icon CreateIcon(Image image)
		{
			using (Bitmap bitmap = MakeTransparent(image))
			{
				return Icon.FromHandle(bitmap.GetHicon());
			}
		}

		public static void FixImageList(ImageList images)
		{
			int count = images.Images.Count;
			// Each pass appends a transparent copy of the current first image and removes that
			// image, so after count passes the list holds only copies, in the original order.
			for (int i = 0; i < count; i++)
			{
				images.Images.Add(MakeTransparent(images.Images[0]));
				images.Images.RemoveAt(0);
			}
		}
	}
}
