/*
 * Finds and installs the newest client update. GetMaxAvailableUpdater reads the update feed
 * address from the service settings file and loads the feed XML. It turns each Update node into an
 * UpdaterSettings, marks the entries whose framework need the installed .NET framework meets, and
 * returns the highest available version. StartUpdateProcess then downloads that package into a
 * temporary folder owned by this instance, extracts it there with Xceed Zip, deletes the zip and
 * launches the extracted updater. Most steps log failures to the event log rather than throw, so a
 * failed update shows up as a null result or as no launch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using GarneVio.Updater.Shared;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Zip;

namespace ClientUpdater.Common
{
    public sealed class UpdaterHandler
    {
        /// <summary>
        /// Name of file which will be saved locally
        /// </summary>
        private const string UpdateFileName = "update.zip";

        /// <summary>
        /// Event will be set when update zip file download is completed.
        /// </summary>
        private ManualResetEvent downloadCompletedEvent;

        /// <summary>
        /// Temporary directory for the update files
        /// </summary>
        private string tempDirectory = string.Empty;

        public UpdaterHandler(LocationHelper locationHelper)
        {
            if (locationHelper == null)
                throw new ArgumentNullException("locationHelper");

            LocationHelper = locationHelper;
        }

        private LocationHelper LocationHelper { get; set; }

        /// <summary>
        /// Builds the folder name lazily from the user temp path plus the hash of the current time,
        /// then keeps it for this instance. Setting it to empty, as UnZipTo does on failure, makes
        /// the next read build a new name. The folder itself is created only by StartUpdateProcess.
        /// </summary>
        private string TempDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(tempDirectory))
                    tempDirectory = Path.Combine(Path.GetTempPath(), "OnlineBackupClient.Update." + DateTime.Now.ToBinary().GetHashCode());
                return tempDirectory;
            }
            set { tempDirectory = value; }
        }

        /// <summary>
        /// Returns null when the feed cannot be loaded or no entry is available. Exceptions from
        /// reading the settings file for the feed address are not caught and reach the caller.
        /// </summary>
        public UpdaterSettings GetMaxAvailableUpdater()
        {
            string updateXmlUrl = GetUpdaterXmlUri();
            return GetAvailableMaxVersion(updateXmlUrl);
        }

        private string GetUpdaterXmlUri()
        {
            Report.WriteLine("Getting updater xml URI");
            string serviceSettingsXmlPath = LocationHelper.ServiceSettingsFilePath;
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(serviceSettingsXmlPath);
            // The //UpdateURL XPath matches the first UpdateURL element at any depth, so the
            // element's position in the settings file does not matter.
            XmlNode xmlNode = xmlDocument.SelectSingleNode("//UpdateURL");
            if (xmlNode == null)
                throw new ApplicationException("Failed to retrieve updater xml URI");
            return xmlNode.InnerText;
        }

        /// <summary>
        /// Scans the list once and keeps the available entry with the highest AvailableVersion.
        /// Only a strictly greater version replaces the current one, so among equal versions the
        /// earlier entry wins. Example: 2.1 against 2.10 picks 2.10, because Version compares
        /// numbers, not text. Returns null for an empty list or when no entry is available. An
        /// unparsable version throws, and the calling overload turns that into null.
        /// </summary>
        private UpdaterSettings GetAvailableMaxVersion(IEnumerable<UpdaterSettings> updates)
        {
            UpdaterSettings availableMaxVersion = null;
            foreach (UpdaterSettings update in updates)
            {
                if (update.IsAvalable)
                {
                    if (availableMaxVersion == null || new Version(update.AvailableVersion) > new Version(availableMaxVersion.AvailableVersion))
                        availableMaxVersion = update;
                }
            }
            return availableMaxVersion;
        }

        /// <summary>
        /// Each Update node is converted on its own. A node that fails to deserialize, or whose
        /// Framework cannot be parsed, is logged and skipped, so one bad entry does not drop the
        /// others.
        /// </summary>
        private IEnumerable<UpdaterSettings> GetUpdates(XmlDocument xmlDocument)
        {
            List<UpdaterSettings> updates = new List<UpdaterSettings>();
            try
            {
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes("VersionConfig/Updates/Update");
                if (xmlNodeList != null)
                {
                    int id = 0;
                    foreach (XmlNode xmlNode in xmlNodeList)
                    {
                        try
                        {
                            UpdaterSettings updaterAttributes = XmlHelper.ConvertNode<UpdaterSettings>(xmlNode);
                            // Example: when CurrentDotNetFramework is 4.5, an entry needing 4.0 is
                            // available and one needing 4.8 is not.
                            updaterAttributes.IsAvalable = EnvironmentEx.CurrentDotNetFramework >= new Version(updaterAttributes.Framework);
                            // The id is incremented only after both conversion and parsing
                            // succeed, so ids stay consecutive from 0 even when a node is skipped.
                            updaterAttributes.Id = id++;
                            updates.Add(updaterAttributes);
                        }
                        catch (Exception ex)
                        {
                            LoggingHelper.WriteEventLogError(ex, "Error occurred during GetUpdates method");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, "Error occurred during GetUpdates method");
            }
            return updates;
        }

        /// <summary>
        /// XmlDocument.Load accepts a URL, so the feed is fetched over the network here. Any
        /// failure during the fetch or the selection is logged and returns null.
        /// </summary>
        private UpdaterSettings GetAvailableMaxVersion(string updateXmlUrl)
        {
            UpdaterSettings result = null;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(updateXmlUrl);
                IEnumerable<UpdaterSettings> updates = GetUpdates(xmlDocument);
                result = GetAvailableMaxVersion(updates);
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, "GetAvailableMaxVersion ended with the error");
            }
            return result;
        }

        /// <summary>
        /// The steps run in this order: create the folder, download, extract, delete the zip,
        /// launch. Nothing after the download runs when it yields no file. UnZipTo reports no
        /// failure, so the launch is tried even after a failed extraction. Every exception is
        /// logged, not rethrown.
        /// </summary>
        public void StartUpdateProcess(bool IsClientRunning, UpdaterSettings updaterSettings)
        {
            try
            {
                Directory.CreateDirectory(TempDirectory);
                string updateZipFileName = DownloadFile(updaterSettings.AppFileURL);
                
                if (!string.IsNullOrEmpty(updateZipFileName))
                {
                    UnZipTo(updateZipFileName, TempDirectory);
                    File.Delete(updateZipFileName);
                    RunClientUpdater(TempDirectory, IsClientRunning);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Removes any earlier update.zip and checks with a HEAD request that the package exists.
        /// It then starts an asynchronous download and blocks until the completion event fires,
        /// which makes the call synchronous. Returns the local path when the file exists
        /// afterwards, otherwise null. Exceptions are logged and rethrown.
        /// </summary>
        private string DownloadFile(string updatePackageUrl)
        {
            string result = null;
            Report.WriteLine("Downloading update");
            downloadCompletedEvent = new ManualResetEvent(false);
            try
            {
                string updateFileName = Path.Combine(TempDirectory, UpdateFileName);
                IOHelper.DeleteFile(updateFileName);
                if (UpdateFileExists(updatePackageUrl))
                {
                    using (WebClient client = new WebClient())
                    {
                        // The handler must be attached before DownloadFileAsync starts, or a quick
                        // completion could be missed and WaitOne would never return.
                        client.DownloadFileCompleted += (sender, e) => downloadCompletedEvent.Set();
                        client.DownloadFileAsync(new Uri(updatePackageUrl), updateFileName);
                    }
                    // DownloadFileCompleted is raised on success, error or cancellation alike, so
                    // this wait ends in each case. The File.Exists check below decides the result.
                    downloadCompletedEvent.WaitOne();
                }
                else
                {
                    Report.WriteLine("Updater does not exist: {0}", updatePackageUrl);
                }
                if (File.Exists(updateFileName))
                {
                    result = updateFileName;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, ex.Message);
                throw;
            }
            finally
            {
                // Closing and clearing the event in finally means no handle is left over between
                // calls, whether the download succeeded or threw.
                downloadCompletedEvent.Close();
                downloadCompletedEvent = null;
            }
            return result;
        }

        /// <summary>
        /// True only for HTTP 200 with a nonzero length; a missing Content-Length header (reported
        /// as -1) also counts as present. Any exception, including a 404 surfaced as a
        /// WebException, gives false.
        /// </summary>
        private bool UpdateFileExists(string updatePackageUrl)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(updatePackageUrl));
                request.Method = "HEAD";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                bool result = response.StatusCode == HttpStatusCode.OK && response.ContentLength != 0L;
                response.Close();
                return result;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies every archive entry into targetFolder, recursing into folders and replacing
        /// existing files. On failure the error is logged and TempDirectory is reset, so a later
        /// read picks a fresh folder name.
        /// </summary>
        private void UnZipTo(string updateZipFileName, string targetFolder)
        {
            Xceed.Zip.Licenser.LicenseKey = "YOUR-XCEED-ZIP-LICENSE-KEY";
            Xceed.Compression.Licenser.LicenseKey = "YOUR-XCEED-COMPRESSION-LICENSE-KEY";
            DiskFile file = new DiskFile(updateZipFileName);
            ZipArchive archive = new ZipArchive(file);
            archive.DefaultCompressionLevel = CompressionLevel.Normal;
            archive.DefaultCompressionMethod = CompressionMethod.Deflated;
            ZipEvents zipEvents = new ZipEvents();
            try
            {
                DiskFolder destinationFolder = new DiskFolder(targetFolder);
                archive.CopyFilesTo(zipEvents, "decompressing", destinationFolder, true, true, null);
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, ex.Message);
                TempDirectory = string.Empty;
            }
        }

        /// <summary>
        /// Starts Updater\ClientUpdater.exe from the extracted folder, hidden and without the
        /// shell. It passes /startclient when the client was running and returns without waiting
        /// for the process to exit. A missing executable or any other start failure is logged.
        /// </summary>
        private void RunClientUpdater(string updateDirectory, bool isClientRunning)
        {
            Report.WriteLine("Installing update");
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = Path.Combine(updateDirectory, "Updater", "ClientUpdater.exe"),
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                if (isClientRunning)
                    processStartInfo.Arguments = "/startclient";
                Process process = new Process { EnableRaisingEvents = true, StartInfo = processStartInfo };
                process.Start();
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, ex.Message);
            }
        }
    }
}
