/*
 * Image index enums, one per resource kind; each starts at 0 and counts up, so the order of the
 * members fixes each index value.
 */
namespace GarneVio.Business.Common
{
    public enum ExchImgIndex
    {
        Root,
        Server,
        StorageGroup,
        PublicFolderStore,
        MailBoxStore
    }

    public enum OutlookImgIndex
    {
        Outlook,
        OutlooExpress
    }

    public enum SQLServerImgIndex
    {
        Server,
        Database
    }

    public enum SystemStateImgIndex
    {
        SystemState,
        BootFiles,
        ClassDatabase,
        Registry,
        ActiveDirectory,
        SysVol
    }
}
