/*
 * Minimal plugin configuration, exposing only whether the plugin is active.
 */
namespace GarneVio.Plugins.Common.Interfaces
{
    public interface IPluginConfiguration
    {
        bool IsActive { get; }
    }
}
