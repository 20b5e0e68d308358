/*
 * Builds, for each Exchange store and each database in it, the list of files to upload and an XML
 * manifest naming the database files and log files. Serialize walks the stores and calls
 * PrepareExchangeLogFiles once per store to get a "logs" node and add that store's backup log
 * files to a shared upload list. For each database it then takes one of two paths. If the database
 * has files of its own, it lists them plus the serialized backup-info file. If it has none, it
 * trims the copied log list and merges in the logs recorded by the latest full backup. Each
 * database gets its own ExchangeDatabaseInformation with a separate XML document, file list and
 * size, and all of them are returned together in one ExchangeFilesInfo.
 */
using System;
using System.Collections;
using System.Xml;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Interfaces;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Plugins.Enums;
using System.IO;
using GarneVio.Logging;
using GarneVio.Common.XML;
using GarneVio.Business.Common;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.ResourceModel.Exchange;
using KnownObjects = GarneVio.KnownObjects;

namespace GarneVio.Business.Backuper.Plugins.Exchange
{
    /// <summary>
    /// Holds no state, so one instance can serialize any number of servers.
    /// </summary>
    internal class ExchangeSerializer
    {
        public ExchangeSerializer()
        {
        }

        /// <summary>
        /// Only processState is checked for null. A null exchangeserver or information fails later
        /// with a NullReferenceException. information.TotalFiles is increased as a side effect, so
        /// totals grow on every call.
        /// </summary>
        public ExchangeFilesInfo Serialize(ClientExchangeServer exchangeserver, BackupMemento information, INotifier subject,
                                           BackupProcessState processState)
        {
            if (processState == null)
            {
                throw new ArgumentNullException("processState");
            }

            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { exchangeserver, information }, "");
            ExchangeFilesInfo info = new ExchangeFilesInfo();
            ArrayList alDatabaseInfo = new ArrayList();
            ArrayList alBackupFiles = new ArrayList();

            ExchangeServerBackend exchangedb = PluginConstants.ExchServBackend;
            XmlNode newExchangeInfoNode;
            long uploadsize;
            long databaseUploadSize;
            ExchangeDatabaseInformation exchangeDatabaseInformation;
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode newRootNode = xmlDocument.CreateElement("exchange");
            XmlNode databaseNode = xmlDocument.CreateElement("databases");
            XmlNode logNode = xmlDocument.CreateElement("logs");
            ResourceFileType retResourceFileType = processState.ResourceFileType;
            if (retResourceFileType != ResourceFileType.PluginExchange)
            {
                retResourceFileType = ResourceFileType.PluginExchange;
            }

