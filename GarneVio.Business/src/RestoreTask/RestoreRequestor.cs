namespace GarneVio.Business.RestoreTask
{
    /// <summary>
    /// Origin of a restore request
    /// </summary>
    public enum RestoreRequestor
    {
        Unknown = 0,
        Console = 1,
        Service = 2
    }
}
