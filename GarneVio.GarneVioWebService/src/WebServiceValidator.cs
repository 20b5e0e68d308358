using System;
using System.Net;

namespace GarneVio.GarneVioWebService
{
    public enum ValidateServerStatus
    {
        NotAvaliable,
        Avaliable,
        OldServerAvaliable
    }

    /// <summary>
    /// Checks a backup server address before registration: the web service must answer with a
    /// version of 4.0 or later; an older version, or an answer only at the old address, marks an
    /// old server.
    /// </summary>
    public static class WebServiceValidator
    {
        private static readonly Version MinimumVersion = new Version(4, 0);

        public static ValidateServerStatus ValidateServerUrl(string url, string oldUrl)
        {
            var version = GetVersion(url);
            if (version != null)
                return version >= MinimumVersion ? ValidateServerStatus.Avaliable : ValidateServerStatus.OldServerAvaliable;
            try
            {
                using (WebRequest.Create(oldUrl).GetResponse())
                    return ValidateServerStatus.OldServerAvaliable;
            }
            catch (Exception)
            {
                return ValidateServerStatus.NotAvaliable;
            }
        }

        public static bool ValidateServerVersion(string url)
        {
            var version = GetVersion(url);
            return version != null && version >= MinimumVersion;
        }

        private static Version GetVersion(string url)
        {
            try
            {
                using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(url, "Installer", "<installer-password>"))
                    return new Version(client.GetWebserviceVersion());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
