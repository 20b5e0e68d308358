namespace GarneVio.Business.Backuper.Stategies
{
    /// <summary>
    /// Mode of backup
    /// </summary>
    public enum BackupMode
    {
        None = 0,
        Source,
        Patch,
        ZipPatch,
        UploadPatch,
        Diff
    }
}
