namespace GarneVio.Reflection.Serialization
{
    public enum StoragePlacement
    {
        Registry,
        XmlFile,
        Default = Registry,
    }
}
