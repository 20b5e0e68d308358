/*
 * Makes the product key available directly under HKLM\SOFTWARE. When the key already exists there,
 * nothing is copied. Otherwise the values of the Wow6432Node copy are written into a new key under
 * SOFTWARE, each with its original value kind. Every failure ends up as an ApplicationException.
 */
using System;
using Microsoft.Win32;

namespace ClientUpdater.Tasks
{
    public class CopyRegistryKeyTask : ITask
    {
        public void Execute()
        {
            try
            {
                string productsFolderPath = string.Format(@"SOFTWARE\{0}", "OnlineBackupClient");
                // OpenSubKey opens read-only and returns null when the key is absent, and that
                // null is what selects the copy branch.
                RegistryKey srcRootKey = Registry.LocalMachine.OpenSubKey(productsFolderPath);
                if (srcRootKey == null)
                {
                    productsFolderPath = string.Format(@"SOFTWARE\Wow6432Node\{0}", "OnlineBackupClient");
                    srcRootKey = Registry.LocalMachine.OpenSubKey(productsFolderPath);
                    if (srcRootKey == null)
                        throw new ApplicationException("Failed to open HKLM\\" + productsFolderPath);

                    RegistryKey destinationKey;
                    try
                    {
                        destinationKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(@"Failed to open HKLM\SOFTWARE for writing: " + ex.Message);
                    }

                    try
                    {
                        // The using disposes the SOFTWARE key once the subkey exists.
                        // destinationKey is reassigned to the new subkey, which stays open for the
                        // copy and is closed after it.
                        using (RegistryKey softwareKey = destinationKey)
                            destinationKey = softwareKey.CreateSubKey("OnlineBackupClient");
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(@"Failed to create HKLM\SOFTWARE\OnlineBackupClient : " + ex.Message);
                    }

                    // Only the key's own values are copied; its subkeys are not.
                    foreach (string valueName in srcRootKey.GetValueNames())
                    {
                        object value = srcRootKey.GetValue(valueName);
                        RegistryValueKind kind = srcRootKey.GetValueKind(valueName);

                        destinationKey.SetValue(valueName, value, kind);                        
                    }
                    destinationKey.Close();
                }
                srcRootKey.Close();
            }
            catch (Exception ex)
            {
                // Wraps every error, including the ApplicationExceptions thrown above, so their
                // messages appear after this prefix.
                throw new ApplicationException("Failed to read or write registr: "+ ex.Message);
            }
        }
    }
}
