/*
 * Chooses between a full backup and an incremental (Patch) backup for SQL databases, system state
 * and plugin files by comparing the local file against the versions the server already holds. The
 * SQL and system state overloads build the local temp file path, make sure its directory exists,
 * and hand off to the general overload. That overload asks the server for all versions of the file
 * and decides from the store type and size of the newest one. For SQL databases, a Patch result is
 * then checked against the date of the last full backup, as seen both on the server and by the SQL
 * backend. Every server lookup is built with processState and scoped by its computer name.
 */
using System;
using System.IO;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.DomainObjects;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.SQLServer;
using GarneVio.Plugins.SystemState;
using GarneVio.Resources;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Client.Shared.Text;
using GarneVio.Logging;
using GarneVio.Service.Communication;
using GarneVio.Business.Backuper.Patching;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.KnownObjects;


namespace GarneVio.Business.Backuper.Common
{
    public class BackupMethodAdviser
    {
        /// <summary>
        /// Process context passed into every BackupHelper.FormServerFileInformation call; its
        /// ComputerName scopes each server query. It is set once in the constructor and never
        /// replaced.
        /// </summary>
        private BackupProcessState processState;

        public BackupMethodAdviser(BackupProcessState processState)
        {
            this.processState = processState;
        }

        /// <summary>
        /// Decides, simillar to AdviseOnMethod(SourceFile localFile), whether it is better
        /// to do full or differential backup for database files on account
        /// of SQL differential backups.
        /// </summary>
        /// <param name="database"></param>
        /// <returns>PluginBackupMethod.FULL or PluginBackupMethod.Patch</returns>
        public PluginBackupMethod AdviseOnMethod(ClientSQLDatabase database)
        {

            DiagnosticsService.Instance.
                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { database }, "");

            SQLServerBackend backend =
                PluginConstants.SqlServerPluginList[database.SqlServer].SqlServerBackend;

            // The backend must resolve the name to a SQLServerDatabase. Any other result,
            // including null, stops with ApplicationException before anything is created on disk.
            var sqlDatabase = backend.GetItemFromPath(database.Name) as SQLServerDatabase;
            if (sqlDatabase == null)
            {
                throw new ApplicationException(@"Sql database value can not be null");
            }
                        
            // The temp base comes from the backend. Both the content file path and the serialized
            // file path below are then formed under sqlDatabase.TempLocation.
            sqlDatabase.TempDirectoryBase = backend.TempLocation;

            // The content file is named after the database inside the temp location, and its
            // server versions drive the advice below.
            var fullFilePath = Path.Combine(sqlDatabase.TempLocation, sqlDatabase.Name);
            CustomFileInfo fromFile = new CustomFileInfo(fullFilePath);

            var fullSerializedFilePath = Path.Combine(sqlDatabase.TempLocation,
                                        SQLServerDatabase.GetDatabaseSerializedFileName(sqlDatabase.Name));

            // Creates the temp folder when missing, so the file info handed to the server lookups
            // points into an existing directory.
            if (!fromFile.Directory.Exists)
            {
                fromFile.Directory.Create();
            }

            // ForeBackupMethod lets the choice be forced: Always gives FULL and Never gives Patch.
            // Auto, or any other value, falls through to the general overload with the PluginSQL
            // type.
            switch (database.ForeBackupMethod)
            {
                case ForceFullBackupType.Always:
                    sqlDatabase.BackupMethod = PluginBackupMethod.FULL;
                    break;
                case ForceFullBackupType.Never:
                    sqlDatabase.BackupMethod = PluginBackupMethod.Patch;
                    break;
                case ForceFullBackupType.Auto:
                default:
                    sqlDatabase.BackupMethod = AdviseOnMethod(fromFile, ResourceFileType.PluginSQL);                    
                    break;
            }

