/*
 * The service's status as the client last heard it (asked once, then kept up to date by the
 * AppStatusChanged callback), and its text for the status bar and the tray.
 */
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.Resources;

namespace GarneVio.Client.Facade
{
    public static class ClientApplicationStatus
    {
        private static IAppStatus status;

        public static IAppStatus Status
        {
            get { return status ?? (status = ApplicationManager.Proxy.RemoteService.GetAppStatus()); }
            set { status = value; }
        }

        public static string RenderStatus()
        {
            IAppStatus current = Status;
            string key = current.IsBackuping ? "APPSTATE_BACKUPING"
                : current.IsRestoring ? "APPSTATE_RESTORING"
                : !current.IsStatusOnline ? "APPSTATE_OFFLINE"
                : current is ApplicationStatus && ((ApplicationStatus)current).IsAccountFull ? "APPSTATE_FULL"
                : "APPSTATE_ONLINE";
            return ResourceStrings.GetString(key);
        }
    }
}
