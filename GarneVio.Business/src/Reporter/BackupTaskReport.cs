/*
 * Builds report events for backup and restore runs and hands them to ReporterService.Instance.
 * Backup reports carry the task's name, id and creation date taken from the
 * AbstractSchedulePluginTask. Restore reports carry only the text, status and process id. A shared
 * instance is exposed through Instance, though the public constructor also allows separate
 * instances.
 */
using System;
using GarneVio.Entities.Reporting;
using GarneVio.Business.Backuper;
using GarneVio.Business.Scheduler.Abstract;

namespace GarneVio.Business.Reporter
{
    public class BackupTaskReport
    {
        private static BackupTaskReport instance = new BackupTaskReport();

        public BackupTaskReport()
        {
        }

        public static BackupTaskReport Instance { get { return instance; } }

        private void AddReport(ReportType reportType, string report, 
            BackuperStateStatus status,long processId)
        {
            ReporterService.Instance.AddReport(new ReportEvent(reportType, report, status, processId));
        }

        private void AddReport(ReportType reportType, string report,
            string taskName, string taskId, DateTime taskCreationDate,  
            BackuperStateStatus status, long processId)
        {
            ReporterService.Instance.AddReport(new ReportEvent(reportType, report, taskName, taskId, taskCreationDate, status, processId));
        }
        
        public void AddBackupReport(string report, AbstractSchedulePluginTask task, BackuperStateStatus status, long processId)
        {
            // task must not be null, since its name, id and creation date are read here.
            AddReport(ReportType.BackupEvent, report, task.TaskName, task.Id, task.CreationDate, status, processId);
        }

        public void AddRestoreReport(string report,
            BackuperStateStatus status, long processId)
        {
            AddReport(ReportType.RestoreEvent, report, status, processId);
        }
    }
}
