/*
 * Small general helpers: inline choice, string splitting and trimming, GUID separators that join
 * names into one path-like string, folder sizes and time texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GarneVio.Client.Shared.Common
{
    public static class Helper
    {
        private static readonly Regex GuidSeparator = new Regex(@"\{[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}\}");

        public static T IIf<T>(bool condition, T whenTrue, T whenFalse)
        {
            return condition ? whenTrue : whenFalse;
        }

        public static bool IsFilled(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static string Truncate(string value, int maxLength)
        {
            return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        public static string GetFormattedDateTime(bool withMilliseconds)
        {
            return DateTime.Now.ToString(withMilliseconds ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss");
        }

        public static byte[] StringToByteArray(string value)
        {
            return Encoding.Default.GetBytes(value);
        }

        public static string GetParentPath(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public static string PathReplace(string path, string oldSeparator, string newSeparator)
        {
            return string.IsNullOrEmpty(oldSeparator) ? path : path.Replace(oldSeparator, newSeparator);
        }

        public static string[] Split(string value, string separator)
        {
            return value.Split(new[] { separator }, StringSplitOptions.None);
        }

        /// <summary>Splits a PascalCase name into its words ("MailboxStore" gives "Mailbox", "Store").</summary>
        public static string[] SplitWords(string value)
        {
            return Regex.Split(value, @"(?<=[a-z0-9])(?=[A-Z])|_").Where(word => word.Length > 0).ToArray();
        }

        /// <summary>A separator that no name contains: a GUID in braces.</summary>
        public static string MakeUniqueGuidString()
        {
            return Guid.NewGuid().ToString("B");
        }

        /// <summary>The separator made by MakeUniqueGuidString that joins the given name, or null.</summary>
        public static string GetGUIDSeparator(string value)
        {
            Match match = GuidSeparator.Match(value ?? string.Empty);
            return match.Success ? match.Value : null;
        }

        public static string GetTimeInterval(DateTime from, DateTime to)
        {
            return (to - from).ToString();
        }

        public static long GetFolderSize(string path)
        {
            long size = 0;
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories)) size += new FileInfo(file).Length;
            return size;
        }
    }
}
