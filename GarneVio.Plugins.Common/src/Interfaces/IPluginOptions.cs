namespace GarneVio.Plugins.Common.Interfaces
{
    /// <summary>
    /// Options handed to IPluginContext.Restore.
    /// </summary>
    public interface IPluginOptions
    {
    }
}
