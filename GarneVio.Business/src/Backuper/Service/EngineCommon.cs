/*
 * Prepares the shared process state and Windows privileges when a backup or restore starts, and
 * checks and logs the results of the pre- and post-scripts run around a task. Both start methods
 * reset the same BackupProcessState through SetProcessState; restore also marks the application as
 * restoring and raises restore-started on the notifier. The script helpers come in matching pairs
 * for backup and restore tasks, each delegating to private overloads that judge a single
 * ScriptRunResult.
 */
#region
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Entities.Settings;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Resources;
using GarneVio.Logging;
using GarneVio.Business.ResourceModel;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Entities.Logging;
using GarneVio.KnownObjects.Framework;
using GarneVio.Business.Common;
using GarneVio.Business.Scripts;
#endregion

namespace GarneVio.Business.Backuper.Service
{
    internal class EngineCommon
    {
        /// <summary>
        /// Windows privilege names handed to Win32Helper; backup enables only the first, restore
        /// enables both.
        /// </summary>
        private const string SE_BACKUP_NAME = "SeBackupPrivilege";
        private const string SE_RESTORE_NAME = "SeRestorePrivilege";

        private readonly INotifier subject;
        /// <summary>
        /// Received from the caller; SetProcessState overwrites its fields in place rather than
        /// replacing it.
        /// </summary>
        private BackupProcessState processState;

        public EngineCommon(INotifier subject, BackupProcessState processState)
        {
            this.subject = subject;
            this.processState = processState;
        }

        public void SetBackupState(AbstractSchedulePluginTask task, BackuperState state, BackuperStateStatus originalStatus)
        {
            // State is reset before privileges are touched, and privileges are requested only when
            // the UsePrivileges setting is on; this class never turns them off again.
            SetProcessState(state, originalStatus);
            if (ServiceSettingsEngine.Instance.Settings.UsePrivileges)
            {
                Win32Helper.SetPrivilege(SE_BACKUP_NAME, true);
            }
        }

        public void SetRestoreState(BackuperState state, BackuperStateStatus originalStatus, RestoreTask.RestoreTask task = null)
        {
            SetProcessState(state, originalStatus);
            if (ServiceSettingsEngine.Instance.Settings.UsePrivileges)
            {
                // Restore enables both privileges in a single call.
                string[] privileges = new[] { SE_BACKUP_NAME, SE_RESTORE_NAME };
                bool[] values = new[] { true, true };
                Win32Helper.SetPrivileges(privileges, values);
            }
            ApplicationStatus.Instance.IsRestoring = true;
            // task may be null when the caller passes none, and is forwarded as is.
            subject.Notify("restore-started", task);
        }

        /// <summary>
        /// Clears leftovers of a previous run so a new one does not start canceled, with an old
        /// exception or with a retry count; Status comes from the caller rather than being reset.
        /// </summary>
        private void SetProcessState(BackuperState state, BackuperStateStatus originalStatus)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { state, originalStatus.ToString() }, string.Empty);
            processState.State = state;
            processState.LastException = null;
            processState.RetryCount = 0;
            processState.CancelReason = null;
            processState.Canceled = false;
            processState.Status = originalStatus;
        }

        /// <summary>
        /// Write pre/post script errors to the log
        /// </summary>
        /// <param name="task">Backup task object.</param>
        /// <param name="currentResource">Resource of a backup file.</param>
        public void WritePrePostScriptErrorsToLog(AbstractSchedulePluginTask task, object currentResource)
        {
            // Returns early when both scripts are fine, so nothing is logged; otherwise each
            // failing result is written separately, post-script first, then pre-script.
            if (IsPrePostScriptCompletedSuccessfully(task))
            {
                return;
            }

            WritePrePostScriptErrorsToLog(task.PostScriptRunResult, ResourceStrings.GetString("LBLPOSTSCRIPT_TITLE"), currentResource);
            WritePrePostScriptErrorsToLog(task.PreScriptRunResult, ResourceStrings.GetString("LBLPRESCRIPT_TITLE"), currentResource);
        }

        /// <summary>
        /// Write pre/post script errors to the log
        /// </summary>
        /// <param name="task">RestoreTask object.</param>
        /// <param name="currentResource">Resource of a backup file.</param>
        public void WritePrePostScriptErrorsToLog(RestoreTask.RestoreTask task, object currentResource)
        {
            // Same order as the backup overload: post-script warning first, pre-script second.
            if (IsPrePostScriptCompletedSuccessfully(task))
            {
                return;
            }

            WritePrePostScriptErrorsToLog(task.PostScriptRunResult, ResourceStrings.GetString("LBLPOSTSCRIPT_TITLE"), currentResource);
            WritePrePostScriptErrorsToLog(task.PreScriptRunResult, ResourceStrings.GetString("LBLPRESCRIPT_TITLE"), currentResource);
        }

        /// <summary>
        /// Write pre/post script errors to the log
        /// </summary>
        /// <param name="scriptRunResult">ScriptRunResult class to check.</param>
        /// <param name="labelScriptTitle">Text label name.</param>
        /// <param name="currentResource">Resource of a backup file.</param>
        private void WritePrePostScriptErrorsToLog(ScriptRunResult scriptRunResult, string labelScriptTitle, object currentResource)
        {
            if (IsPrePostScriptCompletedSuccessfully(scriptRunResult))
            {
                return;
            }

            // The message starts with a space, then the title; a script that failed only by exit
            // code, for example ExitCode 1 with empty StandardError, still logs the title with no
            // error text.
            string error = string.Format(" {0} {1}", labelScriptTitle, scriptRunResult.StandardError);
            // The log type is chosen from the resource being processed.
            EventLogWriter.WriteWarning(error, LogAction.RunningScript, EventLogHelper.GetLogTypeForResource(currentResource));
        }

        /// <summary>
        /// Determine whether pre/post scripts executed with no errors.
        /// </summary>
        /// <param name="task">RestoreTask object.</param>
        public bool IsPrePostScriptCompletedSuccessfully(RestoreTask.RestoreTask task)
        {
            // Both results are always checked; a failure in either makes the whole task count as
            // failed.
            bool result = true;
            if (!IsPrePostScriptCompletedSuccessfully(task.PreScriptRunResult))
            {
                result = false;
            }
            if (!IsPrePostScriptCompletedSuccessfully(task.PostScriptRunResult))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Determine whether pre/post scripts executed with no errors.
        /// </summary>
        /// <param name="task">Backup task object.</param>
        public bool IsPrePostScriptCompletedSuccessfully(AbstractSchedulePluginTask task)
        {
            // Same rule as the restore overload, applied to a backup task's script results.
            bool result = true;
            if (!IsPrePostScriptCompletedSuccessfully(task.PreScriptRunResult))
            {
                result = false;
            }
            if (!IsPrePostScriptCompletedSuccessfully(task.PostScriptRunResult))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Checking the ScriptRunResult for errors.
        /// </summary>
        /// <param name="scriptRunResult">ScriptRunResult class to check.</param>
        private bool IsPrePostScriptCompletedSuccessfully(ScriptRunResult scriptRunResult)
        {
            // A missing result counts as success, so a task without scripts passes. Success needs
            // both a zero exit code and an empty StandardError; either one alone is not enough.
            if (scriptRunResult == null || (scriptRunResult.ExitCode == 0 && string.IsNullOrEmpty(scriptRunResult.StandardError)))
            {
                return true;
            }
            return false;
        }
    }
}
