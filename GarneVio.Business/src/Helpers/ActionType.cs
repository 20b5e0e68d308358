namespace GarneVio.Business.Helpers
{
    /// <summary>
    /// The kind of process whose progress is shown.
    /// </summary>
    public enum ActionType
    {
        None,
        Backup,
        Restore,
        Delete
    }
}
