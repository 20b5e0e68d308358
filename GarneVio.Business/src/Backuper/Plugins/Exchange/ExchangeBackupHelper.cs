/*
 * Helpers for the Exchange plugin backup. One removes from the server the files that a failed
 * store backup had already uploaded, rebuilding each server path from the report's relative names.
 * The other builds the server-side file information for a local file placed under the Exchange
 * plugin server path.
 */
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Service.Communication;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using System;

namespace GarneVio.Business.Backuper.Plugins.Exchange
{
	internal class ExchangeBackupHelper
	{
		public static void CleanUpFailedExchangeStoreBackup(ExchangeStoreReportInfo report)
		{
			// Go through all the uploaded files and delete them.
			foreach (string file in report.StoreUploadedFiles)
			{
				//Find the file, get its id and delete it.
				var fi = new FileInformation();
				// Splits at the last backslash: for "db1\\e00.log" the name is "e00.log", and the
				// server folder becomes "MSExchange\\<machine>\\db1".
				int index = file.LastIndexOf("\\");
				fi.Name = file.Substring(index + 1);
				fi.Path = "MSExchange\\" + Environment.MachineName + "\\" + file.Substring(0, index);
				var versions = RetryProcessHelper.GetFileObject(fi, Environment.MachineName);
				if (versions.Length > 0)
				{
					try
					{
						// Only the newest version, the last array element, is deleted; a failed
						// delete is logged and the loop goes on to the next file.
						CommunicationService.Service.DeleteVersionEx(versions[versions.Length - 1], false);
					}
					catch (Exception ex)
					{
						EventLogWriter.WriteError("ExchangeBackupHelper::CleanUpFailedExchangeStoreBackup", ex,
							LogAction.Backup, LogType.Backup);
					}
				}
			}
		}

		public static FileInformation FormServerFileInformation(CustomFileInfo file)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info,
				new object[] { file.FullName }, "");
			string serverPath = BackupPathController.GetPluginServerPath(file, "MSExchange");
			return Common.BackupHelper.GetFileInformation(file, serverPath);
		}
	}
}
