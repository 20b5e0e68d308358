namespace GarneVio.Plugins.ExchangeServer
{
    /// <summary>
    /// Specifies the type of Exchange Database backup
    /// </summary>
    public enum BackupType
    {
        /// <summary>
        /// Full backup
        /// </summary>
        FULL = 1,

        /// <summary>
        /// Logs only backup
        /// </summary>
        LOGS_ONLY = 2,

        /// <summary>
        /// Full backup with all logs to be included in next log backup
        /// </summary>
        FULL_WITH_ALL_LOGS = 3,

        /// <summary>
        /// Copy of all database and transaction log files without truncating logs or resetting ESE checksums
        /// </summary>
        SNAPSHOT = 4
    };
}
