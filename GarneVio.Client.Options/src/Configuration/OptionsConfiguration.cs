/*
 * Loads the ConfigSettings from the "options-configuration" section on first read and caches it in
 * a static field shared by the whole process. The setter can replace that object, and setting it
 * to null makes the next read load the section again.
 */
using System;
using System.Configuration;

namespace GarneVio.Client.Options.Configuration
{
    public class OptionsConfiguration
    {
        private const string ConfigSectionName = "options-configuration";

        public static ConfigSettings Config
        {
            get
            {
                if (currentConfig == null)
                {
                    try
                    {
                        // The section handler must produce a ConfigSettings. Any other object
                        // fails this cast and is rethrown below as a ConfigurationException that
                        // carries only the message.
                        currentConfig = (ConfigSettings)ConfigurationSettings.GetConfig(ConfigSectionName);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationException(e.Message);
                    }

                    if (currentConfig == null)
                    {
                        throw new ConfigurationException("Failed to initialize configuration!");
                    }
                }
                return currentConfig;
            }

            set
            {
                currentConfig = value;
            }
        }

        private static ConfigSettings currentConfig;
    }
}
