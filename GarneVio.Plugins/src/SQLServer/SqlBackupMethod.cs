namespace GarneVio.Plugins.SQLServer
{
    /// <summary>
    /// Specify the backup method for SQL Server Backups
    /// </summary>
    public enum SqlBackupMethod : int
    {
        /// <summary>
        /// Backs up all included databases
        /// </summary>
        FULL = 1,

        /// <summary>
        /// Backs up changes since last full backup
        /// </summary>
        DIFFERENTIAL = 2
    };
}
