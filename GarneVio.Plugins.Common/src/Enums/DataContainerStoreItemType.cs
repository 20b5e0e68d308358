/*
 * Kinds of data container store items, with fixed numeric values starting at zero.
 */
namespace GarneVio.Plugins.Common.Enums
{
    public enum DataContainerStoreItemType
    {
        Database = 0,

        FileGroup = 1,

        StorageGroup = 2,

        Mailbox = 3,

        PublicFolder = 4,
    }
}
