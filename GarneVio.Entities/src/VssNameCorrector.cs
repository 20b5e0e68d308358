/*
 * Strips the Win32 long-path prefixes, turning \\?\ paths back into ordinary drive or UNC paths.
 */
namespace GarneVio.Entities
{
    public static class VssNameCorrector
    {
        private const string LongPathPrefix = @"\\?\";
        private const string LongUncPrefix = @"\\?\UNC\";

        public static string CorrectName(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            // Checked before the shorter prefix, which it also starts with: \\?\UNC\srv\share
            // becomes \\srv\share, \\?\C:\a becomes C:\a.
            if (name.StartsWith(LongUncPrefix)) return @"\\" + name.Substring(LongUncPrefix.Length);
            return name.StartsWith(LongPathPrefix) ? name.Substring(LongPathPrefix.Length) : name;
        }

        public static string GetFriendlyName(string name)
        {
            return CorrectName(name);
        }

        public static object CorrectLongPath(object data)
        {
            var name = data as string;
            // Anything that isn't a string, null included, comes back unchanged.
            return name == null ? data : CorrectName(name);
        }
    }
}
