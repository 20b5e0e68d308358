namespace GarneVio.DomainObjects.Filters
{
    /// <summary>
    /// How a filter's content is matched: a file name mask (or several joined by |), a folder, a path pattern.
    /// </summary>
    public enum FilterItemType
    {
        AnyType,
        Folder,
        Pattern
    }
}
