/*
 * Checks an XML update description for a version newer than the running assembly and, when asked,
 * downloads the named package and starts msiexec on it. Start fires CheckForUpdate at once and
 * then every six hours, raising UpdateAvailable for a newer version not marked skipped.
 * StartUpdate works on a pool thread and reports progress and errors through the other two events.
 * Every version query downloads the description anew.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using GarneVio.Client.Shared.Update;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Resources.Constants;

namespace GarneVio.Service.Business
{
    /// <summary>
    /// Looks for a newer version in the update description (&lt;update version="" package=""/&gt; at the OEM update URL)
    /// and installs its package when asked.
    /// </summary>
    public class SoftwareUpdater : Singleton<SoftwareUpdater>
    {
        private Timer timer;
        private Version skippedVersion;

        private SoftwareUpdater()
        {
        }

        public event Action<Version> UpdateAvailable;
        public event Action<UpdateStatus, long, long> UpdateProcessChanged;
        public event Action UpdateErrorOccurred;

        public bool IsUpdateInProgress { get; private set; }

        public string TempDirectory
        {
            get { return Path.Combine(ServiceSettingsEngine.Instance.Settings.TempDirectory, "Update"); }
        }

        private static Version CurrentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public static string GetUpdatePackageUri()
        {
            // Trailing slashes are trimmed from the OEM URL before it and the current version fill
            // the template.
            return string.Format(Templates.UpdateUrl, OemResources.Instance.UpdateUrl.TrimEnd('/'), CurrentVersion);
        }

        private static XElement GetUpdateDescription()
        {
            using (var client = new WebClient())
                return XElement.Parse(client.DownloadString(GetUpdatePackageUri()));
        }

        public Version GetAvailableVersion()
        {
            // A missing version attribute casts to null, and the Version constructor then throws.
            return new Version((string)GetUpdateDescription().Attribute("version"));
        }

        public bool IsUpdateAvailable()
        {
            return GetAvailableVersion() > CurrentVersion;
        }

        public bool IsUpdateSkipped()
        {
            // Version equality compares the numbers, so a skip holds only until a different
            // version is published.
            return skippedVersion != null && skippedVersion == GetAvailableVersion();
        }

        public void SkipVersion(Version version)
        {
            skippedVersion = version;
        }

        public void Start()
        {
            timer = new Timer(CheckForUpdate, null, TimeSpan.Zero, TimeSpan.FromHours(6));
        }

        public void Stop()
        {
            if (timer != null)
                timer.Dispose();
            timer = null;
        }

        private void CheckForUpdate(object state)
        {
            try
            {
                // This line can fetch the description up to three times; any failure, whether
                // network or parse, is only logged as a warning.
                if (IsUpdateAvailable() && !IsUpdateSkipped() && UpdateAvailable != null)
                    UpdateAvailable(GetAvailableVersion());
            }
            catch (Exception e)
            {
                LoggerService.LogWarning("Update check failed: " + e.Message);
            }
        }

        public void StartUpdate()
        {
            // Skips the call while an update is running; finally clears the flag on success or
            // failure.
            if (IsUpdateInProgress)
                return;
            IsUpdateInProgress = true;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    // The package attribute is resolved against the description's URI, so it may
                    // be relative or absolute.
                    var package = new Uri(new Uri(GetUpdatePackageUri()), (string)GetUpdateDescription().Attribute("package"));
                    Directory.CreateDirectory(TempDirectory);
                    var file = Path.Combine(TempDirectory, Path.GetFileName(package.LocalPath));
                    using (var client = new WebClient())
                    {
                        client.DownloadProgressChanged += (s, e) =>
                        {
                            if (UpdateProcessChanged != null)
                                UpdateProcessChanged(UpdateStatus.Downloading, e.BytesReceived, e.TotalBytesToReceive);
                        };
                        // Wait blocks this pool thread until the download ends, so progress events
                        // arrive before msiexec starts; a failed download surfaces here and
                        // reaches the catch.
                        client.DownloadFileTaskAsync(package, file).Wait();
                    }
                    // msiexec /i installs the package with basic UI (/qb). Process.Start does not
                    // wait, so the in-progress flag clears as soon as the installer is launched.
                    Process.Start("msiexec", string.Format("/i \"{0}\" /qb", file));
                }
                catch (Exception e)
                {
                    LoggerService.LogError("Update failed", e);
                    if (UpdateErrorOccurred != null)
                        UpdateErrorOccurred();
                }
                finally
                {
                    IsUpdateInProgress = false;
                }
            });
        }
    }
}