            // alBackupFiles collects the log files of every store, while each database keeps its
            // own list in backupFiles.
            foreach (ClientExchangeStoreElement storeElement in exchangeserver.ExchangeStoreElement)
            {
                uploadsize = 0;
                int filesBefore = alBackupFiles.Count;
                // uploadsize is reset and then refilled per store, so it holds only the current
                // store's log bytes.
                logNode = PrepareExchangeLogFiles(alBackupFiles, storeElement, xmlDocument, out uploadsize);
                // This node is a template holding the store's log list. It is cloned for each
                // database so that trimming or merging logs for one database does not change what
                // the next database starts from.
                XmlNode exchangeInfoNode = xmlDocument.CreateElement("exchange");
                exchangeInfoNode.AppendChild(logNode);
                // Counts only the entries this store added to the shared list. For example, 12
                // before and 15 after adds 3.
                information.TotalFiles += alBackupFiles.Count - filesBefore;
                foreach (ClientExchangeDatabaseElement exchangeDatabaseElement in storeElement.ExchangeDatabaseElement)
                {
                    newRootNode = exchangeInfoNode.Clone();
                    databaseNode = xmlDocument.CreateElement("databases");
                    ESEDatabaseBackupInfo exchangeBackupInfo = exchangeDatabaseElement.BackupDatabaseInfo;
                    exchangeDatabaseInformation = new ExchangeDatabaseInformation();
                    ArrayList backupFiles = new ArrayList();
                    databaseUploadSize = 0;
                    // A database with files takes the full-listing path. Without files only its
                    // logs are described, and the database entry comes from the latest full
                    // backup.
                    if (exchangeDatabaseElement.BackupDatabaseInfo.BackupDBFiles != null
                        && exchangeDatabaseElement.BackupDatabaseInfo.BackupDBFiles.Count > 0)
                    {
                        // The +1 counts the serialized backup-info file added after the loop. For
                        // example, 3 database files add 4.
                        information.TotalFiles += exchangeDatabaseElement.BackupDatabaseInfo.BackupDBFiles.Count + 1;
                        foreach (string filename in exchangeDatabaseElement.BackupDatabaseInfo.BackupDBFiles)
                        {
                            backupFiles.Add(PrepareExchangeBackupGenerateFileInfo(filename, ref databaseUploadSize, PluginBackupMethod.FULL));
                            newExchangeInfoNode = PrepareExchangeBackupGenerateXmlNode(filename, xmlDocument, false);
                            databaseNode.AppendChild(newExchangeInfoNode);
                        }

                        // Must run before the next step, because that step reads the length of
                        // SerializedFilename from disk.
                        exchangedb.Serialize(exchangeDatabaseElement.BackupDatabaseInfo);

                        backupFiles.Add(PrepareExchangeBackupGenerateFileInfo(exchangeDatabaseElement.BackupDatabaseInfo.SerializedFilename,
                                                                              ref databaseUploadSize,
                                                                              exchangeDatabaseElement.BackupMethod));
                        newExchangeInfoNode = PrepareExchangeBackupGenerateXmlNode(exchangeDatabaseElement.BackupDatabaseInfo.SerializedFilename, xmlDocument, false);
                        databaseNode.AppendChild(newExchangeInfoNode);
                    }
                    else
                    {
                        //we need to removed the logfiles that aren't required.
                        XmlNode logs = newRootNode.SelectSingleNode("//logs");
                        // Walks backwards because RemoveChild shifts the indexes of the later
                        // children.
                        for (int i = logs.ChildNodes.Count - 1; i > -1; i--)
                        {
                            // Drops every log that compares lower than the database's
                            // FirstLogFile, leaving only logs from that point onwards.
                            if (ExchangeServerBackend.CompareExchangeLogFileNames(logs.ChildNodes[i].InnerText, exchangeDatabaseElement.FirstLogFile) < 0)
                            {
                                logs.RemoveChild(logs.ChildNodes[i]);
                            }
                        }

                        if (exchangeDatabaseElement.FullBackupInfo != null)
                        {
                            XmlNodeList databasenodes = exchangeDatabaseElement.FullBackupInfo.GetElementsByTagName("databases");
                            if (databasenodes.Count > 0)
                            {
                                // Copies the full backup's database entries so this manifest still
                                // names the database files it depends on.
                                databaseNode.InnerXml = databasenodes[0].InnerXml;
                            }
                            else
                            {
                                string warnmessage = "There is no data about database files on server";
                                EventLogWriter.WriteWarning(warnmessage, KnownObjects.LogAction.Backup, KnownObjects.LogType.BackupProcess);
                            }

                            // A new behaviour of provisioned Exchange VSS Writer has been noticed on some configurations
                            // by which removing Exchange Logs after the backup is no longer possible, sometimes resulting
                            // in service crashing or full paths (on storage nodes) being sent to web service, resulting in errors.
                            // A conclusion was made that all Exchange logs which are deleted can be stored in incremental backups, in
                            // addition if a log is the only log which needs to be backed up, only the incremental with it
                            // should be required. This conclusion resulted in a change of log collecting code, now it is based
                            // on the latest full backup and the current log list, which means that only logs added on the server since
                            // the latest full will be sent to the server in each incremental backup.
                            XmlNodeList lognodes = exchangeDatabaseElement.FullBackupInfo.GetElementsByTagName("log");
                            foreach (XmlNode fnode in lognodes)
                            {
                                // Looks among the store's current log names for one with the same
                                // text. Only names not found there are appended to this database's
                                // copy, so the full backup's logs are kept without duplicates.
                                XmlNode inlognode = logNode.SelectSingleNode("./log [. = '" + fnode.InnerText + "']");
                                if (inlognode == null)
                                {
                                    XmlNode innewlognode = xmlDocument.CreateElement("log");
                                    innewlognode.InnerText = fnode.InnerText;
                                    logs.AppendChild(innewlognode);
                                }
                            }

                            if (lognodes.Count == 0)
                            {
                                string errmessage = "There is no data about log files on server";
                                EventLogWriter.WriteWarning(errmessage, KnownObjects.LogAction.Backup, KnownObjects.LogType.BackupProcess);
                            }
                        }
                        else
                        {
                            string message = "Can't get the latest full backup from the server. This may result in not able to restore this version.";
                            EventLogWriter.WriteWarning(message, KnownObjects.LogAction.Backup, KnownObjects.LogType.BackupProcess);
                        }
                    }
                    // Each database's manifest ends up with exactly one "databases" node, empty if
                    // neither branch filled it.
                    newRootNode.AppendChild(databaseNode);
                    CustomFileInfo file = new CustomFileInfo(exchangeDatabaseElement.BackupDatabaseInfo.SerializedFilename);
                    // Makes sure the folders for the serialized backup-info file and the zip file
                    // exist before later steps write into them.
                    if (!Directory.Exists(file.DirectoryName))
                    {
                        Directory.CreateDirectory(file.DirectoryName);
                    }

                    CustomFileInfo newFile = new CustomFileInfo(exchangeBackupInfo.ZipFileName);
                    if (!Directory.Exists(newFile.DirectoryName))
                    {
                        Directory.CreateDirectory(newFile.DirectoryName);
                    }

                    // The manifest nodes belong to xmlDocument, so their content is copied as text
                    // via InnerXml and re-parsed into the new document rather than moved.
                    exchangeDatabaseInformation.databaseXml = new PlainXmlDocument();
                    XmlNode rootNode = exchangeDatabaseInformation.databaseXml.Document.CreateElement("exchange");
                    rootNode.InnerXml = newRootNode.InnerXml;
                    exchangeDatabaseInformation.databaseXml.Document.AppendChild(rootNode);
                    // The manifest's location is taken from the full path of the zip file name,
                    // not of the serialized file.
                    exchangeDatabaseInformation.xmlFileLocation = newFile.FullName;
                    exchangeDatabaseInformation.files = backupFiles;
                    // The store's log bytes are added to every database of that store. For
                    // example, 10 MB of logs and 500 MB of database files give 510 MB.
                    exchangeDatabaseInformation.filesize = uploadsize + databaseUploadSize;
                    exchangeDatabaseInformation.method = exchangeDatabaseElement.BackupMethod;
                    alDatabaseInfo.Add(exchangeDatabaseInformation);
                }
            }

