/*
 * Builds the relative paths under which backed-up items are stored on the server, and picks the
 * local restore folder. File and folder paths go through VssNameCorrector.GetFriendlyName, and the
 * drive colon is turned into a "_Root" segment. Plugin paths are rebuilt from the directory
 * segments that follow a "Plugins" folder. Exchange VSS paths combine the computer name, the
 * current store name and a subfolder chosen by file extension. QueryRestoreRoot is the only member
 * that talks to the user, through dialogs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Plugins.ExchangeVss;
using GarneVio.Business.Backuper.Service;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Plugins.MAPI;
using GarneVio.Resources;
namespace GarneVio.Business.Backuper
{
    public static class BackupPathController
    {
        /// <summary>
        /// Stores a file under its directory rather than its own name, because GetFileServerPath
        /// drops the file name.
        /// </summary>
        public static string GetServerPath(CustomFileInfo info)
        {
            return GetFileServerPath(info.FullName);
        }

        public static string GetFileServerPath(string path)
        {
            // Only the directory part is kept: "C:\Data\a.txt" yields "C:\Data", which the replace
            // below turns into "C_Root\Data" when the friendly name leaves it unchanged.
            string directory = Path.GetDirectoryName(path);
            return VssNameCorrector.GetFriendlyName(directory).Replace(":\\", "_Root\\");
        }

        public static string GetFolderServerPath(string path)
        {
            // Unlike GetFileServerPath, the whole path is kept, so a folder maps to its own name,
            // e.g. "C:\Data" to "C_Root\Data" under the same condition.
            return VssNameCorrector.GetFriendlyName(path).Replace(":\\", "_Root\\");
        }

        public static string GetPluginMAPIServerPath(CustomFileInfo info)
        {

            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { info }, Thread.CurrentThread.Name);

            // Strips the file name to get its folder. When FullName ends with Name, only that
            // suffix is cut, so "T:\tmp\Inbox\m.msg" gives "T:\tmp\Inbox\" with the trailing
            // separator kept. Otherwise every occurrence of Name is removed from FullName.
            string pathDirectory = info.FullName.EndsWith(info.Name) ? info.FullName.Substring(0, info.FullName.Length - info.Name.Length) : info.FullName.Replace(info.Name, "");

            // The temp directory is passed along with the folder so MAPIHelper can derive the
            // server path from where the folder sits under it.
            return MAPIHelper.GetPathForServer(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectoryPath, pathDirectory);
        }

        /// <summary>
        /// Gets the exchange file target folder.
        /// </summary>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns></returns>
        public static string GetExchangeFileTargetFolder(string fileExtension)
        {
            string filePath = string.Empty;

            // The switch is case-sensitive, so ".EDB" or any unlisted extension falls through to
            // an empty string, which leaves the base path unchanged in
            // GetPluginVssExchangeServerPath.
            switch(fileExtension)
            {
                case ".xml":
                case ".chk":
                case ".edb":
                    filePath = "\\db";
                    break;
                case ".log":
                    filePath = "\\log";
                    break;
            }

            return filePath;
        }

        /// <summary>
        /// Gets the plugin VSS exchange server path.
        /// </summary>
        /// <value>The plugin VSS exchange server path.</value>
        public static string PluginVssExchangeServerPath
        {
            get
            {
                // Produces "MSExchange\<computer name>\<current store name>". The store name is
                // read on every call, so the result follows whichever store the Exchange plugin is
                // currently processing.
                return string.Format("{0}\\{1}\\{2}",
                    "MSExchange",
                    BackupService.Instance.ComputerName,
                    ExchangeVssBackupPlugin.CurrentExchangeStoreName);
            }
        }

        /// <summary>
        /// Gets the plugin VSS exchange server path.
        /// </summary>
        /// <param name="info">The file info.</param>
        /// <returns></returns>
        public static string GetPluginVssExchangeServerPath(CustomFileInfo info)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { info }, Thread.CurrentThread.Name);

            // Appends "\db" or "\log" by extension, so database, checkpoint and XML files land
            // apart from transaction logs under the store path.
            return PluginVssExchangeServerPath + GetExchangeFileTargetFolder(info.Extension);
        }

        /// <summary>
        /// Gets the plugin server path.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="plugin">The plugin.</param>
        /// <returns></returns>
        public static string GetPluginServerPath(CustomFileInfo info, string plugin)
        {
            return GetPluginServerPath(info.FullName, plugin);
        }

        /// <summary>
        /// Gets the plugin server path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="plugin">The plugin.</param>
        /// <returns></returns>
        public static string GetPluginServerPath(string path, string plugin)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { path, plugin }, "");

            // Splits the file's directory rather than the full path, so the file name is never
            // part of the result.
            var pathArray = Path.GetDirectoryName(path).Split(Path.DirectorySeparatorChar);

            var serverPath = "";

            bool foundPlugin = false;
            // For ordinary plugins the last directory segment is left out; only "MSExchange" keeps
            // every segment.
            var j = pathArray.Length - 1;

            if (plugin.Equals("MSExchange"))
            {
                j = pathArray.Length;
            }

            for (int i = 0; i < j; i++)
            {
                // foundPlugin is tested before it is set, so the "Plugins" segment itself is never
                // appended, only what follows it. For "C:\App\Plugins\SQL\db1\x.bak" with plugin
                // "SQL", the segments are C:, App, Plugins, SQL and db1; the loop stops before
                // db1, so only "SQL" is collected. If no segment equals "Plugins", serverPath
                // stays empty.
                if (foundPlugin)
                {
                    serverPath = Win32Helper.MapPath(serverPath, pathArray[i]);
                }
                if (pathArray[i].Equals("Plugins"))
                {
                    foundPlugin = true;
                }
            }

            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { path, plugin },
                "Plugin part: " + plugin + " Temp part: " + serverPath);

            // The plugin name becomes the leading segment, so the example above gives "SQL" mapped
            // together with the collected "SQL".
            return Win32Helper.MapPath(plugin, serverPath);
        }

        /// <summary>
        /// Queries the restore root.
        /// </summary>
        /// <returns></returns>
        public static string QueryRestoreRoot()
        {
            // The default is a subfolder of the configured restore directory, named by today's
            // date in day, month, four-digit year order.
            string destinationDir = Win32Helper.MapPath(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.RestoreDirectory,
                                                        DateTime.Now.ToString("ddMMyyyy"));

            // Answering yes replaces the default with whatever folder the browse dialog returns.
            // Answering no keeps the default and tells the user which folder was chosen.
            if (
                MessageDialogs.QueryMessage(
                    ResourceStrings.GetString(
                        "SELECT_RESTORE_FOLDER_QUERY"),
                    true))
            {
                destinationDir =
                    Win32Helper.BrowseForFolder(
                        ResourceStrings.GetString(
                            "SELECT_RESTORE_FOLDER"));
            }
            else
            {
                MessageDialogs.ShowInformationMessage(
                    MessageFormat.DoFormat(
                        ResourceStrings.GetString(
                            "DEFAULT_RESTORE_FOLDER_SELECTED"),
                        destinationDir),
                    true);
            }

            return destinationDir;
        }
    }
}
