namespace GarneVio.DomainObjects.Filters
{
    /// <summary>
    /// Which files a file task takes; stored by name in the schedule (AllFiles, ExceptFiles, OnlyFiles).
    /// </summary>
    public enum DataFilterType
    {
        AllFiles,
        ExceptFiles,
        OnlyFiles
    }
}
