namespace GarneVio.Business.RestoreTask
{
    /// <summary>
    /// Store option for local restore
    /// </summary>
    public enum LocalRestoreSource
    {
        None = 0,
        RestoreFromFile,
        RestoreFromDirectory,
    }
}
