/*
 * Caches service settings read from the local backup service and sends edits back. The static
 * constructor subscribes to the service's change callback, whose updates go to the
 * ServiceSettingsEngine singleton rather than this cache.
 */
using GarneVio.Client.Facade;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.RemoteServices;

namespace GarneVio.Client
{
  public sealed class RemoteServiceSettings
  {
    static RemoteServiceSettings()
    {
      ApplicationManager.Proxy.Callbacks.ServiceSettingsChanged += ServiceSettingsChanged;
    }

    private static ServiceSettings serviceSettingsValue;
    public static ServiceSettings Settings
    {
      // Fetched on first read, then cached until Update or Load.
      get { return serviceSettingsValue ?? (serviceSettingsValue = ApplicationManager.Proxy.RemoteService.GetServiceSettings()); }
      // Sends the value straight to the service and caches it.
      set { ApplicationManager.Proxy.RemoteService.UpdateServiceSettings(value); serviceSettingsValue = value; }
    }

    public static void Update()
    {
      ApplicationManager.Proxy.RemoteService.UpdateServiceSettings(serviceSettingsValue);
      serviceSettingsValue = null;
    }

    public static void Load()
    {
      serviceSettingsValue = ApplicationManager.Proxy.RemoteService.GetServiceSettings();
    }

    private static void ServiceSettingsChanged(ServiceSettings newServiceSettings)
    {
      Singleton<ServiceSettingsEngine>.Instance.UpdateSettings(newServiceSettings);
    }
  }
}
