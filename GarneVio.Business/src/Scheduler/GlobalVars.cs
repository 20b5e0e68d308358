/*
 * Event argument classes for scheduler notifications: free-text messages and warnings, running and
 * final size and file counts for a task being counted, and a task being added, updated or deleted.
 * TaskCountingData pairs a counting thread with a resource modification time. None of these types
 * has behavior; the code raising each event fills in its properties.
 */
using System;
using System.Threading;

namespace GarneVio.Business.Scheduler
{
    #region Event Args ---------------------------------------------

    public class BackupMessageNotificationArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BackupWarningNotificationArgs : EventArgs
    {
        public string Content { get; set; }
    }

    public class TaskCountingFinishedArgs : EventArgs
    {
        /// <summary>
        /// Carries the task object itself, whereas TaskCountingArgs identifies its task only by
        /// name.
        /// </summary>
        public Abstract.AbstractSchedulePluginTask Task { get; set; }

        public long Size { get; set; }

        public long FilesCount { get; set; }

    }

    public class TaskCountingArgs : EventArgs
    {
        public string TaskName { get; set; }

        public long Size { get; set; }

        public long FilesCount { get; set; }

    }
    #endregion

    #region Data -------------------------------------------------

    public class TaskCountingData
    {
        /// <summary>
        /// Public fields rather than properties; nothing in this class starts, joins or otherwise
        /// manages the thread.
        /// </summary>
        public Thread Thread;

        public DateTime ResourcesModified;

    }

    #endregion

    #region Args ------------------------------------------------------------

    public class TaskAddedOrUpdatedNotificationArgs : EventArgs
    {
        public string TaskId { get; set; }
        public bool IsActive { get; set; }
        public bool IsNew { get; set; }
    }

    public class TaskDeletedNotificationArgs : EventArgs
    {
        public string TaskId { get; set; }
    }

    #endregion
}
