/*
 * Chooses inline or element placement for an XML value, or the default.
 */
namespace GarneVio.Reflection.Serialization.Specific
{
    public enum XmlInlineMode
    {
        Default,
        Inline,
        Element,
    }
}
