/*
 * Supplies service settings to the generic settings engine and adds write paths. Changing the
 * account and UpdateSettings both store the instance and immediately persist it through Save.
 */
namespace GarneVio.Entities.Settings
{
    public sealed class ServiceSettingsEngine : SettingsEngine<ServiceSettingsEngine, ServiceSettings>
    {
        private ServiceSettingsEngine()
            : base()
        {

        }

        /// <summary>
        /// Uses the parameterless constructor directly and ignores any location handler, unlike
        /// CreateInstance.
        /// </summary>
        public void CreateDefault()
        {
            settingsInstance = new ServiceSettings();
        }

        public ServiceSettings GetSettings()
        {
            return Settings;
        }

        public void ChangeCurrentAccount(Account account)
        {
            // Settings may run Load first when no instance exists. The same object is then changed
            // and saved, so a read-only engine keeps the change only in memory.
            var settings = Settings;
            settings.Account = account;
            UpdateSettings(settings);
        }

        public void UpdateSettings(ServiceSettings value)
        {
            settingsInstance = value;
            Save();
        }

        protected override ServiceSettings CreateInstance()
        {
            if (settingsLocation != null)
            {
                return new ServiceSettings(settingsLocation()());
            }
            else
            {
                return new ServiceSettings();
            }
        }
    }
}
