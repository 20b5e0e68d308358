using System;
using System.Diagnostics;
using System.IO;
using GarneVio.Updater.Shared.Win32;
using Microsoft.Win32;

namespace GarneVio.Updater.Shared
{
    /// <summary>
    /// Provides information about the current operating environment:
    /// platform bitness, OS version and the installed .NET framework versions and paths.
    /// </summary>
    public class EnvironmentEx
    {
        /// <summary>
        /// Gets a value indicating whether the operating system is running a 64-bit platform.
        /// </summary>
        /// <value><c>true</c> if [is64 bit]; otherwise, <c>false</c>.</value>
        public static bool Is64Bit
        {
            get
            {
                if (IntPtr.Size == 8) //64 bit machine
                    return true;
                else if (IntPtr.Size == 4) //32 bit machine, check if its 32 bit on 64 bit 
                    return Is32BitProcessOn64BitProcessor();
                else
                    return false;
            }
        }

        /// <summary>
        /// Determines whether [is32 bit process on64 bit processor].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is32 bit process on64 bit processor]; otherwise, <c>false</c>.
        /// </returns>
        private static bool Is32BitProcessOn64BitProcessor()
        {
            bool retVal;
            Win32Process.IsWow64Process(Process.GetCurrentProcess().Handle, out retVal);
            return retVal;
        }

        /// <summary>
        /// Gets the OS version.
        /// </summary>
        public static Version WindowsVersion
        {
            get { return Environment.OSVersion.Version; }
        }

        /// <summary>
        /// Gets the current .NET framework version installed on the machine.
        /// </summary>
        public static Version CurrentDotNetFramework
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
                {
                    string[] versions = key.GetSubKeyNames();

                    return new Version(versions[versions.Length - 1].Remove(0, 1));
                }
            }
        }

        /// <summary>
        /// Gets the .NET Framework 2.0 system path.
        /// </summary>
        /// <value>The NET framework 2.0 system path.</value>
        public static string DotNetFramework20SystemPath
        {
            get
            {
                string netFxPath = IOHelper.CombinePath(Environment.GetEnvironmentVariable("windir"),
                    string.Format(@"Microsoft.NET\Framework{0}\v2.0.50727", Is64Bit ? "64" : string.Empty));

                if (!Directory.Exists(netFxPath))
                    throw new DirectoryNotFoundException("Cannot find .NET Framework 2.0 directory.");

                return netFxPath;
            }
        }


        /// <summary>
        /// Gets the .NET Framework 3.0 system path.
        /// </summary>
        /// <value>The NET framework 3.0 system path.</value>
        public static string DotNetFramework30SystemPath
        {
            get
            {
                string netFxPath = IOHelper.CombinePath(Environment.GetEnvironmentVariable("windir"),
                    string.Format(@"Microsoft.NET\Framework{0}\v3.0", Is64Bit ? "64" : string.Empty));

                if (!Directory.Exists(netFxPath))
                    throw new DirectoryNotFoundException("Cannot find .NET Framework 3.0 directory.");

                return netFxPath;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is NET framework35 installed].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [is NET framework35 installed]; otherwise, <c>false</c>.
        /// </value>
        public static bool IsDotNetFramework35Installed
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5"))
                {
                    return (key != null);
                }
            }
        }

        public static bool IsDotNetFramework4Installed
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4.0"))
                {
                    return (key != null);
                }
            }
        }
    }
}
