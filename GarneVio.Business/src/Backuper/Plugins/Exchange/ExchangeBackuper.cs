/*
 * Uploads an Exchange backup. The serializer yields per-database file sets plus shared files. Each
 * database's files are uploaded, then its XML index, rewritten with server file names, is
 * uploaded. Shared files follow only if at least one database XML was uploaded. Results go into
 * one ExchangeStoreReportInfo per database; a database with skipped files has its uploaded files
 * deleted again, and report warnings reach the event log at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

using GarneVio.Business.ResourceModel;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Logging;
using GarneVio.Entities.Settings;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.Enums;
using GarneVio.Service.Communication;

using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.ResourceModel.Exchange;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Business.Backuper.Common;

using GarneVioServerConnection = GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper.Plugins.Exchange
{
	/// <summary>
	/// One instance keeps a single serializer for UploadExchangeStore; GetExchangeFilesInfo is
	/// static and builds its own.
	/// </summary>
	public class ExchangeBackuper
	{
		/// <summary>
		/// Constructs new instance of the <see cref="ExchangeBackuper"/> class.
		/// </summary>
		public ExchangeBackuper()
		{
			exchangeSerializer = new ExchangeSerializer();
		}

		private readonly ExchangeSerializer exchangeSerializer;

		/// <summary>
		/// Backup the exchange store.
		/// </summary>
		/// <param name="store">The store.</param>
		/// <param name="strategy">The backup strategy.</param>
		/// <param name="information">The information about backuo process.</param>
        /// <param name="resourceFileType">Type of the resource file.</param>
		/// <param name="isLocalBackup">Flag which indicates whether local backup is executed or not.</param>
		/// <param name="subject">The backup processor argument.</param>
		public void UploadExchangeStore(ClientExchangeServer store, PluginBackupStrategy strategy, BackupMemento information, ResourceFileType resourceFileType, bool isLocalBackup, INotifier subject, BackupProcessState processState)
		{
			// Serializing writes the database and shared files under the temp Plugins folder,
			// which RemoveTempFolderPath later strips off.
			ExchangeFilesInfo serializationResult = exchangeSerializer.Serialize(store, information, subject, processState);

			// Shared files have no precomputed size, so this marker is passed as their total size.
			const long unknownTotalSize = -1;

			var storesReport = new Hashtable();

			// Without both lists nothing is uploaded and no report logs are generated; only a
			// warning is written.
			if (serializationResult.files == null || serializationResult.databases == null)
			{
				string message = string.Format("There were no temporary zip files and backup methods for the exchange backup");
				DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { store, information, resourceFileType }, message);

				EventLogWriter.WriteWarning(message, LogAction.Backup, LogType.Backup);

				return;
			}
			try
			{
				// Turns false once any database XML upload succeeds; until then, every shared file
				// is recorded as skipped rather than uploaded.
				var needUploadXml = true;

				// Uploading exchange database files
				foreach (ExchangeDatabaseInformation databse in serializationResult.databases)
				{
					var databaseXmlChildren = databse.databaseXml.Document.GetElementsByTagName("file");

					// Relative name without temp folder or machine name, e.g.
					// "C:\\Tmp\\Plugins\\PC1\\db1.xml" gives "db1.xml"; it keys the report, and
					// Hashtable.Add throws on a duplicate key.
					var databaseUserFileName = RemoveTempFolderPath(databse.xmlFileLocation, true);

					var report = new ExchangeStoreReportInfo(databaseUserFileName);
					storesReport.Add(databaseUserFileName, report);

					foreach (ExchangeFileInformation file in databse.files)
					{
						var fileUserFileName = RemoveTempFolderPath(file.filename, true);

						// Once this database's report counts a skipped file, its remaining files
						// are only recorded as skipped, not uploaded.
						if (report.SkippedFilesCount == 0)
						{
							// strategy and information are shared by all files, so the method must
							// be set again before each upload.
							strategy.BackupMethod = file.method;
							information.currentPluginMethod = file.method;

							try
							{
								// A false result is treated like a skip: the file is reported and
								// the XML node is left unchanged.
								if (!Common.BackupHelper.BackupFile(file.filename, strategy, information, resourceFileType, file.filesize, isLocalBackup, processState))
								{
									ReportAboutSkipedFile(subject, report, fileUserFileName);
									continue;
								}

								// With the temp folder "C:\\Tmp",
								// "C:\\Tmp\\Plugins\\PC1\\db1\\e00.log" becomes
								// "\\PC1\\db1\\e00.log", so the server name is
								// "PC1\\MSExchange\\PC1\\db1\\e00.log".
								var serverFileName = RemoveTempFolderPath(file.filename, false);
								var fileReplaceName = Environment.MachineName + "\\" + "MSExchange" + serverFileName;
								var serverFile = new ServerFile(fileReplaceName, 0, new GarneVioServerConnection.FileVersion[0]);

								if (isLocalBackup)
								{
									// A local backup names its first version with ".1" plus the
									// source or patch extension, chosen by the file's backup
									// method.
									var extensions = ".1";
									if (file.method == PluginBackupMethod.Source || file.method == PluginBackupMethod.PartDocumentAndDiff)
									{
										extensions += BackupFileTypeConstants.SOURCE_FILE_EXT;
									}
									else
									{
										extensions += BackupFileTypeConstants.PATCH_FILE_EXT;
									}
									fileReplaceName = Environment.MachineName + "\\" + serverFile.Directory + "\\" + serverFile.FileName + extensions;
								}
								else
								{
									// Only server uploads are recorded for cleanup, since
									// CleanUpFailedExchangeStoreBackup deletes versions from the
									// server.
									report.AddStoreUploadedFile(fileUserFileName);
								}

								// The XML node whose text equals the file's bare name receives the
								// server name, but only when a file version is set or the backup
								// is local.
								foreach (XmlNode node in databaseXmlChildren)
								{
									if (node.InnerText != string.Empty && node.InnerText.Equals(new CustomFileInfo(file.filename).Name))
									{
										if (information.FileVersion != null || isLocalBackup)
										{
											UpdateServerFileName(databse, node, fileReplaceName);
											break;
										}
									}
								}
							}
							catch (Exception ex)
							{
								// An exception affects only this file: it is logged and reported
								// as skipped, and the loop continues.
								DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info,
									new object[] { store, information, resourceFileType },
									"Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                                
                                ReportAboutSkipedFile(subject, report, fileUserFileName);
							}
						}
						else
						{
							// A skipped file still raises a warning so the user sees every file
							// left out of the database backup.
							report.AddSkippedFile(fileUserFileName);
							subject.Notify("backup-warning",
										   new SkipInfo(fileUserFileName, store.GetType(), Entities.Logging.Groups.SkipGroup.UploadExchangeStore));
						}
					}

					// Computed the same way as databaseUserFileName, so it names the XML file in
					// both the report and the skip notice.
					var databaseBackupFileName = RemoveTempFolderPath(databse.xmlFileLocation, true);

					if (report.SkippedFilesCount == 0)
					{
						// Uploading a modified xml file that links all the exchange database files together
						using (var writer = new StreamWriter(databse.xmlFileLocation))
						{
							writer.Write(databse.databaseXml.Document.OuterXml);
							writer.Flush();
						}

						// These flags apply only to the XML upload; the finally block clears them
						// so the shared files that follow do not inherit them.
						information.UseOriginalSize = true;
						
						strategy.BackupMethod = databse.method;
						information.currentPluginMethod = databse.method;

						information.forceNoEncryption = true;
						information.forceNoCompression = true;

						// Must follow setting BackupMethod, because GetTotalsize checks the
						// strategy's method.
						long totalsize = GetTotalsize(databse, strategy);

						try
						{
							information.IsExchangeStoreXMLFile = true;

							bool backuped = Common.BackupHelper.BackupFile(databse.xmlFileLocation, strategy, information, resourceFileType, totalsize, isLocalBackup, processState);
							
							if (backuped)
							{
								// Recording the XML lets cleanup delete it as well if a later
								// shared file fails.
								report.AddStoreUploadedFile(databaseBackupFileName);

								needUploadXml = false;
							}
							else
							{
								ReportAboutSkipedFile(subject, report, databaseBackupFileName);
							}
						}
						catch (Exception ex)
						{
							DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { store, information, resourceFileType }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);

							ReportAboutSkipedFile(subject, report, databaseBackupFileName);
						}
						finally
						{
							information.IsExchangeStoreXMLFile = false;

							information.forceNoEncryption = false;
							information.forceNoCompression = false;
							information.UseOriginalSize = false;
						}
					}
					else
					{
						report.AddSkippedFile(databaseBackupFileName);
						subject.Notify("backup-warning", new SkipInfo(databaseBackupFileName, store.GetType(), Entities.Logging.Groups.SkipGroup.UploadExchangeStore));
					}

					// Any skip makes this database's backup unusable, so its files already
					// uploaded are deleted from the server.
					if (report.SkippedFilesCount > 0)
					{
						ExchangeBackupHelper.CleanUpFailedExchangeStoreBackup(report);
					}
				}

				// After the first shared-file failure, every following shared file is skipped
				// without trying it.
				var fileFailedToUpload = false;

				foreach (ExchangeFileInformation nodeInfo in serializationResult.files)
				{
					var fileUserFileName = RemoveTempFolderPath(nodeInfo.filename, true);
					if (!needUploadXml && !fileFailedToUpload)
					{
						strategy.BackupMethod = nodeInfo.method;
						information.currentPluginMethod = nodeInfo.method;

						try
						{
							// Any exception, caught by the bare catch below, counts as a failed
							// upload.
							fileFailedToUpload = !Common.BackupHelper.BackupFile(nodeInfo.filename, strategy, information, resourceFileType, unknownTotalSize, isLocalBackup, processState);
						}
						catch { fileFailedToUpload = true; }

						if (fileFailedToUpload)
						{
							// A shared file belongs to every database: reports that already hold
							// skips list it as skipped, the others mark it as failed to upload
							// with the true flag.
							foreach (ExchangeStoreReportInfo reportInfo in storesReport.Values)
							{
								if (reportInfo.SkippedFilesCount > 0)
								{
									reportInfo.AddSkippedFile(fileUserFileName);
								}
								else
								{
									reportInfo.SetFileFailedToUpload(fileUserFileName, true);
								}
							}

							subject.Notify("backup-warning",
							               new SkipInfo(fileUserFileName, store.GetType(),
							                            Entities.Logging.Groups.SkipGroup.UploadExchangeStore));
						}
						else
						{
							// A successful shared file is recorded as uploaded in every database
							// report.
							foreach (ExchangeStoreReportInfo report in storesReport.Values)
							{
								report.AddStoreUploadedFile(fileUserFileName);
							}
						}
					}
					else
					{
						foreach (ExchangeStoreReportInfo report in storesReport.Values)
						{
							report.AddSkippedFile(fileUserFileName);
						}

						subject.Notify("backup-warning",
							           new SkipInfo(fileUserFileName, store.GetType(),
							                        Entities.Logging.Groups.SkipGroup.UploadExchangeStore));
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and rethrown, so GenerateLogs is not reached.
				DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { store, information, resourceFileType }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
				throw;
			}

			GenerateLogs(storesReport);
		}

		/// <summary>
		/// Equal strings mean nothing was removed, i.e. the path was not under the temp folder; the
		/// comparison ignores case.
		/// </summary>
		public void ValidateAfterRemovingTempFolder(string pathWithTempFolder, string resultPath)
		{
			if (pathWithTempFolder.Equals(resultPath, StringComparison.OrdinalIgnoreCase))
			{
				LoggerService.LogWarning("Try to clean your temp folder");
				throw new ApplicationException("Failed to cut temp folder from path");
			}
		}

		/// <summary>
		/// Removes the temp folder path from the source file path.
		/// </summary>
		/// <param name="source">The source file path.</param>
		/// <param name="includeMachineName">The flag which indicates whether user machine name should be added to the path or not.</param>
		/// <returns></returns>
		private string RemoveTempFolderPath(string source, bool includeMachineName)
		{
			// Without the machine name the removed prefix has no trailing separator, so the result
			// starts with one; with it, the machine folder and separator go too. Replace removes
			// every occurrence, not just the prefix.
			string tmpFolderPath = Path.Combine(ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, "Plugins");
			if (includeMachineName)
			{
				tmpFolderPath = Path.Combine(tmpFolderPath, Environment.MachineName);
				tmpFolderPath = string.Format("{0}{1}", tmpFolderPath, Path.DirectorySeparatorChar);
			}

			var result = source.Replace(tmpFolderPath, string.Empty);

			ValidateAfterRemovingTempFolder(source, result);

			return result;
		}

		/// <summary>
		/// Gets the totalsize.
		/// </summary>
		/// <param name="databse">The database information.</param>
		/// <param name="strategy">The strategy.</param>
		/// <returns></returns>
		private long GetTotalsize(ExchangeDatabaseInformation databse, PluginBackupStrategy strategy)
		{
			// For a diff backup whose server file has at least two versions and the newest ends
			// with the patch extension, that patch size is added: 1000 plus a 200-byte patch gives
			// 1200. Otherwise the database file size is returned unchanged.
			var totalsize = databse.filesize;

			//If a diff backup is required enable total size calculation
            if (strategy.BackupMethod == PluginBackupMethod.Diff)
			{
				var fileUserFileName = RemoveTempFolderPath(databse.xmlFileLocation, false);
				var serverFile = new ServerFile(Environment.MachineName + "\\" + "MSExchange" + fileUserFileName, 0, new GarneVioServerConnection.FileVersion[0]);

				var versions = new List<GarneVioServerConnection.FileVersion>(serverFile.Versions);

				if (versions.Count >= 2)
				{
					var latestVersion = versions[versions.Count - 1];

					if (latestVersion.fullName != null &&
					    latestVersion.fullName.EndsWith(BackupFileTypeConstants.PATCH_FILE_EXT))
					{
						//Execute Differential Backup
						totalsize = totalsize + latestVersion.Size;
					}
				}
			}

			return totalsize;
		}

		/// <summary>
		/// Marks the file failed with the false flag, unlike the shared-file path, and sends the
		/// warning with ClientExchangeStore as the type.
		/// </summary>
		private void ReportAboutSkipedFile(INotifier subject, ExchangeStoreReportInfo report, string databaseUserFileName)
		{
			report.SetFileFailedToUpload(databaseUserFileName, false);
			subject.Notify("backup-warning", new SkipInfo(databaseUserFileName, typeof(ClientExchangeStore), Entities.Logging.Groups.SkipGroup.UploadExchangeStore));
		}

		/// <summary>
		/// Updates the exchange database information so that, after the restore on another database,
		/// we will have enough information to restore it properly.
		/// </summary>
		/// <param name="databse">The exchange database information.</param>
		/// <param name="node">The node.</param>
		/// <param name="serverFileName">Name of the server file.</param>
		private void UpdateServerFileName(ExchangeDatabaseInformation databse, XmlNode node, string serverFileName)
		{
			// The lookup is for a serverfilename child of the matched element; when none exists,
			// the new element is appended to that element's parent.
			var serverFileNode = node.SelectSingleNode("serverfilename");
			if (serverFileNode == null)
			{
				var newNode = databse.databaseXml.Document.CreateElement("serverfilename");
				newNode.InnerText = serverFileName;
				node.ParentNode.AppendChild(newNode);
			}
			else
			{
				serverFileNode.InnerText = serverFileName;
			}
		}

		/// <summary>
		/// Generates the logs.
		/// </summary>
		/// <param name="storesReport">The stores report.</param>
		private void GenerateLogs(Hashtable storesReport)
		{
			// Only reports that produce a non-empty message are written, as warnings.
			foreach (ExchangeStoreReportInfo storeReportInfo in storesReport.Values)
			{
				var message = storeReportInfo.GetLogMessage();
				if (!string.IsNullOrEmpty(message))
				{
					EventLogWriter.WriteWarning(message, LogAction.Backup, LogType.Backup);
				}
			}
		}

		/// <summary>
		/// Gets the exchange files info.
		/// </summary>
		/// <param name="store">The exchange store.</param>
		/// <param name="information">The information about backup process.</param>
		/// <param name="subject">The notifier.</param>
		/// <param name="processState"></param>
		/// <returns>Information about exchange files.</returns>
		public static ExchangeFilesInfo GetExchangeFilesInfo(ClientExchangeServer store, BackupMemento information, INotifier subject, BackupProcessState processState)
		{
			// Uses a new serializer, so it does not touch the state of any ExchangeBackuper
			// instance.
			return new ExchangeSerializer().Serialize(store, information, subject, processState);
		}
	}
}
