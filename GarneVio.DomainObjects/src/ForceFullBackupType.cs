namespace GarneVio.DomainObjects
{
    /// <summary>
    /// Whether a SQL or Exchange backup is forced to be full: left to the adviser, always, never.
    /// </summary>
    public enum ForceFullBackupType
    {
        Auto,
        Always,
        Never
    }
}
