/*
 * Downloads, unpacks and silently installs the backup client MSI, choosing 64- or 32-bit file
 * names by OS bitness. Install returns early if the registry reports the client as installed;
 * otherwise InstallInnerLogic runs the steps in order. It derives the package URI from the update
 * package URI, confirms the remote file with a HEAD request, and reuses a temp zip whose size
 * matches the remote one or downloads it again. It then extracts the zip, runs msiexec with a
 * feature list and escaped credentials, and deletes the MSI, the zip and the extraction folder.
 * Messages go to three log sinks, and failures are logged and rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using GarneVio.Service.Business.BaasConversion;
using Xceed.Compression;
using Xceed.FileSystem;
using GarneVio.Client.Shared.Helpers;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.HyperV;
using GarneVio.Service.Communication;
using Xceed.Zip;

namespace GarneVio.Service.Business.BaasConversion
{
    public static class ZenbevelInstaller
    {
        /// <summary>
        /// The suffixes are not symmetric: the 64-bit zip and the 32-bit MSI carry none, so each
        /// pairing is fixed by the two properties below.
        /// </summary>
        private const string ZenbevelInstallerFileName64 = "BackupClient.zip";
        private const string ZenbevelInstallerFileName32 = "BackupClient32.zip";
        private const string MsiFileName64 = "BackupClient64.msi";
        private const string MsiFileName32 = "BackupClient.msi";
        /// <summary>
        /// Assigned to both zip and compression licensers in UnZipTo before any archive object is
        /// created.
        /// </summary>
        private const string XceedLicenseKey = "<XCEED_LICENSE_KEY>";


        /// <summary>
        /// Evaluated on each read. The result names the remote file, the local temp file and,
        /// through its stem, the extraction folder.
        /// </summary>
        private static string ZenbevelInstallerFileName
        {
            get
            {
                if (Win32Helper.IsWin64)
                {
                    return ZenbevelInstallerFileName64;
                }

                return ZenbevelInstallerFileName32;
            }
        }

        /// <summary>
        /// Name of the MSI expected inside the extracted folder.
        /// </summary>
        private static string MsiFileName
        {
            get
            {
                if (Win32Helper.IsWin64)
                {
                    return MsiFileName64;
                }

                return MsiFileName32;
            }
        }

        /// <summary>
        /// Any exception is logged with its message and stack trace, then rethrown with throw; so
        /// the caller sees the original failure and stack.
        /// </summary>
        public static void Install(string borisUri, string login, string password)
        {
            try
            {
                LoggerService.LogInformation("Installing ABR client");
                RetryProcessHelper.LogMessage("Installing ABR client");
                Singleton<AlnotroLogging>.Instance.LogInfo("Installing ABR client");
                // Makes repeated calls cheap: nothing is downloaded or run once the registry
                // reports the client.
                if (RegistryHelper.IsZenbevelInstalled())
                {
                    RetryProcessHelper.LogMessage("Skipping installation. Client is already installed.");
                    Singleton<AlnotroLogging>.Instance.LogInfo("Skipping installation. Client is already installed.");
                    LoggerService.LogInformation("Skipping installation. Client is already installed.");
                    return;
                }

                RetryProcessHelper.LogMessage("InstallInnerLogic");
                Singleton<AlnotroLogging>.Instance.LogInfo("InstallInnerLogic");
                InstallInnerLogic(borisUri, login, password);
                RetryProcessHelper.LogMessage("End InstallInnerLogic");
                Singleton<AlnotroLogging>.Instance.LogInfo("End InstallInnerLogic");
            }
            catch (Exception ex)
            {
                RetryProcessHelper.LogMessage("Exception in zenbevel client installation");
                Singleton<AlnotroLogging>.Instance.LogInfo("Exception in zenbevel client installation");
                Singleton<AlnotroLogging>.Instance.LogInfo(ex.Message);
                Singleton<AlnotroLogging>.Instance.LogInfo(ex.StackTrace);

                LoggerService.LogError("Failed to install component", ex);
                throw;
            }
        }

        private static void InstallInnerLogic(string borisUri, string login, string password)
        {
            var updatePackageUri = SoftwareUpdater.GetUpdatePackageUri();
            RetryProcessHelper.LogMessage("updateUrlPackage: " + updatePackageUri);
            RetryProcessHelper.LogMessage("Package file name: " + ZenbevelInstallerFileName);
            // For example, "a/b/setup.zip" becomes "a/b/BackupClient.zip" on 64-bit Windows.
            var zenbevelInstallerUri = GetZenbevelInstallerUri(updatePackageUri, ZenbevelInstallerFileName);
            RetryProcessHelper.LogMessage("Zenbevel installer uri " + zenbevelInstallerUri);
            // A HEAD failure, a missing size and a zero size all make RemoteFileExists false, so
            // they all stop here with this one message.
            if (!RemoteFileExists(zenbevelInstallerUri))
            {
                throw new ApplicationException(string.Format("Remote file {0} does not exist", zenbevelInstallerUri));
            }
            

            RetryProcessHelper.LogMessage("zenbevelInstallerUri: " + zenbevelInstallerUri);
            // The temp path is the same on every run, so a complete download left by an earlier
            // run can be reused.
            var tempPath = Path.Combine(ServiceSettingsEngine.Instance.Settings.TempDirectory, ZenbevelInstallerFileName);
            RetryProcessHelper.LogMessage("Temp path: " + tempPath);
            Singleton<AlnotroLogging>.Instance.LogInfo("Temp path: " + tempPath);

            var logMessage = string.Format("Update URL {0} \nUpdateUrlPackage {1} \nInstaller URI {2} \nTemp path {3} \n", updatePackageUri, updatePackageUri, ZenbevelInstallerFileName, tempPath);
            LoggerService.LogInformation(logMessage);
            Singleton<AlnotroLogging>.Instance.LogInfo(logMessage);

            // Length equality is the only check, so a different file of the same size would be
            // reused.
            if (IsInstallationPackageValid(tempPath, zenbevelInstallerUri))
            {
                RetryProcessHelper.LogMessage("File already downloaded starting installation");
                Singleton<AlnotroLogging>.Instance.LogInfo("File already downloaded starting installation");
            }
            else
            {
                // A partial or stale zip is removed before the fresh download.
                if (File.Exists(tempPath))
                {
                    RetryProcessHelper.LogMessage("Deleting file " + tempPath);
                    Singleton<AlnotroLogging>.Instance.LogInfo("Deleting file " + tempPath);
                    File.Delete(tempPath);
                }
                RetryProcessHelper.LogMessage("Downloading file: " + zenbevelInstallerUri);
                Singleton<AlnotroLogging>.Instance.LogInfo("Downloading file: " + zenbevelInstallerUri);
                RetryProcessHelper.LogMessage("tempPath: " + tempPath);
                Singleton<AlnotroLogging>.Instance.LogInfo("tempPath: " + tempPath);
                new FileDownloader(zenbevelInstallerUri, tempPath).Download();
            }

            // Takes the text before the first dot, e.g. "BackupClient32.zip" gives a folder named
            // "BackupClient32".
            var destination = Path.Combine(ServiceSettingsEngine.Instance.Settings.TempDirectory, ZenbevelInstallerFileName.Split('.')[0]);
            RetryProcessHelper.LogMessage("Temp client folder: " + destination);
            Singleton<AlnotroLogging>.Instance.LogInfo("Temp client folder: " + destination);
            UnZipTo(tempPath, destination);
            // tempPath now points at the extracted MSI rather than the zip.
            tempPath = Path.Combine(destination, MsiFileName);
            RetryProcessHelper.LogMessage("Temp path " + tempPath);
            Singleton<AlnotroLogging>.Instance.LogInfo("Temp path " + tempPath);
            var exitCode = RunSilentModeInstallation(tempPath, borisUri, login, password);

            // 3010 is the Windows Installer code for success with a reboot required. Because
            // REBOOT=ReallySuppress stops the restart, it is only logged and treated as success.
            if (exitCode == 3010)
            {
                LoggerService.LogInformation("Computer reboot is required");
                Singleton<AlnotroLogging>.Instance.LogInfo("Computer reboot is required");
            }
            else if (exitCode != 0)
            {
                // Any other non-zero code throws before cleanup, so the zip stays in the temp
                // folder and a later run can reuse it.
                throw new ApplicationException("There were some errors installing soft. Check event viewer: " + exitCode);
            }

            RetryProcessHelper.LogMessage("Delete temp file: " + tempPath);
            Singleton<AlnotroLogging>.Instance.LogInfo("Delete temp file: " + tempPath);

            File.Delete(tempPath);
            var zipFileName = Path.Combine(ServiceSettingsEngine.Instance.Settings.TempDirectory, ZenbevelInstallerFileName);
            RetryProcessHelper.LogMessage("Deleting zip filename: " + zipFileName);
            Singleton<AlnotroLogging>.Instance.LogInfo("Deleting zip filename: " + zipFileName);
            File.Delete(zipFileName);
            RetryProcessHelper.LogMessage("Deleting folder");
            Singleton<AlnotroLogging>.Instance.LogInfo("Deleting folder");
            // The recursive delete also removes the msiexec log, which was written beside the MSI
            // in this folder.
            Directory.Delete(destination, true);
        }

        /// <summary>
        /// True only when the local file exists and its length equals the remote Content-Length.
        /// Network errors from GetFileSize propagate rather than giving false.
        /// </summary>
        private static bool IsInstallationPackageValid(string tempPath, string fileUri)
        {
            RetryProcessHelper.LogMessage("IsInstallationPackageValid ");
            Singleton<AlnotroLogging>.Instance.LogInfo("IsInstallationPackageValid ");
            RetryProcessHelper.LogMessage("tempPath " + tempPath);
            Singleton<AlnotroLogging>.Instance.LogInfo("tempPath " + tempPath);
            RetryProcessHelper.LogMessage("fileUri " + fileUri);
            Singleton<AlnotroLogging>.Instance.LogInfo("fileUri " + fileUri);
            var success = false;
            if (File.Exists(tempPath))
            {
                var remoteFileSize = GetFileSize(fileUri);
                var localFileSize = new FileInfo(tempPath).Length;

                RetryProcessHelper.LogMessage("Remote file size " + remoteFileSize);
                Singleton<AlnotroLogging>.Instance.LogInfo("Remote file size " + remoteFileSize);
                RetryProcessHelper.LogMessage("Local file size " + localFileSize);
                Singleton<AlnotroLogging>.Instance.LogInfo("Local file size " + localFileSize);
                

                if (localFileSize == remoteFileSize)
                {
                    success = true;
                }
            }

            RetryProcessHelper.LogMessage("Result " + success);
            return success;
        }

        /// <summary>
        /// Sends a HEAD request to read the size without downloading the body. It throws on an
        /// empty URI or on a missing or non-numeric Content-Length, and errors from GetResponse
        /// propagate.
        /// </summary>
        public static long GetFileSize(string fileUri)
        {
            if (String.IsNullOrEmpty(fileUri))
            {
                throw new ApplicationException("fileUri is null or empty");
            }

            var req = WebRequest.Create(fileUri);
            req.Method = "HEAD";
            using (var resp = req.GetResponse())
            {
                long contentLength;
                if (!long.TryParse(resp.Headers.Get("Content-Length"), out contentLength))
                {
                    throw new ApplicationException(string.Format("Failed to retrieve {0} file size", fileUri));
                }
                return contentLength;
            }
        }

        /// <summary>
        /// Every exception is caught and logged as a warning, so this returns false instead of
        /// throwing. A zero size is turned into an exception on purpose so that it lands in the
        /// same false path.
        /// </summary>
        public static bool RemoteFileExists(string fileUri)
        {
            var exist = false;
            try
            {
                var remoteSize = GetFileSize(fileUri);
                if (remoteSize == 0)
                {
                    throw new ApplicationException("Remote file size is zero: " + fileUri);
                }
                exist = true;
            }
            catch (Exception ex)
            {
                LoggerService.LogWarning(String.Format("Failed to check if files exists {0}", fileUri), ex);
            }
            return exist;
        }

        private static int RunSilentModeInstallation(string zenbevelInstallerFilePath, string borisUri,
            string login, string password)
        {
            var proc = new Process
            {
                StartInfo = { UseShellExecute = false, RedirectStandardOutput = true, FileName = "msiexec" }
            };
            // For an MSI at "X.msi" the log goes to "X.msilog" in the same folder.
            var logFileName = zenbevelInstallerFilePath + "log";
            // Three base features are always installed; the checks below append optional ones,
            // e.g. with Hyper-V present the list ends in ",HyperVAgent".
            var addLocal = "TrayMonitor,MmsMspComponents,BackupAndRecoveryAgent";
            if (IsHyperVInstalled())
            {
                addLocal += ",HyperVAgent";
            }
            if (ZenbevelTaskConversion.UserHasSqlTasks())
            {
                addLocal += ",ArsAgentFeature";
            }
            if (ZenbevelTaskConversion.UserHasExchangeTasks())
            {
                addLocal += ",ArxAgentFeature";
            }

            // /i installs the package, /qb shows a basic progress UI and /l*v writes a verbose
            // log. Each property value is wrapped in double quotes, which is why the values are
            // escaped first.
            var argumentsFormat = "/i \"{0}\" /qb /l*v \"{1}\" REBOOT=ReallySuppress " +
                                  "ENABLE_COMMON_ERRORS=\"1\" ADDLOCAL=\"{2}\" ALLUSERS=2 CREATE_NEW_ACCOUNT=\"1\" " +
                                  "ACEP_AGREEMENT=\"0\" RAIN_ADDRESS=\"{3}\" " +
                                  "LOGIN_FOR_RAIN=\"{4}\" PASSWORD_FOR_RAIN=\"{5}\"" +
                                  " MMS_MUST_BE_REGISTERED=1";
            var escapedUri = EscapeMsiPropertyValue(borisUri);
            var escapedLogin = EscapeMsiPropertyValue(login);
            // The same format is filled twice: the real arguments carry the password and the
            // logged copy carries "******" in its place, so the password does not reach the logs.
            var arguments = string.Format(argumentsFormat, zenbevelInstallerFilePath, logFileName, addLocal, escapedUri, escapedLogin, EscapeMsiPropertyValue(password));
            var maskedArguments = string.Format(argumentsFormat, zenbevelInstallerFilePath, logFileName, addLocal, escapedUri, escapedLogin, "******");
            LoggerService.LogInformation("Run: " + maskedArguments);
            RetryProcessHelper.LogMessage("Run: " + maskedArguments);
            Singleton<AlnotroLogging>.Instance.LogInfo("Run: " + maskedArguments);
            using (proc)
            {
                proc.StartInfo.Arguments = arguments;
                proc.Start();
                // Blocks with no timeout until msiexec exits, so Install cannot return while the
                // installer is still running.
                proc.WaitForExit();
                RetryProcessHelper.LogMessage("Exit code: " + proc.ExitCode);
                return proc.ExitCode;
            }
        }

        /// <summary>
        /// Doubles embedded quotes so a value stays one quoted MSI property, e.g. a"b becomes a""b.
        /// Null stays null, which string.Format renders as empty text.
        /// </summary>
        private static string EscapeMsiPropertyValue(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        private static bool IsHyperVInstalled()
        {
            var res = false;
            try
            {
                // Any exception from the role check counts as Hyper-V not installed, so the
                // feature is simply left out.
                res = HyperVPlugin.IsHyperVRoleInstalled();
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Splits on '/', drops the last segment and appends the file name. Split always returns at
        /// least one item for a non-null string, so the last segment is always dropped; a URI with
        /// no slash yields just the file name.
        /// </summary>
        private static string GetZenbevelInstallerUri(string updatePackageUri, string packageFilename)
        {
            var items = updatePackageUri.Split('/').ToList();
            if (items.Count > 0)
            {
                items.RemoveAt(items.Count - 1);
            }
            items.Add(packageFilename);
            return String.Join("/", items);
        }

        private static void UnZipTo(string updateZipFileName, string targetFolder)
        {
            // The licensers are set before the disk file and archive objects are created from
            // them.
            Xceed.Zip.Licenser.LicenseKey = XceedLicenseKey;
            Xceed.Compression.Licenser.LicenseKey = XceedLicenseKey;
            var fileStorage = new DiskFile(updateZipFileName);
            var archive = new ZipArchive(fileStorage)
            {
                DefaultCompressionLevel = CompressionLevel.Normal,
                DefaultCompressionMethod = CompressionMethod.Deflated
            };
            var events = new ZipEvents();
            var extractFolder = new DiskFolder(targetFolder);
            // Extracts the archive's contents into targetFolder, which is where InstallInnerLogic
            // then looks for the MSI.
            archive.CopyFilesTo(events, "decompressing", extractFolder, true, true);
        }
    }
}
