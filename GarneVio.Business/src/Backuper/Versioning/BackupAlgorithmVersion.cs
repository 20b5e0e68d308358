namespace GarneVio.Business.Backuper.Versioning
{
    /// <summary>
    /// algorithm's versions
    /// </summary>
    public enum BackupAlgorithmVersion
    {
        // initial (2003)
        Version_2003_01,
        // diff, patch, full (2004)
        Version_2004_01,
        // Plugins (2006)
        Version_Plugins_2006_01,
    }
}
