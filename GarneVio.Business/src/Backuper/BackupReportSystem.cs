/*
 * Collects a single process-wide report of a backup or restore run. InitReport attaches the shared
 * instance to the backup service's subject on first use, then resets every counter and the header.
 * The service's notifications then reach Update, which keeps only SkipInfo payloads sent under the
 * two warning modes. UpdateReport overwrites the running totals and CompleteReport stamps the end
 * status and time. GetReport renders the header, timings, totals, result and skipped list as
 * localized text lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Entities.Logging;
using GarneVio.Interfaces;
using GarneVio.Resources;

namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// Report of the running backup or restore process: what was asked, what was sent or received, what was skipped
    /// (the "backup-warning" and "restore-warning" notifications that carry a SkipInfo) and how it ended.
    /// </summary>
    public class BackupReportSystem : IObserver
    {
        /// <summary>
        /// One shared report; InitReport clears it, so starting a new run replaces the previous
        /// run's content.
        /// </summary>
        private static readonly BackupReportSystem instance = new BackupReportSystem();
        /// <summary>
        /// Also serves as the lock object for InitReport, Update and the listing of skipped entries
        /// in GetReport.
        /// </summary>
        private readonly List<SkipInfo> skippedResources = new List<SkipInfo>();
        private readonly StringBuilder header = new StringBuilder();
        /// <summary>
        /// Set once the instance is attached to the service subject, so later InitReport calls do
        /// not attach it again.
        /// </summary>
        private bool attached;
        private DateTime startTime, endTime;
        private long totalFiles, totalSize, processedSize, sentSize, changedFiles;
        private string resultMessage;

        public static BackupReportSystem Instance { get { return instance; } }

        public long ProcessId { get; private set; }

        public BackuperStateStatus ReportStatus { get; private set; }

        public IList<SkipInfo> SkippedResources { get { return skippedResources; } }

        public int SkippedResourceCount { get { return skippedResources.Count; } }

        public void InitReport(string account, string computerName, string osName, AbstractSchedulePluginTask task, string location, bool byDate, long processId)
        {
            lock (skippedResources)
            {
                if (!attached)
                {
                    BackupService.Instance.Subject.Attach(this);
                    attached = true;
                }

                skippedResources.Clear();
                // Truncates the header builder in place instead of allocating a new one.
                header.Length = 0;
                ProcessId = processId;
                ReportStatus = BackuperStateStatus.Unknown;
                startTime = DateTime.Now;
                // Counters start at zero; UpdateReport later replaces them wholesale rather than
                // adding to them.
                totalFiles = totalSize = processedSize = sentSize = changedFiles = 0;
                resultMessage = null;
                AddLine("REPORT_ACCOUNT", account);
                AddLine("REPORT_OS", computerName + ", " + osName);
                if (task != null)
                {
                    AddLine("REPORT_BACKUPTASKHEADER", task.TaskName);
                }

                // A by-date selection is marked by suffixing " (by date)" to the location, e.g.
                // "D:\Data" becomes "D:\Data (by date)".
                AddLine("REPORT_SELECTEDSOURCES", location + (byDate ? " (by date)" : string.Empty));
            }
        }

        public void SetRestoreTask(RestoreTask.RestoreTask task)
        {
            if (task != null && task.RestoreFileVersion != null)
            {
                // Goes into the header, so it must be called after InitReport, which clears the
                // header.
                AddLine("REPORT_FILES", task.RestoreFileVersion.fullName);
            }
        }

        /// <summary>
        /// Values are absolute snapshots: each call replaces the previous ones, so callers pass
        /// running totals, not increments.
        /// </summary>
        public void UpdateReport(long files, long size, long processed, long sent, long changed)
        {
            totalFiles = files;
            totalSize = size;
            processedSize = processed;
            sentSize = sent;
            changedFiles = changed;
        }

        public void CompleteReport(BackuperStateStatus status)
        {
            ReportStatus = status;
            endTime = DateTime.Now;
        }

        public void CompleteReport(Exception reason)
        {
            // A null reason leaves no message and, not being a UserCancelException, yields Failed.
            resultMessage = reason == null ? null : reason.Message;
            CompleteReport(reason is UserCancelException ? BackuperStateStatus.UserCanceled : BackuperStateStatus.Failed);
        }

        /// <summary>
        /// The report text; for a backup the sizes read "uploaded", for a restore "downloaded".
        /// </summary>
        public string GetReport(bool isBackup)
        {
            var report = new StringBuilder(header.ToString());
            Append(report, "REPORT_START", startTime);
            Append(report, "REPORT_END", endTime);
            // Duration is the difference of the two stamps, so it is meaningful only once
            // CompleteReport has set endTime.
            Append(report, "REPORT_DURATION", endTime - startTime);
            Append(report, "REPORT_FILETOTAL", totalFiles);
            Append(report, isBackup ? "REPORT_SIZETOTAL" : "REPORT_RESTORESIZETOTAL", totalSize);
            Append(report, isBackup ? "REPORT_SIZEUPLOADED" : "REPORT_SIZEDOWNLOADED", sentSize);
            // Changed-file count and processed size appear only in a backup report.
            if (isBackup)
            {
                Append(report, "REPORT_FILECHANGED", changedFiles);
                Append(report, "REPORT_SIZECHANGED", processedSize);
            }

            // Enum name plus an optional message, e.g. Failed with message "Disk full" gives
            // "Failed - Disk full".
            Append(report, "REPORT_RESULTHEADER", ReportStatus + (resultMessage == null ? string.Empty : " - " + resultMessage));
            if (skippedResources.Count > 0)
            {
                Append(report, "REPORT_SKIPPED_FILES", skippedResources.Count);
                lock (skippedResources)
                {
                    // Each SkipInfo is listed by its ToString text, indented by two spaces.
                    skippedResources.ForEach(s => report.AppendLine("  " + s));
                }
            }

            return report.ToString();
        }

        public void Update(ISubject subject, string mode, object data)
        {
            var skipInfo = data as SkipInfo;
            // Other modes and other payload types are ignored, so only warnings carrying a
            // SkipInfo count as skipped.
            if (skipInfo != null && (mode == "backup-warning" || mode == "restore-warning"))
            {
                lock (skippedResources)
                {
                    skippedResources.Add(skipInfo);
                }
            }
        }

        private void AddLine(string key, object value)
        {
            Append(header, key, value);
        }

        private static void Append(StringBuilder text, string key, object value)
        {
            // Every report line is the localized text for the key, one space, then the value's
            // ToString.
            text.AppendLine(ResourceStrings.GetString(key) + " " + value);
        }
    }
}
