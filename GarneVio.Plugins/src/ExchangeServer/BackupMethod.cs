namespace GarneVio.Plugins.ExchangeServer
{
    ///<summary>
    /// Specifies the method to use when backing up an Exchange database
    ///</summary>
    public enum BackupMethod : int
    {
        /// <summary>
        /// Backs up all included databases
        /// </summary>
        FULL = 1,
        
        /// <summary>
        /// Backs up only changes and log files since last full backup
        /// </summary>
        DIFFERENTIAL = 2,

        /// <summary>
        /// Backs up only changes and log files since last any other backup
        /// </summary>
        INCREMENTAL = 3,

        /// <summary>
        /// Copies all log files and database files
        /// </summary>
        COPY = 4,

        /// <summary>
        /// Backs up the log files only
        /// </summary>
        LogDifferential = 5
    };
}
