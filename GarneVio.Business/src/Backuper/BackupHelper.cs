#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using FileAttributes = System.IO.FileAttributes;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.LocalTransfer.Metadata;
using GarneVio.Business.Backuper.ReparsePoints;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.Common;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore.Enums;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Settings;
using GarneVio.ExchangeVssHelper;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Plugins.ExchangeVss;
using GarneVio.Plugins.HyperV;
using GarneVio.Plugins.MAPI;
using GarneVio.Plugins.SQLServer;
using GarneVio.Plugins.SystemState;
using GarneVio.Resources;
using GarneVio.Diagnostics.Interfaces;

#endregion Imports

namespace GarneVio.Business.Backuper
{
	/// <summary>
	/// Helper methods for backup process.
	/// </summary>
	public class BackupHelper
	{
		#region Constants

		public const string RootSuffix = "_Root";

		#endregion Constants

		#region Properties

		/// <summary>
		/// Gets or sets the loop detector.
		/// </summary>
		/// <value>The loop detector.</value>
		protected static LoopDetector LoopDetector { get; set; }

		#endregion Properties

		#region Constructors

		static BackupHelper()
		{
			LoopDetector = new LoopDetector();
		}

		#endregion Constructors

		#region Public methods

		/// <summary>
		/// Validates the encryption key.
		/// </summary>
		/// <param name="service">The service client.</param>
		/// <param name="logAction">Action to be logged.</param>
		public static void ValidateEncryptionKey(IGarneVioServiceClient service, LogAction logAction)
		{
            DigiNotarKeyVerification verifyOperationResult = DigiNotarKeyVerification.InvalidKey;

            try
            {
                string secretKey = Singleton<ServiceSettingsEngine>.Instance.Settings.Account.SecretKey;
                var keyData = Business.Common.SecretKeyService.GetKeyData(secretKey);

                verifyOperationResult = service.VerifyExistenceOfCylaLixKey(keyData);
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { }, "VerifyExistenceOfCylaLixKey is failed.", ex.Message, ex.StackTrace);
            }

            if(verifyOperationResult == DigiNotarKeyVerification.InvalidKey || verifyOperationResult == DigiNotarKeyVerification.ValidKey)
            { 
                string message = ResourceStrings.GetString("WRONGSECRETKEYMSG");
                EventLogWriter.WriteInformation(message, logAction, LogType.Information);
                throw new NotVerifiedEncryptionKeyException(message);
            }
		}

