/*
 * Plugin operating mode; values start at 1, so default(PluginMode) is neither Backup nor Restore.
 */
namespace GarneVio.Plugins.Common.Enums
{
    public enum PluginMode
    {
        Backup = 1,

        Restore = 2,
    }
}
