/*
 * Supplies client settings to the generic settings engine, building them from the location
 * handler's result when a handler is set.
 */
namespace GarneVio.Entities.Settings
{
    public sealed class ClientSettingsEngine : SettingsEngine<ClientSettingsEngine, ClientSettings>
    {
        private ClientSettingsEngine()
            : base()
        {

        }

        /// <summary>
        /// Replaces the current instance without calling Load, so Settings then returns it
        /// unloaded.
        /// </summary>
        public void CreateDefaultInstance()
        {
            settingsInstance = CreateInstance();
        }

        protected override ClientSettings CreateInstance()
        {
            if (settingsLocation != null)
            {
                return new ClientSettings(settingsLocation()());
            }
            else
            {
                return new ClientSettings();
            }
        }
    }
}
