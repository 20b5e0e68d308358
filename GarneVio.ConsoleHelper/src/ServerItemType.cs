/*
 * Kinds of server item; default(ServerItemType) is File, not Unknown.
 */
namespace GarneVio.ConsoleHelper
{
    public enum ServerItemType
    {
        File,

        Folder,

        Computer,

        WildCardFile,

        Unknown
    }
}
