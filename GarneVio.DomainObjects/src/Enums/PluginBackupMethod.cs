namespace GarneVio.Plugins.Enums
{
    /// <summary>
    /// Backup Method that a plugin supports
    /// </summary>
    public enum PluginBackupMethod
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Full Backup
        /// </summary>
        FULL = 1,

        /// <summary>
        /// Differential Backup
        /// </summary>
        DIFFERENTIAL = 2,

        /// <summary>
        /// Incremental Backup
        /// </summary>
        INCREMENTAL = 3,

        /// <summary>
        /// Copy Backup
        /// </summary>
        COPY = 4,

        // Methods of the backup strategies and the Exchange back end
        Normal, Source, Patch, PatchIfPossible, PartDocumentAndDiff, Diff, Log, Continuous, MethodNotSpecified,
    }
}
