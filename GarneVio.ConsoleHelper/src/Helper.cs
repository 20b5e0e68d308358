/*
 * Static helpers for the console tool: parsing a version argument, building the backup service
 * address, escaping | in names, and stopping the OnlineBackupService Windows service around a
 * settings change, waiting on its status each time.
 */
namespace GarneVio.ConsoleHelper
{
    using System;
    using System.ServiceProcess;
    using System.Threading;

    using GarneVio.ConsoleHelper.Commands;
    using GarneVio.Entities.Settings;

    public class Helper
    {
        public static bool IsContainsData(string s)
        {
            // True for any non-empty string, whitespace included.
            return !string.IsNullOrEmpty(s);
        }

        public static void GetVersion(string versionValue, out VersionType type, out int versionNumber)
        {
            versionNumber = 0;

            // ToUpper makes ALL and LAST case-insensitive, so "last" gives Last with 0; "3" gives
            // Number with 3, while "x" makes int.Parse throw, as does a null argument here.
            switch (versionValue.ToUpper())
            {
                case "ALL":
                    type = VersionType.All;
                    break;

                case "LAST":
                    type = VersionType.Last;
                    break;
                default:
                    type = VersionType.Number;
                    versionNumber = int.Parse(versionValue);
                    break;
            }
        }

        public static string GetServiceReferense(string server)
        {
            if (server == null)
            {
                server = String.Empty;
            }
            string result = server;
            // A null server becomes empty; "srv\app" becomes
            // "srv/app/GarneVioService/BackupService.svc".
            result = result.Replace(@"\", "/");
            result += @"/GarneVioService/BackupService.svc";
            return result;
        }

        public static string EncodeFileName(string name)
        {
            // Puts a backslash before each |, the field separator of FolderFullShower's lines;
            // backslashes already in the name stay as they are.
            return name.Replace("|", "\\|");
        }

        public static void WaitForStatus(ServiceController service, ServiceControllerStatus requiredStatus)
        {
            if (service == null)
            {
                return;
            }

            // Polls every 100 ms and gives up silently after 101 sleeps, about ten seconds;
            // Refresh is needed because ServiceController caches Status.
            int i = 0;
            while (!service.Status.Equals(requiredStatus))
            {
                Thread.Sleep(100);

                i++;
                if (i > 100)
                {
                    break;
                }

                service.Refresh();
            }

            // Every call ends with an 8-second pause, even when the status was already reached or
            // the wait timed out.
            Thread.Sleep(8000);
        }

        /// <summary>
        /// Stops the backup service while the settings are changed and saved, makes them read-only again, and starts
        /// the service again if it was running.
        /// </summary>
        public static void ChangeSettingsWithServiceStopped(Action change)
        {
            using (ServiceController service = new ServiceController("OnlineBackupService"))
            {
                bool mustStart = false;

                // Any status but Stopped, pending or paused included, leads to a stop now and a
                // start afterwards.
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    mustStart = true;
                    service.Stop();
                    WaitForStatus(service, ServiceControllerStatus.Stopped);
                }

                // The settings are writable only for the change; the finally block makes them
                // read-only and restarts the service even when change or Save throws.
                ServiceSettingsEngine.Instance.IsReadOnly = false;
                try
                {
                    change();
                    // Cleared after the change, so the saved settings carry false whatever the
                    // change set.
                    ServiceSettingsEngine.Instance.Settings.RedepositeEncryptionKey = false;
                    ServiceSettingsEngine.Instance.Save();
                }
                finally
                {
                    ServiceSettingsEngine.Instance.IsReadOnly = true;

                    if (mustStart == true)
                    {
                        service.Start();
                        WaitForStatus(service, ServiceControllerStatus.Running);
                    }
                }
            }
        }

    }
}
