namespace GarneVio.Business.Scripts
{
    public enum ScriptType
    {
        /// <summary>
        /// Pre Backup Script
        /// </summary>
        PreScript,
        /// <summary>
        /// Post Backup Script
        /// </summary>
        PostScript
    }
}
