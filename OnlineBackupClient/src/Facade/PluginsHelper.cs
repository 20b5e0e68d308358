/*
 * Loads the plug-ins' back ends in the client (SQL Server, Exchange, system state, MAPI), from the
 * service's settings, for the screens that browse their resources.
 */
using System;
using GarneVio.Business.Backuper;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;

namespace GarneVio.Client.Facade
{
    public static class PluginsHelper
    {
        public static void InitPlugins()
        {
            try
            {
                Singleton<ServiceSettingsEngine>.Instance.UpdateSettings(RemoteServiceSettings.Settings);
                BackupHelper.DoInitPlugins();
            }
            catch (Exception ex)
            {
                LoggerService.LogError("Error during execution of the threaded method 'InitPlugins'", ex);
            }
        }
    }
}
