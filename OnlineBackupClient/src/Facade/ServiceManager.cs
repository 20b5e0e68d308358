/*
 * Locates the local backup service by display name and drives it through start and restart,
 * blocking until it reports running. One shared instance holds the found controller. Start and
 * Restart look the service up again first, so an earlier controller is never reused. Restart stops
 * the service and waits for it and its processes to end. It then starts it, waits again,
 * reinitializes the application manager and refreshes the account.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Business.Common;
using GarneVio.Client.Shared.Helpers;

namespace GarneVio.Client.Facade
{
    /// <summary>
    /// The service manager, manages service
    /// </summary>
    public class ServiceManager : IDisposable
    {
        /// <summary>
        /// Initialized before the first use of Instance, so the constructor's lookup and possible
        /// log call happen then.
        /// </summary>
        private static readonly ServiceManager instance = new ServiceManager();
        /// <summary>
        /// Null when no service with the expected display name exists or enumeration failed.
        /// </summary>
        private ServiceController serviceController;

        public static ServiceManager Instance
        {
            get
            {
                return instance;
            }
        }

        private bool IsServiceAvailable
        {
            get
            {
                return serviceController != null;
            }
        }

        private ServiceManager()
        {
            serviceController = FindService();

            if (serviceController == null && Win32Helper.IsWinNTFamily())
            {
                ApplicationManager.Proxy.RemoteService.LogInformation(
                    ResourceStrings.GetString("SERVICE_NOT_REGISTERED"));
            }
        }

        public void Dispose()
        {
            if (serviceController != null)
            {
                serviceController.Dispose();
                serviceController = null;
            }
        }

        private ServiceController FindService()
        {
            try
            {
                // The match is on display name and the first match wins. Any enumeration failure
                // returns null, the same as an absent service.
                ServiceController found = null;
                foreach (ServiceController service in ServiceController.GetServices())
                {
                    if (found == null && service.DisplayName == "OnlineBackupService")
                    {
                        found = service;
                    }
                    else
                    {
                        service.Dispose();
                    }
                }
                return found;
            }
            catch
            {
                //could not enumerate the services
            }
            return null;
        }

        public void Refresh()
        {
            ServiceController previous = serviceController;
            serviceController = FindService();
            if (previous != null)
            {
                previous.Dispose();
            }
        }

        /// <summary>
        /// Start the service
        /// </summary>
        public void Start()
        {
            Refresh();
            if (IsServiceAvailable)
            {
                try
                {
                    // Start is skipped when the service is already starting or running. The wait
                    // still blocks for up to one minute either way, and if the service is not
                    // running by then the resulting exception lands in the catch below.
                    if (serviceController.Status != ServiceControllerStatus.StartPending &&
                        serviceController.Status != ServiceControllerStatus.Running)
                    {
                        serviceController.Start();
                    }
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
                }
                catch (Exception exc)
                {
                    MessageDialogs.ShowErrorMessage(ResourceStrings.GetString("SERVICE_START_FAILED"));
                    LoggerService.LogWarning(ResourceStrings.GetString("SERVICE_START_FAILED"), exc);
                }
            }
        }

        /// <summary>
        /// Restart the service
        /// </summary>
        public void Restart()
        {
            Refresh();
            if (IsServiceAvailable)
            {
                try
                {
                    // If the service is already stopped this throws, which skips both waits. The
                    // second block still starts the service.
                    serviceController.Stop();
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                    foreach (var process in Process.GetProcessesByName("OnlineBackupService"))
                    {
                        // This has no timeout, so a process that never exits blocks the restart
                        // here.
                        using (process)
                        {
                            process.WaitForExit();
                        }
                    }
                }
                catch (Exception exc)
                {
                    DiagnosticsService.Instance.Log(DiagnosticLevel.Warning,
                        String.Format("{0} \n {1}", ResourceStrings.GetString("SERVICE_START_FAILED"), exc));
                }

                try
                {
                    // Start handles its own failures with a dialog and log, so they do not reach
                    // this catch. The steps after it still run.
                    Start();
                    ServiceHelper.WaitServiceForStart(60, 1000);
                    ApplicationManager.Initialize();
                    Singleton<AccountInfoEngineClient>.Instance.RefreshAccount();
                }
                catch (Exception exc)
                {
                    DiagnosticsService.Instance.Log(DiagnosticLevel.Warning,
                       String.Format("{0} \n {1}", ResourceStrings.GetString("SERVICE_START_FAILED"), exc));
                }
            }
        }
    }
}
