/*
 * Gives the installed and the new client versions for comparison. OldClientVersion reads the
 * installed service executable from the application folder as bytes, loads it as an assembly and
 * caches its version. It falls back to 0.0 when the file is missing or cannot be loaded.
 * NewClientVersion is the version of the running updater assembly.
 */
using System;
using System.IO;
using System.Reflection;
using GarneVio.Updater.Shared;

namespace ClientUpdater.Common
{
    public sealed class Versions
    {
        private Version oldClientVersion;

        public Versions(LocationHelper locationHelper)
        {
            if (locationHelper == null)
                throw new ArgumentNullException("locationHelper");

            LocationHelper = locationHelper;
        }

        private LocationHelper LocationHelper { get; set; }

        public Version OldClientVersion
        {
            get
            {
                if (oldClientVersion == null)
                {
                    try
                    {
                        var data = File.ReadAllBytes(IOHelper.CombinePath(LocationHelper.ApplicationFolder, "OnlineBackupService.exe"));
                        oldClientVersion = Assembly.Load(data).GetName().Version;
                    }
                    catch
                    {
                        oldClientVersion = new Version();
                    }
                }
                return oldClientVersion;
            }
        }

        public Version NewClientVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }
    }
}
