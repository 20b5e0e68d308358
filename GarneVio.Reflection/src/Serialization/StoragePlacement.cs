/*
 * Chooses the backing store; Default equals Registry, and the other three aliases equal XmlFile.
 */
namespace GarneVio.Reflection.Serialization
{
    public enum StoragePlacement
    {
        Registry,
        XmlFile,
        Default = Registry,
        FileSystem = XmlFile,
        XmlWellDefinedPath = XmlFile,
        Common = XmlFile,
    }
}
