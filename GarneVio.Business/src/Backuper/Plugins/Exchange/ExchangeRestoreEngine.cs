/*
 * Restores one Exchange storage group from a downloaded store description XML, which names the log
 * files and database files to bring back into the local Exchange restore directory. Logs are
 * matched against the server's log folder listing and restored through the plugin strategy. Names
 * already restored for another store, tracked in the memento's global list, are skipped. Logs
 * missing on the server become warnings and downgrade a successful state to Completed. A database
 * entry is restored only when its server file name has a database extension and the chosen
 * version's name contains that name. The XML file is deleted afterwards, including when loading or
 * restoring throws.
 */
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.RestoreTask;
using GarneVio.Client.Shared.IO;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Interfaces;
using GarneVio.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarneVio.Business.Backuper.Plugins.Exchange
{
    internal class ExchangeRestoreEngine
    {
        private PluginBackupStrategy pluginBackupStrategy;

        private INotifier subject;

        private BackupProcessState processState;

        public ExchangeRestoreEngine(PluginBackupStrategy strategy)
        {
            subject = BackupService.Instance.Subject;
            processState = BackupService.Instance.ProcessState;
            pluginBackupStrategy = strategy;
        }

        /// <summary>
        /// Restore work runs only when CheckProcessCanceled returns true; otherwise the store file
        /// is simply deleted.
        /// </summary>
        public void UnzipAndRestore(ClientExchangeStore store, RestoreMemento information, RestoreTask.RestoreTask restoreTask)
        {
            CustomDirectoryInfo directoryInfo;
            if (pluginBackupStrategy.CheckProcessCanceled())
            {
                // This first load only checks that the file is well-formed XML. On failure the
                // file is deleted and the exception is rethrown.
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(store.Name);
                }
                catch
                {
                    FileSystemHelper.DeleteFile(store.Name);
                    throw;
                }
                try
                {
                    directoryInfo = new CustomDirectoryInfo(information.ExchangeRestoreLocalDirectory);
                    XmlDocument storeDocument = new XmlDocument();
                    storeDocument.XmlResolver = null;
                    storeDocument.Load(store.Name);
                    XmlNodeList logNodes = storeDocument.SelectNodes("//log");
                    ArrayList logsToRestore = new ArrayList();
                    foreach (XmlNode logNode in logNodes)
                    {
                        // Each key combines the local restore directory and the log name, so a log
                        // requested by several stores in one restore is restored only once.
                        string key = directoryInfo.FullName + "\\" + logNode.InnerText;
                        if (!information.GlobalExchangeRestoreLogsList.ContainsKey(key))
                        {
                            logsToRestore.Add(logNode.InnerText);
                            information.GlobalExchangeRestoreLogsList.Add(key, null);
                        }
                    }
                    // Lists the group's server "log" folder once and restores only the files still
                    // pending. Each restored name is removed from the list, so whatever remains
                    // afterwards are logs the server did not have.
                    RemoteMap folderObject = GarneVio.Service.Communication.RetryProcessHelper.GetFolderObject(information.ExchangeStoreGroupServerPath + "log", information.ExchangeMachineName);
                    RemoteMapFile[] objFolderFiles = folderObject.objFolderFiles;
                    foreach (RemoteMapFile remoteMapFile in objFolderFiles)
                    {
                        if (!logsToRestore.Contains(remoteMapFile.fileName))
                        {
                            continue;
                        }
                        information.TotalFiles += 1L;
                        string fileName = information.ExchangeMachineName + "\\" + folderObject.Path + "\\" + remoteMapFile.fileName;
                        ServerFile serverFile = new ServerFile(fileName, remoteMapFile.fileSize_LastVersion, new FileVersion[0]);
                        pluginBackupStrategy.RestoreFile(directoryInfo, serverFile);
                        logsToRestore.Remove(remoteMapFile.fileName);
                    }
                    for (int i = 0; i < logsToRestore.Count; i++)
                    {
                        // Each missing log downgrades SuccessfullyCompleted to Completed and sends
                        // a restore warning carrying the log name.
                        if (BackupService.Instance.ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
                        {
                            processState.Status = BackuperStateStatus.Completed;
                        }
                        LoggerService.LogWarning($"Exchange server log file '{logsToRestore[i]}' could not be found on the server");
                        subject.Notify("restore-warning", logsToRestore[i]);
                    }
                    XmlNodeList databaseNodes = storeDocument.SelectNodes("//database");
                    foreach (XmlNode databaseNode in databaseNodes)
                    {
                        string databaseFileName = databaseNode.SelectSingleNode("file").InnerText;
                        string serverFileName = databaseNode.SelectSingleNode("serverfilename").InnerText;
                        // Builds machine, group path, "db" and file name, then collapses doubled
                        // backslashes. For example, M\G\ joined with \db\ and a.edb gives
                        // M\G\\db\a.edb, which becomes M\G\db\a.edb.
                        string databaseServerPath = information.ExchangeMachineName + "\\" + information.ExchangeStoreGroupServerPath + "\\db\\" + databaseFileName;
                        databaseServerPath = databaseServerPath.Replace("\\\\", "\\");
                        ServerFile databaseServerFile = new ServerFile(databaseServerPath, 0L, null);
                        List<FileVersion> versions = new List<FileVersion>(databaseServerFile.Versions);
                        // Entries whose server file name lacks a database extension are only
                        // warned about, never restored.
                        if (IsDatabaseFile(serverFileName) == false)
                        {
                            ExchangeServerFileWarning(databaseFileName);

                        }
                        else
                        {
                            FileVersion fileVersionToRestore = GetFileVersionToRestore(restoreTask, versions);
                            // The chosen version must contain the server file name; both are
                            // upper-cased, so the match ignores case. Otherwise the database is
                            // warned about instead of restored.
                            bool versionMatches = fileVersionToRestore.fullName.ToUpper().Contains(serverFileName.ToUpper());

                            if (versionMatches)
                            {
                                information.TotalFiles += 1L;
                                RestoreFileState restoreFileState = new RestoreFileState();
                                restoreFileState.FileVersion = fileVersionToRestore;
                                pluginBackupStrategy.RestoreFile(directoryInfo, databaseServerFile, restoreFileState, DateTime.MinValue);
                                information.SpecificVersion = null;
                            }
                            else
                            {
                                ExchangeServerFileWarning(databaseFileName);
                            }
                        }


                    }
                    return;
                }
                finally
                {
                    FileSystemHelper.DeleteFile(store.Name);
                }
            }
            FileSystemHelper.DeleteFile(store.Name);
        }

        /// <summary>
        /// A null or empty list throws. If the task names a version, this picks the last list entry
        /// dated strictly before that version's date, or throws "File not found" when there is
        /// none. Without a named version, it takes the last entry. Every error is logged as a
        /// warning and rethrown.
        /// </summary>
        private static FileVersion GetFileVersionToRestore(RestoreTask.RestoreTask restoreTask, IList<FileVersion> versions)
        {
            try
            {
                if (versions == null || versions.Count == 0)
                {
                    throw new ApplicationException(string.Format("Version collection is empty.", new object[0]));
                }
                FileVersion fileVersion;
                if (restoreTask.RestoreFileVersion != null)
                {
                    bool isFull = restoreTask.RestoreFileVersion.fullName.EndsWith(".src");
                    fileVersion = FindVersionBeforeDateTime(versions, restoreTask.RestoreFileVersion.dateChanged, isFull);
                    if (fileVersion == null)
                    {
                        LoggerService.LogWarning($"Failed to find proper version of file {restoreTask.RestoreFileVersion.fullName}. DateTime {restoreTask.RestoreFileVersion.dateChanged}");
                        throw new ApplicationException("File not found");
                    }
                }
                else
                {
                    fileVersion = versions[versions.Count - 1];
                }
                return fileVersion;
            }
            catch (Exception ex)
            {
                LoggerService.LogWarning(ex.Message, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the last version, in list order, dated strictly before dateTime, or null if none
        /// is. For example, versions dated day 1, 3 and 5 with a cutoff of day 4 give the day 3
        /// version. A version dated exactly at the cutoff is excluded.
        /// </summary>
        private static FileVersion FindVersionBeforeDateTime(IList<FileVersion> versions, DateTime dateTime, bool isFull)
        {
            FileVersion result = null;
            foreach (FileVersion version in versions)
            {
                if (version.dateChanged < dateTime)
                {
                    result = version;
                }
            }
            return result;
        }
        private void ExchangeServerFileWarning(string filename)
        {
            LoggerService.LogWarning($"Exchange server file '{filename}' could not be found on the server");
            subject.Notify("restore-warning", filename);
        }

        /// <summary>
        /// True when the name ends with any of the three extensions, ignoring case. No dot is
        /// required, so a name such as "abcedb" also matches.
        /// </summary>
        private bool IsDatabaseFile(string serverFileName)
        {
            string[] databaseExtensions = new string[3]
            {
                "edb",
                "stm",
                "serialized"
            };
            bool isDatabaseFile = false;
            foreach (string extension in databaseExtensions)
            {
                isDatabaseFile = (isDatabaseFile || serverFileName.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase));
            }
            return isDatabaseFile;
        }
    }
}
