/*
 * Keeps the in-memory list of schedule tasks, saves it, and on each Tick starts a backup for at
 * most one active task that its scheduler reports as due or expired. The constructor starts an
 * asynchronous Load, which replaces the task collection and raises TasksLoaded. Add, update and
 * delete go through Save, which encrypts map-drive info before serializing and then raises
 * TasksSaved. Tick checks settings, application status and whether another process holds the
 * global client mutex. When the client is running, an expired task may need the user's
 * confirmation through the ShouldRunExpiredTasks callback, and answers are remembered per task key
 * in answeredTasks and, for "to all" answers, in the answer field.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using GarneVio.Logging;
using GarneVio.Reflection;
using GarneVio.Resources;
using GarneVio.KnownObjects;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Client.Shared.Helpers;
using GarneVio.Business.Scheduler.Schedulers;
using GarneVio.Client.Shared;
using GarneVio.Entities.Settings;
using GarneVio.Business.Backuper.Service;
using GarneVio.Client.Shared.Generic;
using GarneVio.DomainObjects;
using GarneVio.Entities;

namespace GarneVio.Business.Scheduler
{
  public class SchedulerService : Singleton<SchedulerService>
  {
    #region EventHandlers

    public event EventHandler<BackupMessageNotificationArgs> BackupMessageNotification;
    public event EventHandler<BackupWarningNotificationArgs> BackupWarningNotification;
    public event EventHandler ScheduleNotification;
    public event EventHandler TasksLoaded;
    public event EventHandler TasksSaved;
    public event EventHandler<TaskAddedOrUpdatedNotificationArgs> TasksAddedOrUpdated;
    public event EventHandler<TaskDeletedNotificationArgs> TasksDeleted; 
    
    #endregion EventHandlers

    #region Fields
    /// <summary>
    /// Starts as an empty collection so that locking and iterating work before Load finishes; Load
    /// then swaps in a new instance, and the methods below lock on whichever instance is current.
    /// </summary>
    private ScheduleTasks tasks = new ScheduleTasks();
    private bool backupDialogOpened;
    /// <summary>
    /// Maps GenerateHashKeyForTask keys to the task's NextStart at the time the user declined it; a
    /// present key makes CanProcessTask refuse an Expired reason for that task.
    /// </summary>
    private Hashtable answeredTasks;
    /// <summary>
    /// Holds across ticks; only BackupMissedTask sets it, and only to YesToAll or NoToAll, after
    /// which no more prompts are shown.
    /// </summary>
    private BackupRunAnswers answer = BackupRunAnswers.No;
    /// <summary>
    /// Keys of tasks seen as expired; null until UpdateTrullyExpiredTask or ShouldBackupTask first
    /// fills it, and Tick uses it to tell a real missed run from a plain due one.
    /// </summary>
    private ArrayList trullyExpiredTask;
    /// <summary>
    /// Compared with the DelayBeforeBackupStart setting so that no backup starts too soon after the
    /// service comes up while the client runs.
    /// </summary>
    private DateTime serviceStartedTime;
    private bool isTasksLoaded;
    private string selectedTaskName;
    private int activeClientProcessID;
    
    #endregion

    #region Properties

    public ScheduleTasks Tasks
    {
      get { return tasks; }
    }

    public bool IsTasksLoaded
    {
      get { return isTasksLoaded; }
    }

    /// <summary>
    /// True when at least one task is active, false for an empty collection.
    /// </summary>
    public bool AllTaskActive
    {
      get
      {
        bool AllTaskActive = false;
        lock (tasks)
        {
          foreach (AbstractSchedulePluginTask task in tasks)
          {
            if (task.Active)
            {
              AllTaskActive = true;
              break;
            }
          }
        }

        return AllTaskActive;
      }
    }

    public int ActiveClientProcessID
    {
      set { activeClientProcessID = value; }
      get { return activeClientProcessID; }
    }

    /// <summary>
    /// Returns the first task flagged Started, or null; SetRunningTask keeps at most one task
    /// flagged.
    /// </summary>
    public AbstractSchedulePluginTask CurrentTask
    {
      get
      {
        AbstractSchedulePluginTask task = null;
        lock (tasks)
        {
          foreach (AbstractSchedulePluginTask schedTask in tasks)
          {
            if (schedTask.Started)
            {
              task = schedTask;
              break;
            }
          }
        }
        return task;
      }
    }
    #endregion

    private SchedulerService()
    {
      answeredTasks = new Hashtable();
      serviceStartedTime = DateTime.Now;
      isTasksLoaded = false;
      // Loading runs asynchronously, so the constructor returns with IsTasksLoaded false and an
      // empty Tasks until Load publishes the real collection.
      MakeLoadThreaded();
      Singleton<TaskSizeCounting>.Instance.Init();
    }

    private void MakeLoadThreaded()
    {
      Action loadInThreadAction = new Action(LoadInThread);
      // EndInvoke is never called, so LoadInThread has to catch and report its own exceptions.
      loadInThreadAction.BeginInvoke(null, null);
    }

    

    public string GetSelectedTaskName
    {
      get { return selectedTaskName; }
      set { selectedTaskName = value; }
    }

    public void AddOrUpdateTask(AbstractSchedulePluginTask task, string originalTaskName)
    {
      var schedulePluginTask = Tasks.GetTask(originalTaskName);
      // Taken before the collection changes, because afterwards the lookup would always find the
      // task.
      var isNew = schedulePluginTask == null;
        Tasks.AddOrUpdateTask(task, originalTaskName);
        ResetUsnJournalData(task);
        Save();

        // Looks the task up again by its current name so that size counting works on the instance
        // the collection now holds, which also covers a rename.
        Singleton<TaskSizeCounting>.Instance.StartCounting(Tasks.GetTask(task.TaskName));

        NotifyTaskAddedOrUpdated(task.Id, task.Active, isNew);
    }

    /// <summary>
    /// The task must exist: its Id is read before Delete so that the deletion notification can
    /// still carry it.
    /// </summary>
    public void DeleteTask(string taskName)
    {
      var scheduleTask = Tasks.GetTask(taskName);
      var id = scheduleTask.Id;

      this.Tasks.Delete(taskName);

      Save();

      NotifyTasksDeleted(id);
    }

    public void NotifyBAApp()
    {
        if (this.ScheduleNotification != null)
        {
            this.ScheduleNotification(this, EventArgs.Empty);
        }
    }

    public void LogMessage(bool rootLogger, string message)
    {
      if (rootLogger)
        DiagnosticsService.Instance.Log(DiagnosticLevel.Fine, message);
      else
        DiagnosticsService.GetDiagnosticsService(LoggerInstance.Scheduler).Log(DiagnosticLevel.Fine, message);
    }

    public void BackupTask(AbstractSchedulePluginTask task, bool addReport, bool runInThread)
    {
      LogMessage(false, "Calling BackupTask; task = " + task.TaskName);
      BackupService.Instance.BackupResources(task, addReport, runInThread);
    }

    public void BackupTask(AbstractSchedulePluginTask task, bool addReport)
    {
      BackupTask(task, addReport,true);
    }

    public void BackupTask(AbstractSchedulePluginTask task)
    {
      BackupTask(task, true,true);
    }

    /// <summary>
    /// Stores the machine name in the settings and in the backup service before running the task by
    /// name.
    /// </summary>
    public void BackupTask(string taskname, string machineName)
    {
        ServiceSettingsEngine.Instance.Settings.SetComputerName(machineName);
        BackupService.Instance.MachineName = machineName;
        BackupService.Instance.ComputerName = machineName;

        BackupTask(taskname);
    }

    /// <summary>
    /// Runs the backup on the calling thread; an unknown name only writes a warning to the event
    /// log.
    /// </summary>
    public void BackupTask(string taskname)
    {
      AbstractSchedulePluginTask task = tasks.GetTask(taskname);

      if (task != null)
        BackupTask(task,true,false);//Start backup in main thread
      else
      {
        string message = ResourceStrings.GetString("CONSOLE_CANT_FIND_THE_TASK") + "\n\r" + taskname;
        EventLogWriter.WriteWarning(message, new Exception(message), LogAction.InternalError, LogType.SchedulerService);
      }
    }

    #region Background Machine
    /// <summary>
    /// Planed means the scheduler can start the task now; Expired means a due time passed without a
    /// run.
    /// </summary>
    enum BackupTaskReason
    {
      None,
      Expired,
      Planed
    }

    /// <summary>
    /// Checks run in order: user migration, scheduler switched off, backup or restore already
    /// running or status offline, then the client-only delay and open-dialog checks. The first
    /// qualifying task in collection order wins. A service tick with no client running backs up at
    /// once without prompting; otherwise an expired task may go through BackupMissedTask.
    /// </summary>
    public void Tick(bool windowsService)
    {
        if (!RegistryHelper.IsUserMigrated())
        {
            LogMessage(false, "Tick started------------------------------");

            #region Conditions for non-backup

            if (!ServiceSettingsEngine.Instance.Settings.SchedulerActive)
            {
                LogMessage(false, "!ServiceSettingsEngine.Instance.Settings.SchedulerActive");
                return;
            }

            if (ApplicationStatus.Instance.IsProcessingBackupOrRestore || !ApplicationStatus.Instance.IsStatusOnline)
            {
                LogMessage(false, "ApplicationStatus.Instance.IsProcessingBackupOrRestore || !ApplicationStatus.Instance.IsStatusOnline");
                return;
            }
            #endregion

            if (IsClientRunning())
            {
                LogMessage(false, "Client is running - true");

                #region Conditions for non-backup while client is running
                TimeSpan timeAfterStart = DateTime.Now - this.serviceStartedTime;

                // Example: with a delay of 60 and a service started 30 seconds ago, 30 <= 60 and
                // the tick returns without a backup.
                if (timeAfterStart.TotalSeconds <= ServiceSettingsEngine.Instance.Settings.DelayBeforeBackupStart)
                {
                    LogMessage(false, "timeAfterStart.TotalSeconds <= ServiceSettingsEngine.Instance.Settings.DelayBeforeBackupStart");
                    return;
                }

                // Set while the missed-task prompt is open, so a later Tick does not raise a
                // second prompt over it.
                if (backupDialogOpened)
                {
                    LogMessage(false, "backupDialogOpened");
                    return;
                }
                #endregion
            }

            if (tasks == null)
            {
                LogMessage(false, "Loading tasks");
                Load();
            }

            // Takes a snapshot of expired tasks only on the first tick that sees the client; after
            // that the list grows only through ShouldBackupTask.
            if (IsClientRunning() && trullyExpiredTask == null)
            {
                LogMessage(false, "Updating truly expired tasks");
                UpdateTrullyExpiredTask();
            }

            AbstractSchedulePluginTask executionTask = null;
            BackupTaskReason reason = BackupTaskReason.None;

            // reason is left from the last task checked, which is the selected task's reason
            // because the loop breaks right after choosing it.
            lock (tasks)
            {
                LogMessage(false, "Tasks: ");
                foreach (AbstractSchedulePluginTask task in tasks)
                {
                    LogMessage(false, "Task " + task.TaskName);
                    LogMessage(false, "task.Started " + task.TaskName);
                    LogMessage(false, "task.Editing " + task.Editing);
                    if (task.Active && !task.Started && !task.Editing)
                    {
                        reason = ShouldBackupTask(task);
                        LogMessage(false, "Reason: " + reason);

                        if (reason != BackupTaskReason.None)
                        {
                            LogMessage(false, "reason != BackupTaskReason.None // TRUE");
                            if (CanProcessTask(task, reason))
                            {
                                LogMessage(false, "Found task to backup: " + task.TaskName);
                                executionTask = task;
                                break;
                            }
                        }
                    }
                }
            }

            if (executionTask != null)
            {
                if (windowsService && !IsClientRunning())
                {
                    LogMessage(false, "Client work as windows service");
                    LogMessage(false, "Success backup is due to start: " + executionTask.TaskName);
                    BackupTask(executionTask);
                }
                else
                {
                    LogMessage(false, "GUI is Running");

                    // An Expired task whose key was never recorded is handled like a planned run
                    // and starts without a prompt.
                    if (reason == BackupTaskReason.Expired && !IsTrullyExpired(executionTask))
                        reason = BackupTaskReason.Planed;

                    if (reason == BackupTaskReason.Expired)
                    {
                        LogMessage(false, "Backup of a missed task");
                        BackupMissedTask(reason, executionTask);
                    }
                    else
                    {
                        LogMessage(false, "Backup is due to start");
                        BackupTask(executionTask);
                    }
                }
            }
        }
        else
        {
            LogMessage(false, "Tasks converted to backup plans");
        }
    }

    /// <summary>
    /// Tries to take the named global mutex for 100 ms. If it is taken, no other process holds it,
    /// so it is released and false is returned; a timeout means another process holds it. An
    /// abandoned mutex counts as not running, and any other error counts as running, which sends
    /// Tick down the client path with its delay and prompting.
    /// </summary>
    public static bool IsClientRunning()
    {
        try
        {
          using (Mutex clientRunningMutex = new Mutex(false, "Global\\GarneVio.SingleMutex"))
          {
            bool acquired = clientRunningMutex.WaitOne(100, false);
            if (acquired)
              clientRunningMutex.ReleaseMutex();
            return !acquired;
          }
        }
        catch (AbandonedMutexException)
        {
          return false;
        }
        catch (Exception e)
        {
          EventLogWriter.WriteError("Error checking if client is running", e, LogAction.Common, LogType.SchedulerService);
          return true;
        }
    }

    /// <summary>
    /// Returns false while the list has not been built.
    /// </summary>
    bool IsTrullyExpired(AbstractSchedulePluginTask task)
    {
      bool result = false;

      if (trullyExpiredTask != null)
        result = trullyExpiredTask.Contains(GenerateHashKeyForTask(task));

      LogMessage(false, "IsTrullyExpired = " + result + " task = " + task.TaskName);
      return result;
    }

    /// <summary>
    /// Rebuilds the list from every task that is expired right now, dropping keys recorded earlier.
    /// </summary>
    void UpdateTrullyExpiredTask()
    {
      trullyExpiredTask = new ArrayList();

      foreach (AbstractSchedulePluginTask task in tasks)
      {
        if (task.IsExpired)       
          trullyExpiredTask.Add(GenerateHashKeyForTask(task));       
      }
    }

    /// <summary>
    /// A Planed reason is always allowed. An Expired reason is allowed only if the task's key has
    /// no recorded answer, missed-task backup is on, and confirmation is not required while the
    /// client is absent. Example: Expired, unanswered, both settings on and no client gives false;
    /// with the client running it gives true, and BackupMissedTask then prompts.
    /// </summary>
    bool CanProcessTask(AbstractSchedulePluginTask task, BackupTaskReason reason)
    {
      LogMessage(false, "SchedulerService: CanProcessTask");
      bool backupMissedTasks = ServiceSettingsEngine.Instance.Settings.MissedTasksBackup;
      bool confirmMissedTasks = ServiceSettingsEngine.Instance.Settings.ConfirmMissedTaskStart;

      LogMessage(false, "Calling; CanProcessTask");

      bool isPlaned = reason == BackupTaskReason.Planed;
      LogMessage(false, "is planned: " + isPlaned);

      bool taskStartConfirmed = reason == BackupTaskReason.Expired && !answeredTasks.Contains(GenerateHashKeyForTask(task));
      LogMessage(false, "taskStartConfirmed: " + taskStartConfirmed);
      LogMessage(false, "backupMissedTasks: " + backupMissedTasks);
      LogMessage(false, "IsClientRunning: " + IsClientRunning());
      LogMessage(false, "confirmMissedTasks: " + confirmMissedTasks);
      

      if (taskStartConfirmed)
      {
        if (!backupMissedTasks || (!IsClientRunning() && confirmMissedTasks == true))
          taskStartConfirmed = false;
      }
      LogMessage(false, "CanProcessTask; task = " + task.TaskName + " isPlaned = " + isPlaned + " || taskStartConfirmed = " + taskStartConfirmed);
      return isPlaned || taskStartConfirmed;
    }

    /// <summary>
    /// A stored "to all" answer decides at once; NoToAll records the task so that CanProcessTask
    /// skips it until its key changes. With missed-task backup off, nothing happens.
    /// </summary>
    void BackupMissedTask(BackupTaskReason reason, AbstractSchedulePluginTask task)
    {
      LogMessage(false, "Calling; BackupMissedTask reason = " + reason + " task = " + task);

      #region YesToAllSave
      if (answer == BackupRunAnswers.YesToAll)
      {
        LogMessage(false, "BackupMissedTask; BackupRunAnswers.YesToAll");
        BackupTask(task);
        return;
      }
      #endregion

      #region NoToAlLSave
      if (answer == BackupRunAnswers.NoToAll)
      {
        LogMessage(false, "BackupMissedTask; BackupRunAnswers.NoToAll");
        AddTaskToAnsweredTasks(task);
        return;
      }
      #endregion

      if (ServiceSettingsEngine.Instance.Settings.MissedTasksBackup)
      {
        if (ServiceSettingsEngine.Instance.Settings.ConfirmMissedTaskStart)
        {
          LogMessage(false, "BackupMissedTask; confirm the enduser for starting the missed task");
          try
          {
            backupDialogOpened = true;
            // No or NoToAll records the task, YesToAll or Ok backs it up, and only the "to all"
            // answers are stored. Any other answer neither records nor backs up the task, so it
            // can be offered again on a later tick.
            BackupRunAnswers taskAnswer = RaiseShouldRunExpiredTasks(task.TaskName);

            if (taskAnswer == BackupRunAnswers.No || taskAnswer == BackupRunAnswers.NoToAll)
            {
                AddTaskToAnsweredTasks(task);
            }

            if (taskAnswer == BackupRunAnswers.YesToAll || taskAnswer == BackupRunAnswers.Ok)
            {
                BackupTask(task);
            }

            if (taskAnswer == BackupRunAnswers.YesToAll || taskAnswer == BackupRunAnswers.NoToAll)
            {
                answer = taskAnswer;
            }
          }
          finally
          {
            // Cleared even if the prompt or the backup throws, otherwise every later client tick
            // would stop at the dialog check.
            backupDialogOpened = false;
          }
        }
        else
        {
          LogMessage(false, "BackupMissedTask; No confirmation needed: Start the backup");
          BackupTask(task);
        }
      }
    }

    /// <summary>
    /// Asks for a decision on one missed task, identified by name.
    /// </summary>
    public Func<string, BackupRunAnswers> ShouldRunExpiredTasks{get;set;}

    /// <summary>
    /// Returns No when no callback is set or when it throws, so the task is then recorded as
    /// declined.
    /// </summary>
    BackupRunAnswers RaiseShouldRunExpiredTasks(string taskName)
    {
      var shouldRunExpiredTask = BackupRunAnswers.No;
      if (ShouldRunExpiredTasks != null)
      {
          try
          {
              shouldRunExpiredTask = ShouldRunExpiredTasks(taskName);
          }
          catch (Exception)
          {
          }
      }

      return shouldRunExpiredTask;
    }
    /// <summary>
    /// CanStart gives Planed. Otherwise an expired task gives Expired, unless it is a Once task
    /// whose single run is already done. Example: an expired daily task that cannot start gives
    /// Expired; an expired Once task with RunOnceDone true gives None. An expired task that cannot
    /// start also has its key recorded as truly expired.
    /// </summary>
    BackupTaskReason ShouldBackupTask(AbstractSchedulePluginTask task)
    {
      LogMessage(false, "Calling: ShouldBackupTask task = " + task.TaskName);

      BackupTaskReason result = BackupTaskReason.None;

      bool canStart = task.RealScheduler.CanStart;
      if (canStart)
      {
          Tracing.Instance.TraceMessage(task.TaskName +" can Start");
      }
      LogMessage(false, "canStart = " + canStart + " task = " + task.TaskName);

      bool expired = task.IsExpired;
      LogMessage(false, "expired = " + expired + " task = " + task.TaskName);

      if (expired)
      {
          Tracing.Instance.TraceMessage(task.TaskName + " is Expired");

        if (!canStart && !IsTrullyExpired(task))
        {
          LogMessage(false, "Add task to trullyExpiredTask");
          if (trullyExpiredTask == null)
          {
            LogMessage(false, "trullyExpiredTask == null => instantiate arraylist");
            trullyExpiredTask = new ArrayList();
          }

          trullyExpiredTask.Add(GenerateHashKeyForTask(task));
        }
      }

      // The cast to OnceScheduler runs only when ScheduleType is Once, because the || stops at the
      // first true part.
      if (expired && (task.RealScheduler.ScheduleType != ScheduleType.Once || !((OnceScheduler)task.RealScheduler).RunOnceDone) || canStart )
      {
          result = canStart ? BackupTaskReason.Planed : BackupTaskReason.Expired;
      }

      LogMessage(false, "reason = " + result + " task = " + task.TaskName);
      return result;
    }

    string GenerateHashKeyForTask(AbstractSchedulePluginTask task)
    {
      // NextDueMoment is part of the key, so once the scheduler moves to the next due moment the
      // key changes and earlier answers and expiry marks no longer match. Dates are formatted with
      // the current culture.
      string result = string.Format("Name({0})-CreationDate({1})-NextDueMoment({2})", task.TaskName, task.CreationDate, task.RealScheduler.NextDueMoment);

      return result;
    }

    void AddTaskToAnsweredTasks(AbstractSchedulePluginTask task)
    {
      LogMessage(false, "Calling AddTaskToAnsweredTasks; task = " + task.TaskName);
      string key = GenerateHashKeyForTask(task);

      // A repeated answer overwrites the stored NextStart instead of adding a duplicate key.
      if (!answeredTasks.Contains(key))
        answeredTasks.Add(key, task.NextStart());
      else
        answeredTasks[key] = task.NextStart();
    }

    /// <summary>
    /// Runs under the lock of the old collection. It deserializes, decrypts map-drive info, clears
    /// Started flags left from an earlier run, and stamps an unset LastSchedulingModified with the
    /// current time. An exception in that loop is reported, and the partly processed collection is
    /// still published. TasksLoaded is raised after the lock is released.
    /// </summary>
    public void Load()
    {
      lock (tasks)
      {
        LogMessage(false, "Start loading.........");
        DateTime timeBeforeLoading = DateTime.Now;
        ScheduleTasks loadedTasks;
        new SchedulerSerializer().LoadTasks(out loadedTasks);
        DateTime timeAfterLoading = DateTime.Now;
        LogMessage(false, "Loading finished. Load time - " + timeAfterLoading.Subtract(timeBeforeLoading));

        try
        {
          foreach (AbstractSchedulePluginTask task in loadedTasks)
          {
            task.DecryptMapDrivesInfo();
            task.Started = false;
            if (task.RealScheduler != null && task.RealScheduler.LastSchedulingModified == DateTime.MinValue)
              task.RealScheduler.LastSchedulingModified = DateTime.Now;
          }
        }
        catch (Exception ex)
        {
          DiagnosticsService.GetDiagnosticsService(LoggerInstance.Scheduler).ReportDiagnosticsInfo(DiagnosticLevel.Fine,
            new object[0],
            "Thread name: " + Thread.CurrentThread.Name,
            ex.ToString(),
            ex.StackTrace);
        }
        tasks = loadedTasks;
        isTasksLoaded = true;
      }

      FireTasksLoadedEvent();
    }

    private void LoadInThread()
    {
      // Gives up the rest of the time slice before loading.
      Thread.Sleep(0);
      try
      {
        Load();
      }
      catch (Exception ex)
      {
        DiagnosticsService.GetDiagnosticsService(LoggerInstance.Scheduler).ReportDiagnosticsInfo(DiagnosticLevel.Fine,
          new object[0],
          "Thread name: " + Thread.CurrentThread.Name,
          ex.ToString(),
          ex.StackTrace);
      }
    }

    /// <summary>
    /// Map-drive info is encrypted on every task before the collection is serialized; TasksSaved is
    /// raised outside the lock.
    /// </summary>
    public void Save()
    {
      lock (tasks)
      {
        foreach (AbstractSchedulePluginTask task in tasks)
        {
          task.CryptMapDrivesInfo();
        }
        new SchedulerSerializer().SaveTasks(tasks);
      }
      FireTasksSavedEvent();
    }
    #endregion

    public void NotifyTasksDeleted(string taskId)
    {
        if (this.TasksDeleted != null)
        {
            TasksDeleted(this, new TaskDeletedNotificationArgs { TaskId = taskId });
        }
    }

    public void NotifyTaskAddedOrUpdated(string taskId,bool isActive,bool isNew)
    {
        if (this.TasksAddedOrUpdated != null)
        {
            TasksAddedOrUpdated(this, new TaskAddedOrUpdatedNotificationArgs {TaskId = taskId,IsActive = isActive,IsNew = isNew});
        }
    }

    public void FireBackupMessageNotification(string message)
    {
        if (this.BackupMessageNotification != null)
        {
            BackupMessageNotification(this, new BackupMessageNotificationArgs { Message = message});
        }
    }

    public void FireBackupWarningNotification(string content)
    {
        if (this.BackupWarningNotification != null)
        {
            BackupWarningNotification(this, new BackupWarningNotificationArgs { Content = content});
        }
    }

    /// <summary>
    /// Exceptions from TasksLoaded handlers are swallowed.
    /// </summary>
    private void FireTasksLoadedEvent()
    {
      try
      {
        if (TasksLoaded != null)
          TasksLoaded(this, EventArgs.Empty);
      }
      catch (Exception)
      { }
    }

    /// <summary>
    /// Exceptions from TasksSaved handlers are not caught here, so they reach Save's caller, such
    /// as AddOrUpdateTask or DeleteTask.
    /// </summary>
    private void FireTasksSavedEvent()
    {
      if (TasksSaved != null)
        TasksSaved(this, EventArgs.Empty);
    }

    /// <summary>
    /// DateTime.MaxValue stands for "nothing scheduled", both before loading and when no task has a
    /// next start.
    /// </summary>
    public DateTime GetNearestTaskStartTime()
    {
      if (isTasksLoaded)
      {
        AbstractSchedulePluginTask task;
        Tasks.GetNextStartedTask(out task);
        if (task != null)
          return task.NextStart();
      }

      return DateTime.MaxValue;
    }

    /// <summary>
    /// After all tasks are cleared, only the first task with a matching name is flagged; an unknown
    /// name leaves none started, which makes every active task eligible in Tick again.
    /// </summary>
    public void SetRunningTask(string taskName)
    {
      lock (tasks)
      {
        //first - stop all task in collection
        foreach (AbstractSchedulePluginTask task in tasks)
          task.Started = false;

        foreach (AbstractSchedulePluginTask task in tasks)
        {
          if (task.TaskName == taskName)
          {
            task.Started = true;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Tick skips a task while Editing is true.
    /// </summary>
    public void SetEditingStatus(string taskName, bool editing)
    {
      lock (tasks)
      {
        foreach (AbstractSchedulePluginTask task in tasks)
        {
          if (task.TaskName == taskName)
          {
            task.Editing = editing;
            break;
          }
        }
      }
    }

        /// <summary>
        /// Resets every task, then saves once.
        /// </summary>
        public void ResetAllUsnJournalData()
        {
            ResetUsnJournalData();

            Save();
        }

        /// <summary>
        /// A null task means all tasks. Each task runs the plugin command "ResetUsnJournal" with an
        /// empty argument over a copied list; this method does not save, so callers call Save.
        /// </summary>
        public void ResetUsnJournalData(AbstractSchedulePluginTask task = null)
        {
            var taskList = new List<AbstractSchedulePluginTask>();

            if (task != null)
            {
                taskList.Add(task);
            }
            else
            {
                taskList.AddRange(this.Tasks);
            }

            taskList.ForEach(item => item.PluginTask.Execute("ResetUsnJournal", String.Empty));

           
        }
  }
}