		/// <summary>
		/// Cancels the backup process
		/// </summary>
		/// <param name="processState"></param>
		/// <param name="reason"></param>
		/// <param name="force"></param>
		public static void CancelProcess(BackupProcessState processState, BackuperCancelReason reason, bool force)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { }, "processState.State: " + processState.State);
            if (processState.State != BackuperState.None)
            {
                string fileName = processState.ProcessInformation != null ? processState.ProcessInformation.CurrentFileBeingProcessed.Name : null;

                if (string.IsNullOrEmpty(fileName))
                {
                    processState.CancelReason = reason == BackuperCancelReason.UserCanceled
                                                    ? new UserCancelException()
                                                    : new CancelException(reason);
                }
                else
                {
                    processState.CancelReason = reason == BackuperCancelReason.UserCanceled
                                                    ? new UserCancelException(fileName)
                                                    : new CancelException(reason, fileName);
                }

                processState.Canceled = true;

                if (force)
                {
                    throw processState.CancelReason;
                }
            }
        }

		/// <summary>
		/// initializing plugins.
		/// </summary>
		public static void DoInitPlugins()
		{
			LogType currentLogType = LogType.Information;
			try
			{
				OSVersion version = Win32Helper.GetOSVersion();

				currentLogType = LogType.Exchange;
				PluginConstants.ExchServConf = new ExchangeServerConfig();

				ExchangeVersionHelper versionHelper = new ExchangeVersionHelper();

				if (Singleton<ServiceSettingsEngine>.Instance.Settings.ActivateExchange)
				{
					if (versionHelper.InstalledExchangeVersion >= ExchangeVersion.Exchange2010 || (versionHelper.InstalledExchangeVersion == ExchangeVersion.Exchange2007 && version != OSVersion.Win2008 && version != OSVersion.Win2008R2))
					{
						PluginConstants.ExchangeVssBackend = new ExchangeVssBackend();
					}

					if (versionHelper.InstalledExchangeVersion == ExchangeVersion.Exchange2007)
					{
						PluginConstants.ExchServConf.Active = Singleton<ServiceSettingsEngine>.Instance.Settings.ActivateExchange;
                        PluginConstants.ExchServConf.TempDir = Win32Helper.MapPath(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath, "Plugins");
						PluginConstants.ExchServConf.HostName = null;
						PluginConstants.ExchServBackend = new ExchangeServerBackend();
						PluginConstants.ExchServBackend.Initialize(PluginConstants.ExchServConf);
						PluginConstants.ExchServBackend.GetBackupItems();
					}
				}

				Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadyExchange = true;

				currentLogType = LogType.SQLServer;
				if (Singleton<ServiceSettingsEngine>.Instance.Settings.ActivateSQLServer)
				{
					PluginConstants.SqlServerPluginList = new Dictionary<string, SqlServerPlugin>();

					foreach (SqlServerSettings sqlServerSettings in Singleton<ServiceSettingsEngine>.Instance.Settings.SqlServers)
					{
						if (sqlServerSettings.IsChecked)
						{
							SQLServerConfig sqlServerPluginConfig = new SQLServerConfig();
                            sqlServerPluginConfig.TempDir = Win32Helper.MapPath(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath, "Plugins");
							sqlServerPluginConfig.HostName = sqlServerSettings.Hostname;
							sqlServerPluginConfig.UserName = sqlServerSettings.SqlUser;
							sqlServerPluginConfig.UserPass = sqlServerSettings.SqlPassword;
							sqlServerPluginConfig.UseIntegratedSecurity = sqlServerSettings.UseIntegratedSecurity;
							sqlServerPluginConfig.ServerName = sqlServerSettings.ServerName;

							SQLServerBackend sqlServerBackend = new SQLServerBackend();
							sqlServerPluginConfig.Active = true;
							sqlServerPluginConfig.Active = sqlServerBackend.Initialize(sqlServerPluginConfig);
							PluginConstants.SqlServerPluginList.Add(sqlServerSettings.ServerName, new SqlServerPlugin(sqlServerPluginConfig, sqlServerBackend));
						}
					}
				}

				Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadySQLServer = true;

				currentLogType = LogType.SystemState;
				PluginConstants.SystemStateConf = new SystemStateConfig();
                PluginConstants.SystemStateConf.TempDir = Win32Helper.MapPath(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath, "Plugins");
				PluginConstants.SystemStateBackend = new SystemStateBackend();
				PluginConstants.SystemStateBackend.Initialize(PluginConstants.SystemStateConf);

				if (version != OSVersion.Win8 && version != OSVersion.Win8Dot1 && version != OSVersion.Win2012 && version != OSVersion.Win2012R2 && version != OSVersion.WinVistaPreRelease && version != OSVersion.WinVista && version != OSVersion.Win7 && version != OSVersion.Win10)
				{
					PluginConstants.SystemStateBackend.GetBackupItems();
				}

				Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadySystemState = true;

				// MAPI INITIALIZATION.
				currentLogType = LogType.Exchange;
				PluginConstants.MapiBackend = new MAPIBackend(
					Singleton<ServiceSettingsEngine>.Instance.Settings.FolderLevelMailBatchSize,
					Singleton<ServiceSettingsEngine>.Instance.Settings.Exchange2007AdminAccount,
					FilePathProvider.SchedulerFilePath,
					Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath,
					Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteMAPI,
					Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteExchangeServer);

				Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadyMAPI = true;

				if (
					Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadyExchange &&
					Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadySQLServer &&
					Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadySystemState &&
					Singleton<ServiceSettingsEngine>.Instance.Settings.PluginReadyMAPI)
				{
					Singleton<ServiceSettingsEngine>.Instance.Settings.PluginsReady = true;
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				DisposePlugins();
			}
			catch (Exception ex)
			{
				EventLogWriter.WriteError("Error during execution of the threaded method 'DoInitPlugins'", ex, LogAction.OperationError, currentLogType);
			}
			finally
			{
				Singleton<ServiceSettingsEngine>.Instance.Save();
			}
		}

		/// <summary>
		/// Disposes exchange server plugins.
		/// </summary>
		public static void DisposePlugins()
		{
			if (PluginConstants.ExchServBackend != null)
				PluginConstants.ExchServBackend.Dispose();
		}

		/// <summary>
		/// Gets the size of the directory.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		/// <param name="recursivecall">if set to <c>true</c> [recursivecall].</param>
		/// <param name="information">The information.</param>
		/// <param name="subject">The subject.</param>
		/// <param name="processState">State of the process.</param>
		/// <param name="filterType">Type of the filter.</param>
		/// <param name="filterPatterns">The filter patterns.</param>
		/// <param name="showHiddenFiles"></param>
		public static void GetDirectorySize(CustomDirectoryInfo directory, bool recursive, bool recursivecall, BackupMemento information, INotifier subject, BackupProcessState processState, DataFilterType filterType, IList<FilterItem> filterPatterns, bool showHiddenFiles)
		{
			GetDirectorySize(directory, recursive, recursivecall, information, subject, processState, filterType, filterPatterns, showHiddenFiles, LoopDetector);
		}

		/// <summary>
		/// Adds the loop detected message.
		/// </summary>
		/// <param name="directory"></param>
		public static void AddLoopDetectedMessage(CustomDirectoryInfo directory)
		{
			AddLoopDetectedMessage(directory.FullName, directory.IsJunction);
		}

		/// <summary>
		/// Adds the loop detected message.
		/// </summary>
		/// <param name="directoryFullName"></param>
		/// <param name="isJunction"></param>
		public static void AddLoopDetectedMessage(string directoryFullName, bool isJunction)
		{
			// to eliminate "\\server\share\VOLUME_Root@"
			directoryFullName = VssNameCorrector.GetFriendlyName(directoryFullName);

			string messageText = (isJunction)
					? string.Format(ResourceStrings.GetString("LOOP_DURING_BACKUP"), directoryFullName)
					: string.Format(ResourceStrings.GetString("FOLDER_ALREADY_BACKEDUP_RP"), directoryFullName);

			EventLogWriter.WriteInformation(messageText, LogAction.OperationError, LogType.General);
		}

		/// <summary>
		/// Gets the directory size.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		/// <param name="recursivecall">if set to <c>true</c> [recursivecall].</param>
		/// <param name="information">The information.</param>
		/// <param name="subject">The subject.</param>
		/// <param name="processState">State of the process.</param>
		/// <param name="filterType">Type of the filter.</param>
		/// <param name="filterPatterns">The filter patterns.</param>
		/// <param name="showHiddenFiles"></param>
		/// <param name="loopDetector"></param>
		private static void GetDirectorySize(CustomDirectoryInfo directory, bool recursive, bool recursivecall, BackupMemento information, INotifier subject, BackupProcessState processState, DataFilterType filterType, IList<FilterItem> filterPatterns, bool showHiddenFiles, LoopDetector loopDetector)
		{
			if (loopDetector.IsResourceProcessed(directory.OriginalPath))
			{
				return;
			}

			long sizeCounted = 0;
			IBackupStrategy backupStrategy = BackupVersionsManager.Instance.GetBackupStrategy(BackupAlgorithmVersion.Version_2004_01, subject, processState);
			try
			{
				string directoryPath = directory.OriginalPath;

				if (directory.IsJunction)
				{
					if (!Singleton<ServiceSettingsEngine>.Instance.Settings.DoJunctionsBackup)
					{
						return;
					}

					directoryPath = JunctionPoint.GetTarget(directory.OriginalPath);
				}

				if (!backupStrategy.CheckProcessCanceled())
				{
					return;
				}

				if (!recursivecall)
				{
					information.CurrentFileBeingProcessed.Name = directory.OriginalPath;
					subject.Notify("counting-folder", information.CurrentFileBeingProcessed.Name);
				}

				//If the folder matches a filter pattern in Exclusive mode, skip the folder.
				if (FilterProcessor.MatchFolderPattern(filterPatterns, directoryPath))
				{
					return;
				}

				if (!directoryPath.Equals(directory.OriginalPath) && FilterProcessor.MatchFolderPattern(filterPatterns, directory.OriginalPath))
				{
					return;
				}

				FileAttributes hiddenResources;
				foreach (CustomFileInfo file in directory.GetFiles())
				{
					hiddenResources = GetHiddenResources(showHiddenFiles);

					//If found hidden file (if allowed) and the filter doesn't match the file, add to the counter.
					if ((file.Attributes & hiddenResources) == 0 &&
					    FilterProcessor.MatchFilter(filterType, filterPatterns, file.FullName))
					{
						sizeCounted += file.Length;
						++information.TotalFiles;
					}
				}

				information.TotalBytes += sizeCounted;
				BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Counting));

				if (recursive)
				{
					foreach (CustomDirectoryInfo subdirectory in directory.GetDirectories())
					{
						GetDirectorySize(subdirectory, true, true, information, subject, processState, filterType, filterPatterns, showHiddenFiles, loopDetector);
					}
				}
			}
			catch (Exception ex)
			{
				backupStrategy.ProcessException(ex, information.CurrentFileBeingProcessed.Name, null, information, ResourceFileType.LocalFile);
			}
		}

		/// <summary>
		/// Verifies whether the resource exists.
		/// </summary>
		/// <param name="subject">The subject object for notification.</param>
		/// <param name="processState">The state of the backup process.</param>
		/// <param name="resource">The resource.</param>
		/// <param name="resourceType"></param>
		/// <param name="skipStatus"></param>
		/// <returns>True if exists, false otherwise.</returns>
		public static bool VerifyResource(INotifier subject, BackupProcessState processState, CustomFileSystemInfo resource, ref SkipStatus skipStatus, string resourceType)
		{
			bool exists = resource.Exists;

			if (!exists && skipStatus != SkipStatus.SkipAll)
			{
				NotificationConstants.ResourceNotExistData eventData = new NotificationConstants.ResourceNotExistData(resourceType, resource.FullName, SkipStatus.Skip);

				subject.Notify("resource_not_exixt", eventData);

				skipStatus = eventData.Skip;
				if (eventData.Skip == SkipStatus.Abort)
				{
					CancelProcess(processState, BackuperCancelReason.UserCanceled, true);
				}
			}

			return exists;
		}

        /// <summary>
        /// Verifies whether the resource exists.
        /// </summary>
        /// <param name="subject">The subject object for notification.</param>
        /// <param name="processState">The state of the backup process.</param>
        /// <param name="resource">The resource.</param>
        /// <param name="resourceType"></param>
        /// <param name="skipStatus"></param>
        /// <returns>true if file exists, otherwise false.</returns>
        public static bool VerifyResourceLocally(INotifier subject, BackupProcessState processState, CustomFileSystemInfo resource, ref SkipStatus skipStatus, string resourceType)
        {
            bool exists = resource.Exists;

            if (!exists && skipStatus != SkipStatus.SkipAll)
            {
                NotificationConstants.ResourceNotExistData eventData = new NotificationConstants.ResourceNotExistData(resourceType, resource.FullName, SkipStatus.Skip);

                subject.Notify("resource_not_exixt", eventData);

                skipStatus = eventData.Skip;
                if (eventData.Skip == SkipStatus.Abort)
                {
                    CancelProcess(processState, BackuperCancelReason.UserCanceled, true);
                }
            }

            return exists;
        }

		/// <summary>
		/// Should the file be skipped
		/// </summary>
		/// <param name="subject">The subject object for notification.</param>
		/// <param name="information">The additional getting information.</param>
		/// <param name="filePath">The full path of the file.</param>
		/// <param name="resourceFileType"></param>
		/// <returns>True if should skip otherwise false.</returns>
		public static bool ShouldSkipFile(INotifier subject, RestoreMemento information, string filePath, ResourceFileType resourceFileType)
		{
			if (!information.Overwrite.ApplyToAll || information.Overwrite.Status == OverwriteStatus.Ask)
			{
				information.Overwrite = BackupService.Instance.GetSelectedOverwriteStateByUser(filePath, resourceFileType);
			}

			return information.Overwrite.Status == OverwriteStatus.Skip;
		}

		/// <summary>
		/// Gets the name of a temporary file.
		/// </summary>
		/// <returns>Name of a temporary file.</returns>
		public static string GetTemporaryFileName()
		{
			string safeFilePath = Path.GetTempFileName();
			string safeFileName = Path.GetFileName(safeFilePath);

			FileSystemHelper.SafeDeleteFile(safeFilePath, null);
			return safeFileName;
		}

		/// <summary>
		/// Gets the hidden resources.
		/// </summary>
		/// <param name="showHiddenFiles"></param>
		/// <returns></returns>
		public static FileAttributes GetHiddenResources(bool showHiddenFiles)
		{
			FileAttributes hiddenResources = FileAttributes.System | FileAttributes.Offline;

			if (!showHiddenFiles)
			{
				//LED-129: option to not show hidden files in the UI if user is not an admninistrator
				hiddenResources = hiddenResources | FileAttributes.Hidden;
			}

			return hiddenResources;
		}

		/// <summary>
		/// Reads the metadata.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="localBackupRootDestination">The local backup root destination.</param>
		/// <param name="accountUserName">Name of the account user.</param>
		/// <returns></returns>
		public static Dictionary<string, List<LocalFileVersion>> ReadMetadata(string parent, string localBackupRootDestination, string accountUserName)
		{
			MetadataReaderUniversal reader = new MetadataReaderUniversal(parent, localBackupRootDestination, accountUserName);
			return reader.ReadMetadata();
		}

		public static void ResetLoopDetector()
		{
			LoopDetector = new LoopDetector();
		}

		public static string UnescapePath(string path, bool onlyName = false)
		{
			List<string> patterns = new List<string>();
			if (onlyName)
			{
				patterns.Add(string.Format("?{0}", RootSuffix));
			}
			else
			{
				patterns.Add(string.Format(@"\?{0}\", RootSuffix));
				patterns.Add(string.Format(@"?{0}\", RootSuffix));
			}

			string fixedPath = path;

			if (patterns.Aggregate(false, (current, pattern) => current | FilterProcessor.MatchPattern(pattern, path)))
			{
				//this code is unpretty, but appears to work...
				int pos = path.ToLower().IndexOf(RootSuffix.ToLower(), StringComparison.OrdinalIgnoreCase) - 1;
				if (pos > 0)
				{
					fixedPath = fixedPath.Substring(pos, path.Length - pos);
				}

				fixedPath = fixedPath.Remove(1, RootSuffix.Length).Insert(1, Path.VolumeSeparatorChar.ToString());
			}

			return fixedPath;
		}

		/// <summary>
		/// Should the file be overwritten
		/// </summary>
		/// <param name="information">The additional getting information.</param>
		/// <param name="filePath">The full path of the file.</param>
		/// <param name="resourceFileType">Type of the resource file.</param>
		/// <returns>True if should skip otherwise false.</returns>
		public static bool ShouldOverwriteFile(RestoreMemento information, string filePath, ResourceFileType resourceFileType)
		{
			information = information ?? new RestoreMemento(filePath);

			if (information.Overwrite.Status == OverwriteStatus.Ask)
			{
				information.Overwrite = BackupService.Instance.GetSelectedOverwriteStateByUser(filePath, resourceFileType);
			}

			return information.Overwrite.Status == OverwriteStatus.Overwrite;
		}

		#endregion Public methods
	}
}
