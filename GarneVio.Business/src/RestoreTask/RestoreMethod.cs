namespace GarneVio.Business.RestoreTask
{
    /// <summary>
    /// The Recovery Method
    /// </summary>
    public enum RestoreLocation
    {
        /// <summary>
        /// Overwrite original file or folder.
        /// </summary>
        Default = 1,

        /// <summary>
        /// Overwrite original file or folder (with prompt).
        /// </summary>
        Original = 2,
        
        /// <summary>
        /// Restore to an alternate location, overwrite if existing
        /// </summary>
        Alternative = 3,
    }

    /// <summary>
    /// The file and folder versions method
    /// </summary>
    public enum RestoreMethod
    {
        Default = 1,
        /// <summary>
        /// By date
        /// </summary>
        ByDate = 2,

        /// <summary>
        /// The version restore option
        /// </summary>
        SpecificVersion = 3
    }
}
