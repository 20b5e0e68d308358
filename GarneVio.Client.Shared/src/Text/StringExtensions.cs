/*
 * Lets a format string format itself, as MessageFormat.DoFormat does.
 */
namespace GarneVio.Client.Shared.Text
{
    public static class StringExtensions
    {
        public static string DoFormat(this string format, params object[] args)
        {
            return MessageFormat.Format(format, args);
        }
    }
}
