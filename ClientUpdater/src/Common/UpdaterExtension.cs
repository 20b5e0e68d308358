/*
 * Decides whether the backup web service named in the service settings file can be used by the
 * updater. Run goes through IsWcfServer, which gets the service address from GetServiceName and
 * accepts it at once if it ends in the WCF service file name. Any other address is sent to
 * IsNotCompatible, which asks the server for its version. A failed version query counts as not
 * compatible, so an unreachable server makes Run return false. Errors while reading the settings
 * file are not caught here and reach the caller of Run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace ClientUpdater.Common
{
    public static class UpdaterExtension
    {
        // Accept only certificates that pass the standard validation.
        private static RemoteCertificateValidationCallback myRemoteCertificateValidationCallback =
            new RemoteCertificateValidationCallback((sender, certificate, chain, errors) => errors == SslPolicyErrors.None);


        /// <summary>
        /// The result comes only from IsWcfServer: true for the WCF endpoint address, or for a
        /// server that reports a version above 5.0.2.
        /// </summary>
        public static bool Run(string language, bool isClientRunning, Action<string> action)
        {
            return IsWcfServer();
        }

        /// <summary>
        /// Posts an empty body to url + "/GetWebserviceVersion" and parses the text of the reply's
        /// root element as a version. Returns true for a version up to and including 5.0.2, and for
        /// any exception from the request, the XML or the version parsing. Returns false for a
        /// newer version, and also when the document has no root element.
        /// </summary>
        public static bool IsNotCompatible(string url)
        {
            bool result = false;
            try
            {
                string urlWebserviceVersion = string.Format("{0}/GetWebserviceVersion", url);
                // Create a request using a URL that can receive a post.    
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlWebserviceVersion);
                // Set the Method property of the request to POST. 
                request.Method = "POST";
                // Set content length for the request.
                request.ContentLength = 0;
                // The ServicePointManager callback is process-wide, so it applies to every later
                // HTTPS request in the process and not only this one. It has to be set before
                // GetResponse so the TLS handshake uses it.
                ServicePointManager.ServerCertificateValidationCallback = myRemoteCertificateValidationCallback;
                // Get the to the request.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                try
                {
                    // Display the content.                
                    XmlDocument xmlDocument = new XmlDocument();
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        xmlDocument.LoadXml(reader.ReadToEnd());
                    XmlNode xmlNode = xmlDocument.DocumentElement;
                    if (xmlNode != null)
                    {
                        // Example: a root text of "5.0.2" gives true and "5.1" gives false. Text
                        // such as "abc" makes the Version constructor throw, and the outer catch
                        // then returns true.
                        Version version = new Version(xmlNode.InnerText);
                        result = version <= new Version(5, 0, 2);
                    }
                }
                finally
                {
                    // Closing in finally frees the connection even when parsing throws. The outer
                    // catch still turns that exception into true.
                    response.Close();
                }
            }
            catch (Exception)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Prefers the text of Settings/webref and falls back to the WebReference attribute of
        /// Settings/Users/Account. It throws NullReferenceException when neither node exists or the
        /// attribute is missing, and errors from XmlDocument.Load also propagate.
        /// </summary>
        private static string GetServiceName(string serviceSettingsFilePath)
        {
            string serviceNameIIS = "GarneVio/Settings/webref";
            string serviceName = "GarneVio/Settings/Users/Account";
            string serviceValue = string.Empty;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(serviceSettingsFilePath);
            XmlNode node = xmlDoc.SelectSingleNode(serviceNameIIS);
            if (node == null)
            {
                node = xmlDoc.SelectSingleNode(serviceName);
                if (node == null)
                    throw new NullReferenceException(string.Format("Cannot find node with service name {0} or {1}", serviceNameIIS, serviceName));
                if (node.Attributes == null)
                    throw new NullReferenceException(string.Format("Cannot find node with service name {0}", serviceName));
                XmlNode namedItem = node.Attributes.GetNamedItem("WebReference");
                if (namedItem == null)
                    throw new NullReferenceException(string.Format("Cannot find node with service name {0}", serviceName));
                serviceValue = namedItem.Value;
            }
            else
                serviceValue = node.InnerText;

            return serviceValue;
        }

        private static bool IsWcfServer()
        {
            string serviceSettingsFilePath = new LocationHelper().ServiceSettingsFilePath;
            string serviceName = GetServiceName(serviceSettingsFilePath);
            // An address that ends in BackupService.svc is accepted with no network call. Only
            // other addresses cause a request to the server.
            bool isWcfServer = serviceName.EndsWith("BackupService.svc");
            if (!isWcfServer)
                isWcfServer = !UpdaterExtension.IsNotCompatible(serviceName);
            return isWcfServer;
        }
    }
}
