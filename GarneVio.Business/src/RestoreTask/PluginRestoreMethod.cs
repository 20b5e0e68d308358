namespace GarneVio.Business.RestoreTask
{
    /// <summary>
    /// 
    /// </summary>
    public enum PluginRestoreMethod
    {
        /// <summary>
        /// Original Name
        /// </summary>
        OriginalName = 1,
        /// <summary>
        /// New Name
        /// </summary>
        NewName = 2,
        /// <summary>
        /// DiskOnly
        /// </summary>
        DiskOnly=3,
        MapiIS,
        PstOriginalLocation,
        PstNewDir
    }
}
