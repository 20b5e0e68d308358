/*
 * Copies text to the clipboard; null or empty text leaves the clipboard unchanged.
 */
using System.Windows.Forms;

namespace GarneVio.Client.Facade
{
    public static class ClipboardHelper
    {
        public static void CopyToClipboard(string text)
        {
            if (!string.IsNullOrEmpty(text)) Clipboard.SetText(text);
        }
    }
}
