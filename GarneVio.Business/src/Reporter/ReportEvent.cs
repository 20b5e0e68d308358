/*
 * Holds one entry of the report history: a backup or restore result with its message, status, task
 * details and creation time, plus localized captions for display. Entries order by EventDate
 * through CompareTo, which lets a list of them be sorted by time. Two entries count as equal when
 * their status, time, message and task name match.
 */
using System;
using GarneVio.Business.Backuper;
using GarneVio.Entities.Reporting;
using GarneVio.Resources;
using GarneVio.Reflection.Serialization.Specific;
using System.Xml.Serialization;

namespace GarneVio.Business.Reporter
{
    /// <summary>
    /// Parameterless callback that ReporterService raises after a report has been stored and saved.
    /// </summary>
    public delegate void ReportItemAdded();

    [Serializable]
    public class ReportEvent : IComparable
    {
        [XmlMemberStorage(XmlStorageMode.Elements)]
        private string message;
        /// <summary>
        /// Both value constructors set this from the local clock. It is the sort key in CompareTo
        /// and the only key ReporterService.RemoveReport matches on.
        /// </summary>
        public DateTime EventDate;
        private ReportType type;

        private string taskName;

        private DateTime taskCreationDate;

        private BackuperStateStatus status;
        
        private string taskId;

        private long processId;

        /// <summary>
        /// Leaves every field at its default, so EventDate is DateTime.MinValue and the strings are
        /// null until something assigns them.
        /// </summary>
        public ReportEvent()
        {
        }

        public ReportEvent(ReportType reportType, string report, string name, string taskId, DateTime date, BackuperStateStatus status, long processId)
        {
            message = report;
            EventDate = DateTime.Now;
            type = reportType;
            taskName = name;
            taskCreationDate = date;
            this.status = status;
            this.taskId = taskId;
            ProcessId = processId;
        }

        /// <summary>
        /// Shorter form for events not tied to a task: taskName and taskId stay null and
        /// TaskCreationDate stays DateTime.MinValue.
        /// </summary>
        public ReportEvent(ReportType reportType, string report, BackuperStateStatus status, long processId)
        {
            message = report;
            EventDate = DateTime.Now;
            type = reportType;
            this.status = status;
            ProcessId = processId;
        }

        /// <summary>
        /// Compares only EventDate. Anything that is not a ReportEvent, null included, throws
        /// ArgumentException rather than sorting first or last.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ReportEvent)
            {
                ReportEvent report = (ReportEvent)obj;
                return EventDate.CompareTo(report.EventDate);
            }
            else
                throw new ArgumentException("object is not a ReportEvent");
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public BackuperStateStatus Status
        {
            get
            {
                return status;
            }
        }

        public string TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }

        public long ProcessId
        {
            get { return processId; }
            set { processId = value; }
        }

        public string StatusCaption
        {
            get
            {
                // Maps the stored status to a localized caption. Completed uses the skipped-files
                // resource, and any status without a case yields an empty string.
                switch (status)
                {
                    case BackuperStateStatus.Completed:
                        return ResourceStrings.GetString("REPORT_STATUS_SKIPPEDFILES");
                    case BackuperStateStatus.Failed:
                        return ResourceStrings.GetString("REPORT_STATUS_FAILED");
                    case BackuperStateStatus.SuccessfullyCompleted:
                        return ResourceStrings.GetString("REPORT_STATUS_SUCCEED");
                    case BackuperStateStatus.UserCanceled:
                        return ResourceStrings.GetString("REPORT_STATUS_USERCANCELLED");
                    default:
                        return "";
                }
            }
        }

        public string TaskName
        {
            get
            {
                return taskName;
            }
        }

        public DateTime TaskCreationDate
        {
            get
            {
                return taskCreationDate;
            }
        }

        public string ReportType
        {
            get
            {
                // An unknown report type gives an empty caption instead of throwing.
                switch (type)
                {
                    case Entities.Reporting.ReportType.Backup:
                        return ResourceStrings.GetString("REPORTTYPE_BACKUP");
                    case Entities.Reporting.ReportType.Restore:
                        return ResourceStrings.GetString("REPORTTYPE_RESTORE");
                    default:
                        return "";
                }
               
            }
        }

        public ReportType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Equality ignores type, task id, process id and task creation date, so two events that
        /// differ only in those fields compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = false;
            if (obj is ReportEvent)
            {
                ReportEvent report = (ReportEvent) obj;
                result = report.status == status && report.EventDate == EventDate && report.Message == Message && report.TaskName == TaskName;
            }
            return result;
        }
    }
}
