/*
 * Static helpers used by the MAPI wrapper for string handling, date and size formatting, paths, OS
 * detection, XML attributes and hex conversion. ArrayToString and StringToArray turn catalog array
 * values into text and back: a byte array becomes plain hex, and an array of byte arrays becomes
 * ';'-led hex items. CONSTS names the property tags of the pst service configuration, and
 * Constants holds two registry strings.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using MAPI33;

namespace MAPIPlugin.Helpers
{
    /// <summary>
    /// Helpers of the MAPI wrapper: strings, paths, arrays and catalog values.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Extension form: false for both null and the empty string.
        /// </summary>
        public static bool IsFilled(this string value) { return !string.IsNullOrEmpty(value); }
        /// <summary>
        /// Both values are evaluated before the call, unlike the ?: operator written inline.
        /// </summary>
        public static T IIf<T>(bool condition, T whenTrue, T whenFalse) { return condition ? whenTrue : whenFalse; }
        /// <summary>
        /// Ordinal comparison; a null value gives false instead of throwing.
        /// </summary>
        public static bool StartsWith(string value, string prefix) { return value != null && value.StartsWith(prefix, StringComparison.Ordinal); }
        /// <summary>
        /// Null, or text no longer than length, is returned as is; for example, "abcdef" with 3
        /// gives "abc".
        /// </summary>
        public static string Truncate(string value, int length) { return value == null || value.Length <= length ? value : value.Substring(0, length); }
        /// <summary>
        /// The pattern is a regular expression, not a literal separator.
        /// </summary>
        public static string[] Split(string value, string pattern) { return Regex.Split(value, pattern); }
        /// <summary>
        /// Splits on the literal separator; removeEmpty drops empty pieces such as the middle one
        /// in "a,,b".
        /// </summary>
        public static string[] Split(string value, string separator, bool removeEmpty) { return value.Split(new[] { separator }, removeEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None); }
        public static string MakeUniqueGuidString() { return Guid.NewGuid().ToString(); }
        public static string MakeCopyright() { return "Copyright (c) " + DateTime.Now.Year; }
        /// <summary>
        /// Example: stem "file", singular "", plural "s" gives "2 files" for 2 and "1 file" for 1;
        /// 0 takes the plural form.
        /// </summary>
        public static string MakePlural(string stem, string singular, string plural, int count) { return count + " " + stem + (count == 1 ? singular : plural); }
        public static string GetUnknownName() { return "Unknown"; }
        /// <summary>
        /// Text before the first '@'. Without an '@' the whole string is returned.
        /// </summary>
        public static string GetNameFromEmailAddress(string address) { return address.Split('@')[0]; }
        /// <summary>
        /// Returns the first token of the form x@y, stopping at whitespace, angle brackets and
        /// parentheses, and excluding ':' from the local part so a "type:" prefix is left out. When
        /// nothing matches, the input is returned unchanged, null included.
        /// </summary>
        public static string ExtractEmailAddressFromValue(string value) { var m = Regex.Match(value ?? "", @"[^\s<>:()]+@[^\s<>()]+"); return m.Success ? m.Value : value; }
        /// <summary>
        /// A fixed distinguished-name prefix followed by the server name.
        /// </summary>
        public static string ServerMakeDN(string server) { return "/o=GarneVio/ou=First Administrative Group/cn=Configuration/cn=Servers/cn=" + server; }

        /// <summary>
        /// Seconds precision, invariant culture, 24-hour clock.
        /// </summary>
        public static string GetFormattedDateTime() { return GetFormattedDateTime(DateTime.Now); }
        /// <summary>
        /// With milliseconds true, ".fff" is added, for example ...:05.123.
        /// </summary>
        public static string GetFormattedDateTime(bool milliseconds) { return DateTime.Now.ToString(milliseconds ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        public static string GetFormattedDateTime(DateTime value) { return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        /// <summary>
        /// Parsed with the invariant culture; throws FormatException on unparseable text.
        /// </summary>
        public static DateTime StringToDateTime(string value) { return DateTime.Parse(value, CultureInfo.InvariantCulture); }
        /// <summary>
        /// hh is the hours part of the TimeSpan, so an elapsed 25:10:00 shows as 01:10:00.
        /// </summary>
        public static string GetDuration(DateTime start) { return (DateTime.Now - start).ToString(@"hh\:mm\:ss"); }
        /// <summary>
        /// Thousands separators in the invariant culture: 1234567 gives "1,234,567".
        /// </summary>
        public static string GetFormattedSize(long size) { return size.ToString("N0", CultureInfo.InvariantCulture); }
        /// <summary>
        /// Removes dashes before parsing, so "0001-23" reads as 123.
        /// </summary>
        public static int GetOrdinalFromFormattedFileNameString(string name) { return int.Parse(name.Replace("-", "")); }

        /// <summary>
        /// Adds the platform separator unless the path already ends in '\' or '/', so "C:\a"
        /// becomes "C:\a\".
        /// </summary>
        public static string PathInvalidate(string path) { return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar; }
        public static string PathGetParent(string path) { return PathInvalidate(Path.GetDirectoryName(path)); }
        /// <summary>
        /// Trims trailing separators first, so "C:\a\b\" gives "b".
        /// </summary>
        public static string PathGetLastFolderName(string path) { return path.TrimEnd('\\', '/').Split('\\', '/').Last(); }
        /// <summary>
        /// Total bytes of all files under the folder, subfolders included.
        /// </summary>
        public static long FolderGetSize(string path) { return new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length); }
        /// <summary>
        /// Free space available to the current user on the drive holding the full path.
        /// </summary>
        public static long RootGetFreeSize(string path) { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace; }

        /// <summary>
        /// Tries "name (1)", "name (2)", ... and returns the first that is not in names. The bare
        /// name itself is never returned.
        /// </summary>
        public static string GetNewCopyOfName(string name, ArrayList names)
        {
            for (int i = 1; ; i++)
            {
                var copy = string.Format("{0} ({1})", name, i);
                if (!names.Contains(copy)) return copy;
            }
        }

        /// <summary>
        /// Packs Major and Minor into one number: 5.1 gives 51, which is XP; 6.1 gives 61, which is
        /// UNKNOWN. Non-NT platforms are always UNKNOWN.
        /// </summary>
        internal static OS_TYPE GetOsType()
        {
            var v = Environment.OSVersion.Version;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return OS_TYPE.UNKNOWN;
            switch (v.Major * 10 + v.Minor)
            {
                case 40: return OS_TYPE.WINDOWS_NT4;
                case 50: return OS_TYPE.WINDOWS_2000;
                case 51: return OS_TYPE.WINDOWS_XP;
                case 52: return OS_TYPE.WINDOWS_2003;
                case 60: return OS_TYPE.WINDOWS_2008;
                default: return OS_TYPE.UNKNOWN;
            }
        }

        /// <summary>
        /// True for value types that are neither primitive nor enum, such as DateTime or decimal;
        /// false for null.
        /// </summary>
        public static bool IsStruct(object value) { return value != null && value.GetType().IsValueType && !value.GetType().IsPrimitive && !value.GetType().IsEnum; }
        /// <summary>
        /// Content comparison; false if either side is null, including both.
        /// </summary>
        public static bool IsSameArray(this byte[] a, byte[] b) { return a != null && b != null && a.SequenceEqual(b); }

        /// <summary>
        /// Reuses an existing attribute of that name or appends a new one, then writes the value as
        /// invariant-culture text.
        /// </summary>
        public static void CreateAttribute(XmlNode node, string name, object value)
        {
            var attribute = node.Attributes[name] ?? node.Attributes.Append(node.OwnerDocument.CreateAttribute(name));
            attribute.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static byte[] StringToByteArray(string value) { return Encoding.UTF8.GetBytes(value); }
        /// <summary>
        /// With separator "-": prefixEach gives "-0A-FF" for {0x0A,0xFF}, otherwise "0A-FF".
        /// </summary>
        public static string ByteArrayToHexString(byte[] value, bool prefixEach, string separator) { return prefixEach ? string.Concat(value.Select(b => separator + b.ToString("X2"))) : string.Join(separator, value.Select(b => b.ToString("X2"))); }
        /// <summary>
        /// Reads two hex digits per byte: "0AFF" gives {0x0A,0xFF}. An odd final digit is ignored.
        /// </summary>
        public static byte[] FormattedStringToByteArray(string value) { return Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16)).ToArray(); }

        /// <summary>Text form of an array value kept in the catalog: a byte array in hex, an array of them as ';'-led hex items, others ';'-separated.</summary>
        public static string ArrayToString(object value)
        {
            // A byte array becomes bare hex with no separator.
            if (value is byte[]) return ByteArrayToHexString((byte[])value, false, "");
            // An array of arrays gets a leading ';' that marks the form: {1} and {2,3} give
            // ";01;0203".
            if (value is Array[]) return ";" + string.Join(";", ((Array[])value).Select(a => ArrayToString(a)));
            // Any other enumerable is joined with ';' using invariant text.
            return string.Join(";", ((IEnumerable)value).Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)));
        }

        public static object StringToArray(string value)
        {
            // Without the leading ';', the text is one hex byte array; an empty string gives an
            // empty array.
            if (!value.StartsWith(";")) return FormattedStringToByteArray(value);
            // ";01;0203" gives two byte arrays, {1} and {2,3}; empty items are dropped.
            return value.Substring(1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (Array)FormattedStringToByteArray(s)).ToArray();
        }

        /// <summary>
        /// Empty text gives no items; otherwise empty items are kept, so "a;;b" gives three.
        /// </summary>
        public static string[] StringToStringArray(string value) { return value.Length == 0 ? new string[0] : value.Split(';'); }
        /// <summary>
        /// Each item is parsed in turn; an empty or non-numeric item throws.
        /// </summary>
        public static int[] StringToInt32Array(string value) { return StringToStringArray(value).Select(int.Parse).ToArray(); }
        public static Guid[] StringToGuidArray(string value) { return StringToStringArray(value).Select(Guid.Parse).ToArray(); }
    }

    /// <summary>
    /// Properties of the pst message service's configuration.
    /// </summary>
    internal static class CONSTS
    {
        /// <summary>
        /// PR_PATH and PR_STORE_NAME reuse existing tags; the rest are raw tag numbers cast to
        /// Tags.
        /// </summary>
        public const Tags PR_PATH = Tags.PR_PST_PATH, PR_STORE_NAME = Tags.PR_DISPLAY_NAME, PR_MDB_PROVIDER = (Tags)0x67FF0003,
            PR_COPYRIGHT = (Tags)0x67FE001E, PR_PST_ENCRYPTION = (Tags)0x6702001E, PR_SECURE_PST_PASSWORD = (Tags)0x6704001E,
            PR_INTERNET_ENCODING = (Tags)0x67FD000B;
    }
}

namespace MAPIPlugin.Classes
{
    /// <summary>
    /// Registry value names: the key's default value, and the stand-in data of an empty value.
    /// </summary>
    internal static class Constants
    {
        public const string STR_EMPTY = "", STR_HASH = "#";
    }
}