            info.files = alBackupFiles;
            info.databases = alDatabaseInfo;
            return info;
        }

        /// <summary>
        /// Adds the file's length to the caller's running total through the ref parameter and
        /// returns an entry with the full path and size.
        /// </summary>
        private ExchangeFileInformation PrepareExchangeBackupGenerateFileInfo(string filename, ref long uploadsize, PluginBackupMethod method)
        {
            CustomFileInfo file = new CustomFileInfo(filename);
            ExchangeFileInformation thisfile = new ExchangeFileInformation();
            uploadsize += file.Length;
            string tmpname = file.Name;
            thisfile.filename = file.FullName;
            thisfile.filesize = file.Length;
            thisfile.method = PluginBackupMethod.FULL; // because log files are always full and dbs can also accept full
            return thisfile;
        }

        private XmlNode PrepareExchangeBackupGenerateXmlNode(string filename, XmlDocument rootDocument, bool isLogFile)
        {
            XmlNode newnode;
            XmlNode innernode;
            CustomFileInfo file = new CustomFileInfo(filename);

            if (isLogFile)
            {
                newnode = rootDocument.CreateElement("log");
                newnode.InnerText = file.Name;
            }
            else
            {
                newnode = rootDocument.CreateElement("database");
                innernode = rootDocument.CreateElement("file");
                innernode.InnerText = file.Name;
                newnode.AppendChild(innernode);
            }

            return newnode;
        }

        /// <summary>
        /// Preapres Exchange backup logfiles.
        /// </summary>
        /// <param name="logFilesInfo">Array where log files info (for the backup log) will be stored.</param>
        /// <param name="rootDocument">XmlNode document to generate XML nodes of log files.</param>
        /// <param name="uploadsize">Var to store full size of files.</param>
        /// <param name="exchangeStoreElement">Store element whose log files are prepared.</param>
        /// <returns>XmlNode that contains log files.</returns>
        private XmlNode PrepareExchangeLogFiles(ArrayList logFilesInfo, ClientExchangeStoreElement exchangeStoreElement, XmlDocument rootDocument, out long uploadsize)
        {
            // Two separate collections are used here. LogStreams only feed the XML names, and
            // BackupLogFiles only feed the upload list and uploadsize.
            XmlNode logFilesNode = rootDocument.CreateElement("logs");
            uploadsize = 0;
            XmlNode subLogFileNode;
            foreach (string logfile in exchangeStoreElement.StoreageGroupInfo.LogStreams)
            {
                subLogFileNode = PrepareExchangeBackupGenerateXmlNode(logfile, rootDocument, true);
                logFilesNode.AppendChild(subLogFileNode);
            }

            foreach (string logfile in exchangeStoreElement.StoreageGroupInfo.BackupLogFiles)
            {
                logFilesInfo.Add(PrepareExchangeBackupGenerateFileInfo(logfile, ref uploadsize, PluginBackupMethod.FULL));
            }

            return logFilesNode;
        }
    }
}
