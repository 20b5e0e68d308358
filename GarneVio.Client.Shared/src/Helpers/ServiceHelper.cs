/*
 * The Windows service's start mode, read and changed in its registry entry, and a mark that the
 * service has finished starting, which the client waits for.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;

namespace GarneVio.Client.Shared.Helpers
{
    public static class ServiceHelper
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services\";
        private const string StartValue = "Start";
        private const string ProductKey = @"SOFTWARE\OnlineBackupClient";
        private const string ServiceStartedValue = "ServiceStarted";

        public static ServiceStartMode GetStartupType(ServiceController serviceController)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey + serviceController.ServiceName))
            {
                return (ServiceStartMode)Convert.ToInt32(key == null ? (int)ServiceStartMode.Manual : key.GetValue(StartValue, (int)ServiceStartMode.Manual));
            }
        }

        public static void ChangeStartMode(ServiceController serviceController, ServiceStartMode mode)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServicesKey + serviceController.ServiceName))
            {
                key.SetValue(StartValue, (int)mode, RegistryValueKind.DWord);
            }
        }

        /// <summary>Records the time the service finished starting, for those waiting on it.</summary>
        public static void SetServiceStartedState()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
            {
                key.SetValue(ServiceStartedValue, DateTime.Now.ToString("o"));
            }
        }

        /// <summary>Waits until the service has marked itself started: tries attempts times, delay milliseconds apart.</summary>
        public static bool WaitServiceForStart(int attempts, int delay)
        {
            for (int i = 0; i < attempts; i++)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey))
                {
                    if (key != null && key.GetValue(ServiceStartedValue) != null) return true;
                }
                System.Threading.Thread.Sleep(delay);
            }
            return false;
        }
    }
}