            // A Patch result, whether forced by Never or advised, is kept only when the server's
            // last full backup time equals the backend's last backup time for the database. A
            // missing time on either side, or two different times, turns it into FULL and writes
            // an information log entry naming the database.
            if (sqlDatabase.BackupMethod == PluginBackupMethod.Patch)
            {
                // The server-side time comes from the newest Full, Source or Patch content
                // version. It counts only if that version's serialized companion was also found;
                // otherwise it is DateTime.MinValue.
                var serverStoredFullBackupDate = GetLastFullBackupDateTime(fromFile);
                var localDatabaseLastBackupDate = backend.GetLastBackupDateForDatabase(sqlDatabase.Name);
                // DateTime.MinValue is the "not found" value from GetLastFullBackupDateTime, and
                // the same value from the backend is treated here as "no local backup".
                if (localDatabaseLastBackupDate == DateTime.MinValue || serverStoredFullBackupDate == DateTime.MinValue)
                {
                    sqlDatabase.BackupMethod = PluginBackupMethod.FULL;
                    EventLogWriter.WriteInformation(MessageFormat.DoFormat(ResourceStrings.
                                                        GetString("NO_FULL_BACKUP_AVALIBLE"), sqlDatabase.Name),LogAction.Backup, LogType.SQLPlugin);
                }
                else if (localDatabaseLastBackupDate != serverStoredFullBackupDate)
                {
                    sqlDatabase.BackupMethod = PluginBackupMethod.FULL;
                    EventLogWriter.WriteInformation(MessageFormat.DoFormat(ResourceStrings.
                                                        GetString("INVALID_FULL_BACKUP_AVALIBLE"), sqlDatabase.Name),
                                                     LogAction.Backup, LogType.SQLPlugin);
                }
            }            

            // The method is also stored on sqlDatabase, so the database object carries the chosen
            // method along with the returned value.
            return sqlDatabase.BackupMethod;
        }

        /// <summary>
        /// Same pattern for system state: the item's zip file is the local file, its directory is
        /// created if missing, and the general overload decides with the PluginSystemstate type.
        /// Unlike SQL, no forced setting is consulted and no date check follows.
        /// </summary>
        public PluginBackupMethod AdviseOnMethod(ClientSystemstate systemstate)
        {

            DiagnosticsService.Instance.
                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { systemstate}, "");

            var systemState = PluginConstants.SystemStateBackend.GetItemFromPath(systemstate.Name) as SystemStateBackend;
            systemState.TempDirectoryBase = PluginConstants.SystemStateBackend.TempDir;

            CustomFileInfo fromFile = new CustomFileInfo(systemState.ZipFileName);
            if (!fromFile.Directory.Exists)
            {
                fromFile.Directory.Create();
            }

            PluginBackupMethod method = AdviseOnMethod(fromFile, ResourceFileType.PluginSystemstate);

