/*
 * Detects the installed Exchange version from which registry key exists under HKEY_LOCAL_MACHINE.
 */
using Microsoft.Win32;

namespace GarneVio.ExchangeVssHelper
{
    public class ExchangeVersionHelper
    {
        public ExchangeVersion InstalledExchangeVersion
        {
            get
            {
                // Checked newest first, so a machine with both v15 and v14 keys reports
                // Exchange2013.
                if (Exists(@"SOFTWARE\Microsoft\ExchangeServer\v15")) return ExchangeVersion.Exchange2013;
                if (Exists(@"SOFTWARE\Microsoft\ExchangeServer\v14")) return ExchangeVersion.Exchange2010;
                if (Exists(@"SOFTWARE\Microsoft\Exchange\v8.0")) return ExchangeVersion.Exchange2007;
                return ExchangeVersion.NotInstalled;
            }
        }

        private static bool Exists(string key)
        {
            // OpenSubKey returns null for a missing key; an opened key is disposed at once.
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key)) return k != null;
        }
    }
}
