/*
 * Keeps the web service URL and call timeout in static properties and exposes the server's version
 * through a lazily filled cache on the singleton instance. InitServerService normalizes the URL
 * and clears the cached version only when the URL really changes. The Version getter fetches
 * through RetryProcessHelper and, on any failure, stores an empty version that triggers a new
 * fetch on the next read.
 */
using System;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Service.Communication
{
    public enum ChangePasswordResult
    {
        Success,
        Failed,
        WrongCurrentPassword,
        ChangedButNotLoggedIn,
        NoConnection,
        AccountLocked,
        PasswordWasChangedFileWasNotSaved
    }

    /// <summary>
    /// This singleton contains all methods for communicate with webservice.
    /// </summary>
    public class ServerService : Singleton<ServerService>
    {
        /// <summary>
        /// Address of webservice.
        /// </summary>
        private static string WebServiceUrl { get; set; }

        /// <summary>
        /// Timeout for server call
        /// </summary>
        private static int Timeout { get; set; }

        private ServerService()
        {}

        /// <summary>
        /// Sets metadeta of singleton.
        /// </summary>
        public static void InitServerService(string url, int timeout)
        {
            if (!string.IsNullOrEmpty(url))
            {
                string uriAbsoluteUri = new UriBuilder(url).Uri.AbsoluteUri;
                // Timeout is only taken when the URL changes; a repeat call with the same URL and
                // a new timeout keeps the old value.
                if (WebServiceUrl != uriAbsoluteUri)
                {
                    WebServiceUrl = uriAbsoluteUri;
                    Timeout = timeout;

                    // Clears the version cached for the old URL so the next read queries the new
                    // server.
                    Instance.version = null;
                }
            }
        }

        private Version version;

        /// <summary>
        /// Gets the webservice version.
        /// </summary>
        public Version Version
        {
            get
            {
                // An empty Version (0.0) marks an earlier failed fetch, so reading again retries
                // instead of returning the stale placeholder.
                if (version == null || version == new Version())
                {
                    try
                    {
                        string versionText = RetryProcessHelper.GetWebserviceVersion(WebServiceUrl);
                        version = new Version(versionText);
                    }
                    catch (Exception exception)
                    {
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], exception);

                        // Also reached when the service replies with text Version cannot parse;
                        // the fatal report is written on every failed read.
                        version = new Version();
                    }
                }

                return version;
            }
        }


        /// <summary>
        /// Updates the server version.
        /// </summary>
        /// <returns>The updated version.</returns>
        public Version UpdateServerVersion()
        {
            // Forces a fresh fetch even when a valid version is cached, and returns 0.0 if that
            // fetch fails.
            version = null;
            return Version;
        }
    }
}