            systemState.BackupMethod = method;
            return systemState.BackupMethod;
        }

        /// <summary>
        /// With no server versions the result is FULL. If the newest version is Source or Full, the
        /// result is Patch unless that version is under 1024 bytes. If the newest is Patch or Diff,
        /// the result is FULL when it is the only version, when it is empty, or when it exceeds
        /// ThresholdFullBackup percent of its base size; otherwise it is Patch. The initial Diff is
        /// returned only when versions exist but the newest has a store type no case handles.
        /// </summary>
        public PluginBackupMethod AdviseOnMethod(CustomFileInfo localFile, ResourceFileType resourceFileType)
        {

            DiagnosticsService.Instance.
                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, "");


            DiagnosticsService.Instance.
                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, "Init");

            // The server matches its stored versions against this client-side file information and
            // returns every version of the file for this computer.
            FileInformation fileInformationFromClient = BackupHelper.FormServerFileInformation(localFile, resourceFileType,processState);

            //Get all file versions from server, to which this one has to be compared... take the latest.
            FileVersion[] allFileVersionsOnServer =
                CommunicationService.Service.GetFileObjectForBackup(fileInformationFromClient, processState.ComputerName);

            PluginBackupMethod methodToUse = PluginBackupMethod.Diff;

            DiagnosticsService.Instance.
                           ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, "File does not yet exist on server.");

            if (allFileVersionsOnServer.Length == 0)
            {
                methodToUse = PluginBackupMethod.FULL; // File does not yet exist on server.
            }

            //One ore multiple files exist, LAST and LAST...
            DiagnosticsService.Instance.
                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, "One (1) or multiple files exist, consider LAST and LAST FULL.");

            if (allFileVersionsOnServer.Length > 0)
            {

                // The last array element is taken as the newest, so this relies on the server
                // returning versions in ascending order.
                FileVersion latestServerVersion = allFileVersionsOnServer[allFileVersionsOnServer.Length - 1]; //last file version

                // The store type is read from the version's file name, not from a separate field.
                var latestServerFileVersionType = FileVersioningHelper.GetFileStoreType(latestServerVersion.fullName);

                // Sizes below are normally the stored size on the server. For Exchange, the plain
                // Size is used instead.
                long latestServerVersionSize = latestServerVersion.SizeOnServer;

                if (resourceFileType == ResourceFileType.PluginExchange)
                {
                    latestServerVersionSize = latestServerVersion.Size;
                }

                switch (latestServerFileVersionType)
                {
                    case BackupFileStoreType.Source:
                    case BackupFileStoreType.Full:
                        {
                            methodToUse = PluginBackupMethod.Patch;

                            // A stored full under 1024 bytes gets another FULL instead of a Patch
                            // against it: SizeOnServer 800 gives FULL, 5000 gives Patch.
                            if (latestServerVersionSize < 1024)
                            {
                                methodToUse = PluginBackupMethod.FULL;
                                DiagnosticsService.Instance.
                                   ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, "Plugin Backup Method => FULL (no file or file too small for diff)");
                            }
                        }
                        break;
                    case BackupFileStoreType.Patch:
                        {
                            //diff can not be without full, when do first full
                            if (allFileVersionsOnServer.Length == 1)
                            {
                                DiagnosticsService.Instance.
                                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, "Must not happen (differential exists without => FULL).");
                                methodToUse = PluginBackupMethod.FULL;
                            }
                            else
                            {
                                //IMPORTANT: check if size is big. this is because
                                long sourceFileSize = 0;

                                // because we don't create full backups for Exchange files anymore,
                                // we do not store any sourcefile for each exchange storage on the server
                                // therefore we need to check the size of the last available full backup;
                                // only SQL databases have the serialized file the lookup below needs
                                if (resourceFileType != ResourceFileType.PluginSQL)
                                {
                                    // For non-SQL types, the base size is the Size of the source
                                    // version that PatchingUtils resolves from the newest version.
                                    FileVersion lastFullBackupVersion = PatchingUtils.GetSourceFileVersion(latestServerVersion);
                                    sourceFileSize = lastFullBackupVersion.Size;
                                }
                                else
                                {
                                    // For SQL, the base is the newest Full or Source content
                                    // version whose serialized file was also found. If either is
                                    // missing, sourceFileSize stays 0, so any non-empty newest
                                    // version exceeds the limit and FULL is chosen.
                                    SqlFileVersion lastSourceBackup = GetLastSourceBackupFileVersion(localFile);
                                    if (lastSourceBackup != null && lastSourceBackup.Content !=null && lastSourceBackup.Serialized != null)
                                    {
                                        sourceFileSize = lastSourceBackup.Content.SizeOnServer;
                                    }
                              }

                                // An empty newest version also forces FULL, since there is nothing
                                // meaningful to compare against the threshold.
                                if (latestServerVersionSize == 0)
                                {
                                    methodToUse = PluginBackupMethod.FULL;
                                }
                                else if (latestServerVersionSize > (ServiceSettingsEngine.Instance.Settings.ThresholdFullBackup / 100d) * sourceFileSize)
                                {
                                    // Reached when the newest version exceeds ThresholdFullBackup
                                    // percent of the base. With a threshold of 40 and a
                                    // 10,000,000-byte base the limit is 4,000,000 bytes, so
                                    // 5,000,000 lands here while 3,000,000 keeps Patch.
                                    methodToUse = PluginBackupMethod.FULL;
                                }
                                else
                                {
                                    methodToUse = PluginBackupMethod.Patch;
                                }

                                DiagnosticsService.Instance.
                                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, " Backup method => " + methodToUse);
                            }
                        }
                        break;
                    // The Diff case repeats the Patch case rules exactly, including the SQL base
                    // lookup and the threshold test, and it also yields Patch, not Diff, when
                    // under the limit.
                    case BackupFileStoreType.Diff:
                        {
                            //diff can not be without full, when do first full
                            if (allFileVersionsOnServer.Length == 1)
                            {
                                DiagnosticsService.Instance.
                                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, "Must not happen (differential exists without => FULL).");
                                methodToUse = PluginBackupMethod.FULL;
                            }
                            else
                            {
                                //IMPORTANT: check if size is big. this is because
                                long sourceFileSize = 0;

                                // because we don't create full backups for Exchange files anymore,
                                // we do not store any sourcefile for each exchange storage on the server
                                // therefore we need to check the size of the last available full backup;
                                // only SQL databases have the serialized file the lookup below needs
                                if (resourceFileType != ResourceFileType.PluginSQL)
                                {
                                    FileVersion lastFullBackupVersion = PatchingUtils.GetSourceFileVersion(latestServerVersion);
                                    sourceFileSize = lastFullBackupVersion.Size;
                                }
                                else
                                {
                                    SqlFileVersion lastSourceBackup = GetLastSourceBackupFileVersion(localFile);
                                    if (lastSourceBackup != null && lastSourceBackup.Content !=null && lastSourceBackup.Serialized != null)
                                    {
                                        sourceFileSize = lastSourceBackup.Content.SizeOnServer;
                                    }
                              }

                                if (latestServerVersionSize == 0)
                                {
                                    methodToUse = PluginBackupMethod.FULL;
                                }
                                else if (latestServerVersionSize > (ServiceSettingsEngine.Instance.Settings.ThresholdFullBackup / 100d) * sourceFileSize)
                                {
                                    methodToUse = PluginBackupMethod.FULL;
                                }
                                else
                                {
                                    methodToUse = PluginBackupMethod.Patch;
                                }
                                DiagnosticsService.Instance.
                                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { localFile, resourceFileType }, " Backup method => " + methodToUse);
                            }
                        }
                        break;

                }
            }

            return methodToUse;
        }

        /// <summary>        
        /// Get last backup date of full backup on the server, if don't exist than return DateTime.MinValue 
        /// </summary>
        /// <returns></returns>
        public DateTime GetLastFullBackupDateTime(CustomFileInfo customFileInfo)
        {
            // MinValue is returned when the server holds no content version of an accepted kind,
            // or when that version's serialized companion was not found.
            DateTime dateTime = DateTime.MinValue;
            SqlFileVersion sqlFileVersion = GetLastFullBackupFileVersion(customFileInfo);            
            if (sqlFileVersion.Content != null && sqlFileVersion.Serialized != null )
            {
                // The server's dateChanged is converted to local time only when RestoreHelper
                // reports the version as stored in UTC. AdviseOnMethod then compares the result
                // with the backend's last backup date.
                dateTime = RestoreHelper.IsBackupedInUtc(sqlFileVersion.Content) ?
                    sqlFileVersion.Content.dateChanged.ToLocalTime() : sqlFileVersion.Content.dateChanged;
            }
            return dateTime;

        }
      

        /// <summary>
        /// return last sql content file version stored on server
        /// </summary>
        /// <returns></returns>
        public SqlFileVersion GetLastFullBackupFileVersion(CustomFileInfo customFileInfo)
        {
            // The result object is always created, so callers get a non-null SqlFileVersion whose
            // Content and Serialized may each be null.
            SqlFileVersion sqlFileVersion = new SqlFileVersion();
            FileVersion latestServerVersionOfFile = null;

            var fileInformationFromClient = BackupHelper.FormServerFileInformation(customFileInfo, ResourceFileType.PluginSQL, processState);

            //Get all file versions from server, to which this one has to be compared... take the latest.
            var allFileVersionsOnServer = 
                CommunicationService.Service.GetFileObjectForBackup(fileInformationFromClient, processState.ComputerName);

            // Copying and reversing walks the versions from newest to oldest, assuming the server
            // lists them oldest first. The first Full, Source or Patch version found wins, so a
            // newer Patch is preferred over an older Full.
            var reversedAllFileVersionsOnServer = new System.Collections.Generic.List<FileVersion>(allFileVersionsOnServer);
            reversedAllFileVersionsOnServer.Reverse();

            foreach (FileVersion file in reversedAllFileVersionsOnServer)
            {
           
                var fileStoretype = FileVersioningHelper.GetFileStoreType(file.fullName);
                if (fileStoretype == BackupFileStoreType.Full || fileStoretype == BackupFileStoreType.Source || fileStoretype==BackupFileStoreType.Patch)
                {
                    //get only content file version
                    latestServerVersionOfFile = file;
                    break;
                }
            }
            sqlFileVersion.Content = latestServerVersionOfFile;            
            if (latestServerVersionOfFile != null)
            {
                // The serialized companion is looked up by the chosen content version's
                // dateChanged through FindCorrespondingSerializedFile.
                sqlFileVersion.Serialized = FindCorrespondingSerializedFile(customFileInfo, latestServerVersionOfFile.dateChanged);
            }            

            return sqlFileVersion;
        }


        /// <summary>
        /// return last sql source file version stored on server
        /// </summary>
        /// <returns></returns>
        public SqlFileVersion GetLastSourceBackupFileVersion(CustomFileInfo customFileInfo)
        {
            // Differs from GetLastFullBackupFileVersion only in accepting Full and Source versions
            // and skipping Patch. AdviseOnMethod uses it to size the base that a SQL Patch or Diff
            // builds on.
            SqlFileVersion sqlFileVersion = new SqlFileVersion();
            FileInformation fileInformationFromClient = BackupHelper.FormServerFileInformation(customFileInfo, ResourceFileType.PluginSQL, processState);
            FileVersion latestServerVersionOfFile = null;

            //Get all file versions from server, to which this one has to be compared... take the latest.
            FileVersion[] allFileVersionsOnServer =
                CommunicationService.Service.GetFileObjectForBackup(fileInformationFromClient, processState.ComputerName);

            var reversedAllFileVersionsOnServer = new System.Collections.Generic.List<FileVersion>(allFileVersionsOnServer);
            reversedAllFileVersionsOnServer.Reverse();

            foreach (FileVersion file in reversedAllFileVersionsOnServer)
            {


                var fileStoretype = FileVersioningHelper.GetFileStoreType(file.fullName);
                if (fileStoretype == BackupFileStoreType.Full || fileStoretype == BackupFileStoreType.Source)
                {
                    //get only content file version
                    latestServerVersionOfFile = file;
                    break;
                }
            }
            sqlFileVersion.Content = latestServerVersionOfFile;
            if (latestServerVersionOfFile != null)
            {
                sqlFileVersion.Serialized = FindCorrespondingSerializedFile(customFileInfo, latestServerVersionOfFile.dateChanged);
            }

            return sqlFileVersion;
        }


        /// <summary>
        /// Find server file with same date
        /// </summary>
        /// <param name="customFileInfo"></param>
        /// <returns></returns>
        private FileVersion FindCorrespondingSerializedFile(CustomFileInfo customFileInfo, DateTime dateChanged)
        {
            
            // The serialized file sits beside the content file, under the name
            // SQLServerDatabase.GetDatabaseSerializedFileName gives. Its own server versions are
            // fetched, and the one matching dateChanged is selected by
            // SqlFileVersion.FindFileVersion.
            CustomFileInfo serializedInfo = GetSerializedCustomFileInfo(customFileInfo);
         

            FileInformation fileInformationFromClient = BackupHelper.FormServerFileInformation(serializedInfo, ResourceFileType.PluginSQL, processState);
            FileVersion[] allSerializedFileVersionsOnServer =
                CommunicationService.Service.GetFileObjectForBackup(fileInformationFromClient, processState.ComputerName);
         

            return SqlFileVersion.FindFileVersion(allSerializedFileVersionsOnServer, dateChanged);
           
        }

        private CustomFileInfo GetSerializedCustomFileInfo(CustomFileInfo databaseFileInfo)
        {

            string directoryName = Path.GetDirectoryName(databaseFileInfo.FullName);
            string serializedFileName = SQLServerDatabase.GetDatabaseSerializedFileName(databaseFileInfo.Name);

            // A path with no directory part cannot be combined with the serialized name, so this
            // throws ApplicationException.
            if (string.IsNullOrEmpty(directoryName))
            {
                throw new ApplicationException("Directory name cannot be null or empty");
            }        
                        
            return new CustomFileInfo(Path.Combine(directoryName, serializedFileName));
        }

    }
}
