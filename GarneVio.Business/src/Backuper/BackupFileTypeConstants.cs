namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// Type parts of stored version names (name.version.type).
    /// </summary>
    public static class BackupFileTypeConstants
    {
        public const string SOURCE_FILE_EXT = ".src";
        public const string PATCH_FILE_EXT = ".patch";
        public const string CHECKSUM_FILE_EXT = ".cs";
        public const string PLUGIN_FULL_FILE_EXT = ".full";
        public const string PLUGIN_DIFF_FILE_EXT = ".diff";
    }
}
