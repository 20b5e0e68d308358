/*
 * Chooses how an XML value is stored; Default and Elements equal Text, so they cannot be told
 * apart.
 */
namespace GarneVio.Reflection.Serialization.Specific
{
    public enum XmlStorageMode
    {
        Attribute,
        CData,
        Text,
        Comment,
        Default = Text,
        Elements = Text,
    }
}
