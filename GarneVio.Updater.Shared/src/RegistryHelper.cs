using Microsoft.Win32;

namespace GarneVio.Updater.Shared
{
    public static class RegistryHelper
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>Visual C++ 2010 SP1 redistributable (x64), by its product code.</summary>
        public static bool IsVc2010Sp1x64Installed()
        {
            return IsProductInstalled("{1D8E6291-B0D5-35EC-8441-6616F567A0F7}");
        }

        /// <summary>Visual C++ 2010 SP1 redistributable (x86), by its product code.</summary>
        public static bool IsVc2010Sp1x86Installed()
        {
            return IsProductInstalled("{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}");
        }

        private static bool IsProductInstalled(string productCode)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UninstallKey + productCode))
                return key != null;
        }
    }
}
