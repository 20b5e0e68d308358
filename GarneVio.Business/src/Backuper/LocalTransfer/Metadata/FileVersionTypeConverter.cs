/*
 * Converts between a version's type text and FileVersionType by position in one name table, so the
 * enum's numeric values must equal the table indexes.
 */
using System;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    /// <summary>
    /// Between a version's type part ("src", "cs", "patch", "full", "diff") and FileVersionType.
    /// </summary>
    public static class FileVersionTypeConverter
    {
        private static readonly string[] Names = { "src", "cs", "patch", "full", "diff" };

        public static FileVersionType FileTypeFromString(string fileType)
        {
            // Null becomes empty and leading dots are trimmed, so ".PATCH" matches index 2; text
            // that matches no name gives Unknown.
            int index = Array.FindIndex(Names, n => n.Equals((fileType ?? string.Empty).TrimStart('.'), StringComparison.OrdinalIgnoreCase));
            return index < 0 ? FileVersionType.Unknown : (FileVersionType)index;
        }

        public static string FileVersionTypeToString(FileVersionType fileType)
        {
            // Unknown maps to empty text.
            return fileType == FileVersionType.Unknown ? string.Empty : Names[(int)fileType];
        }
    }
}
