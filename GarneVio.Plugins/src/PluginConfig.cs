/*
 * Holds a plugin's temp directory and an active flag, which starts out false.
 */
namespace GarneVio.Plugins
{
    public class PluginConfig
    {
        public PluginConfig()
        {
            this.Active = false;
        }

        public string TempDir { get; set; }
        public bool Active { get; set; }
    }
}
