using System;
using System.Threading.Tasks;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.BackupPluginTasks;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.Scripts;
using GarneVio.Entities.Settings;
using GarneVio.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;

namespace GarneVio.Business.Backuper.Common
{
    /// <summary>
    /// Present script handling methods.
    /// </summary>
    public class ScriptHelper
    {
        #region Constants
        /// <summary>
        /// Represent post script name constant
        /// </summary>
        public const string PostScriptName = "PostScript";

        /// <summary>
        /// Represent pre script name constant
        /// </summary>
        public const string PreScriptName = "PreScript";

        /// <summary>
        /// Represent message if backup script succeeded
        /// </summary>
        private const string BackupSuccessfulTemplate = "{0} in task {1} finished successfully";

        /// <summary>
        /// Represent error if backup script was failed
        /// </summary>
        private const string BackupFailedTemplate = "{0} in task '{1}' finished with error: {2}";

        /// <summary>
        /// Represent message if restore script succeeded
        /// </summary>
        private const string RestoreSuccessfulTemplate = "{0} during restore finished successfully";

        /// <summary>
        /// Represent error if restore script was failed
        /// </summary>
        private const string RestoreFailedTemplate = "{0} during restore finished with error: {1}";
        #endregion Constants

        /// <summary>
        /// The backup helper _instance.
        /// </summary>
        private static IBackupHelper backupHelperInstance;

        protected static IBackupHelper BackupHelperInstance
        {
            get
            {
                return backupHelperInstance ?? (backupHelperInstance = new BackupHelper());
            }
            set
            {
                backupHelperInstance = value;
            }
        }


        /// <summary>
        /// Process results of script running.
        /// </summary>
        /// <param name="task"> 
        /// Task to be processed.
        /// </param>
        /// <param name="scriptName"> 
        /// Name of the running script.
        /// </param>
        /// <param name="result"> 
        /// The result of script running.
        /// </param>
        public static void ProcessScriptRunResult(AbstractSchedulePluginTask task, 
            string scriptName, ScriptRunResult result)
        {
            var isFailed = false;
            string infoMsg = String.Format(BackupSuccessfulTemplate, scriptName, task.TaskName);

            if (result != null)
            {
                if ((result.ExitCode != 0) ||
                    !string.IsNullOrEmpty(result.StandardError))
                {
                    if (scriptName == PreScriptName)
                    {
                        if (!task.ContinueExecuting)
                        {
                            isFailed = true;
                            infoMsg = String.Format(BackupFailedTemplate, scriptName, task.TaskName, result.StandardError);
                            // indicate a pre-script failure or we will get misleading results such as wrongly assuming that a backup was successful
                            BackupHelperInstance.PrescriptFailed();
                        }
                    }
                    else
                    {
                        isFailed = true;
                        infoMsg = String.Format(BackupFailedTemplate, scriptName, task.TaskName, result.StandardError);
                    }
                  
                }

                if (KnownObjects.Framework.Singleton<ServiceSettingsEngine>.Instance.Settings.LogReports)
                {
                    if (isFailed)
                    {
                        EventLogWriter.Write(infoMsg, KnownObjects.LogAction.ScriptRun,
                            KnownObjects.LogType.GarneVio, KnownObjects.LogResult.Error);

                        throw new Exception(infoMsg);
                    }
                    EventLogWriter.Write(infoMsg, KnownObjects.LogAction.ScriptRun,
                        KnownObjects.LogType.GarneVio, KnownObjects.LogResult.Success);
                }           
            }
        }

        /// <summary>
        /// Process results of script running.
        /// </summary>
        /// <param name="task"> 
        /// Task to be processed.
        /// </param>
        /// <param name="scriptName"> 
        /// Name of the running script.
        /// </param>
        /// <param name="result"> 
        /// The result of script running.
        /// </param>
        internal static void ProcessScriptRunResult(RestoreTask.RestoreTask task, string scriptName, ScriptRunResult result)
        {
            string infoMsg = String.Format(RestoreSuccessfulTemplate, scriptName);

            if(task != null)
            {
                if (scriptName == PreScriptName)
                {
                    task.PreScriptRunResult = result;
                }
                else
                {
                    task.PostScriptRunResult = result;
                }
            }

            if (result != null)
            {
                if (result.ExitCode != 0)
                {
                    infoMsg = String.Format(RestoreFailedTemplate, scriptName, result.StandardError);

                    if (KnownObjects.Framework.Singleton<ServiceSettingsEngine>.Instance.Settings.LogReports)
                    {
                        EventLogWriter.Write(infoMsg, KnownObjects.LogAction.ScriptRun,
                        KnownObjects.LogType.GarneVio, KnownObjects.LogResult.Error);
                    }

                    throw new Exception(infoMsg);
                }
                if (KnownObjects.Framework.Singleton<ServiceSettingsEngine>.Instance.Settings.LogReports)
                {
                    EventLogWriter.Write(infoMsg, KnownObjects.LogAction.ScriptRun,
                        KnownObjects.LogType.GarneVio, KnownObjects.LogResult.Success);
                }
            }
        }

        internal static ScriptRunResult ExecuteScript(string script, string notification, INotifier subject)
        {
            ScriptRunResult result = null;
            if (!string.IsNullOrEmpty(script))
            {
                subject.Notify(notification, null);

                result = ScriptRunner.RunScript(script);
            }
            return result;
        }
    }
}
