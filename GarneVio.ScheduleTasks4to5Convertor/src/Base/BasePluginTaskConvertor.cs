/*
 * Turns one old-format ScheduleTask into one SchedulePluginTaskDo whose PluginTask starts as a
 * fresh T. Convert runs four steps in a fixed order: common fields, total counters, schedule, then
 * the subclass's ConvertResource. Because ConvertResource runs last, it can cast PluginTask to its
 * own T and add resources to it. Subclasses must supply ConvertResource and may override
 * ConvertTotalValues; the other steps are shared. taskNumber and taskCount come from a caller that
 * may split one source task into several plugin tasks, and they decide the name suffix and the
 * totals.
 */
using System;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.MapDrives;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.DomainObjects.UserJournal;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.Code;
using GarneVio.ScheduleTask4Fromat.Filtering;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.ScheduleTask4Fromat.Schedulers;
using GarneVio.ScheduleTask4Fromat.UsnJournal;

namespace GarneVio.ScheduleTasks4to5Convertor.Base
{
    /// <summary>
    /// T has no new() constraint, but Activator.CreateInstance&lt;T&gt; needs a public
    /// parameterless constructor at run time; without one, Convert throws MissingMethodException.
    /// </summary>
    public abstract class BasePluginTaskConvertor<T> : IConverter where T : AbstractPluginTaskDo
    {
        /// <summary>
        /// Called last by Convert; implementations add type-specific resources to
        /// schedulePluginTaskDo.PluginTask, which already holds a new T.
        /// </summary>
        protected abstract void ConvertResource(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask);

        public SchedulePluginTaskDo Convert(ScheduleTask scheduleTask, int taskNumber, int taskCount)
        {
            SchedulePluginTaskDo schedulePluginTaskDo = new SchedulePluginTaskDo
            {
                PluginTask = Activator.CreateInstance<T>()
            };

            ConvertMain(schedulePluginTaskDo, scheduleTask, taskNumber);
            ConvertTotalValues(schedulePluginTaskDo, scheduleTask, taskCount);
            ConvertSchedule(schedulePluginTaskDo, scheduleTask);
            ConvertResource(schedulePluginTaskDo, scheduleTask);
            return schedulePluginTaskDo;
        }

        /// <summary>
        /// The source totals are copied only when the task is not split. When it is split, e.g.
        /// taskCount 2, both totals become -1 on every part instead of the whole task's figures.
        /// </summary>
        protected virtual void ConvertTotalValues(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask, int taskCount)
        {
            if (taskCount == 1)
            {
                schedulePluginTaskDo.TotalFiles = scheduleTask.TotalFiles;
                schedulePluginTaskDo.TotalSize = scheduleTask.TotalSize;
            }
            else
            {
                schedulePluginTaskDo.TotalFiles = -1;
                schedulePluginTaskDo.TotalSize = -1;
            }
        }

        /// <summary>
        /// Copies the shared settings one to one, except three: AccountGuid and DestinationId are
        /// set to empty strings, and ShutDownRequired is read from IsShutDownComputerChecked.
        /// </summary>
        private void ConvertMain(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask, int taskNumber)
        {
            schedulePluginTaskDo.Id = scheduleTask.ID;
            schedulePluginTaskDo.AccountGuid = string.Empty;
            schedulePluginTaskDo.Active = scheduleTask.Active;
            schedulePluginTaskDo.CompressionEnabled = scheduleTask.CompressionEnabled;
            schedulePluginTaskDo.ContinueExecuting = scheduleTask.ContinueExecuting;
            schedulePluginTaskDo.CreationDate = scheduleTask.CreationDate;
            schedulePluginTaskDo.DestinationId = string.Empty;
            schedulePluginTaskDo.Editing = scheduleTask.Editing;
            schedulePluginTaskDo.IsNewTask = scheduleTask.IsNewTask;
            schedulePluginTaskDo.LocalBackupActive = scheduleTask.LocalBackupActive;
            schedulePluginTaskDo.LocalBackupLocation = scheduleTask.LocalBackupLocation;
            schedulePluginTaskDo.LocalBackupPath = scheduleTask.LocalBackupPath;
            schedulePluginTaskDo.PostScript = scheduleTask.PostScript;
            schedulePluginTaskDo.PreScript = scheduleTask.PreScript;
            schedulePluginTaskDo.ResourcesModifiedTime = scheduleTask.ResourcesModifiedTime;
            schedulePluginTaskDo.RetentionValue = scheduleTask.RetentionValue;
            schedulePluginTaskDo.RetentionValueChanged = scheduleTask.RetentionValueChanged;
            schedulePluginTaskDo.ShowHiddenFiles = scheduleTask.ShowHiddenFiles;
            schedulePluginTaskDo.ShutDownRequired = scheduleTask.IsShutDownComputerChecked;
            schedulePluginTaskDo.Started = scheduleTask.Started;
            schedulePluginTaskDo.TaskDescription = scheduleTask.TaskDescription;
            schedulePluginTaskDo.WarningShown = scheduleTask.WarningShown;
            // Part 0 keeps the name and later parts get their index appended. For example,
            // "Backup" split three ways gives "Backup", "Backup1" and "Backup2".
            schedulePluginTaskDo.TaskName = taskNumber == 0 ? scheduleTask.TaskName : string.Format("{0}{1}", scheduleTask.TaskName, taskNumber);
        }

        /// <summary>
        /// These are independent ifs, not else-ifs, so if a scheduler matched more than one type,
        /// the last matching conversion would win. A scheduler of none of these types, or null,
        /// leaves RealScheduler untouched.
        /// </summary>
        private void ConvertSchedule(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask)
        {
            BaseScheduler scheduler = scheduleTask.RealScheduler;
            if (scheduler is Once) ConvertToOnce(schedulePluginTaskDo, scheduler as Once);
            if (scheduler is Weekly) ConvertToWeekly(schedulePluginTaskDo, scheduler as Weekly);
            if (scheduler is Monthly) ConvertToMonthly(schedulePluginTaskDo, scheduler as Monthly);
            if (scheduler is MultipleDaily) ConvertToMultipleDaily(schedulePluginTaskDo, scheduler as MultipleDaily);
        }

        /// <summary>
        /// Copies the shared start fields, then appends each extra run time as a TimeDo. This needs
        /// MultipleDailySchedulerDo to provide a non-null MultiTimes after construction.
        /// </summary>
        private void ConvertToMultipleDaily(SchedulePluginTaskDo schedulePluginTaskDo, MultipleDaily realScheduler)
        {
            schedulePluginTaskDo.RealScheduler = new MultipleDailySchedulerDo
            {
                LastStart = realScheduler.LastStart,
                TaskCreateTime = realScheduler.TaskCreateTime,
                LastSchedulingModified = realScheduler.LastSchedulingModified,
                StartHour = realScheduler.StartHour,
                StartMinute = realScheduler.StartMinute,
            };

            foreach (Time time in realScheduler.MultiTimes)
            {
                ((MultipleDailySchedulerDo)schedulePluginTaskDo.RealScheduler).MultiTimes.Add(new TimeDo(time.Hour, time.Minute));
            }
        }

        /// <summary>
        /// StartDay, StartWeek, StartHour and StartMinute are passed through unchanged; nothing
        /// here checks their ranges.
        /// </summary>
        private void ConvertToMonthly(SchedulePluginTaskDo schedulePluginTaskDo, Monthly realScheduler)
        {
            schedulePluginTaskDo.RealScheduler = new MonthlySchedulerDo
            {
                LastStart = realScheduler.LastStart,
                TaskCreateTime = realScheduler.TaskCreateTime,
                LastSchedulingModified = realScheduler.LastSchedulingModified,
                StartDay = realScheduler.StartDay,
                StartHour = realScheduler.StartHour,
                StartMinute = realScheduler.StartMinute,
                StartWeek = realScheduler.StartWeek,
            };
        }

        private void ConvertToWeekly(SchedulePluginTaskDo schedulePluginTaskDo, Weekly realScheduler)
        {
            schedulePluginTaskDo.RealScheduler = new WeeklySchedulerDo
            {
                LastStart = realScheduler.LastStart,
                TaskCreateTime = realScheduler.TaskCreateTime,
                LastSchedulingModified = realScheduler.LastSchedulingModified,
                StartDays = realScheduler.StartDays,
                StartHour = realScheduler.StartHour,
                StartMinute = realScheduler.StartMinute
            };
        }

        /// <summary>
        /// RunOnceDate is split into separate StartDay, StartMonth and StartYear fields. Its
        /// time-of-day part is dropped; the run time comes from StartHour and StartMinute.
        /// </summary>
        private void ConvertToOnce(SchedulePluginTaskDo schedulePluginTaskDo, Once realScheduler)
        {
            schedulePluginTaskDo.RealScheduler = new OnceSchedulerDo
            {
                LastStart = realScheduler.LastStart,
                TaskCreateTime = realScheduler.TaskCreateTime,
                LastSchedulingModified = realScheduler.LastSchedulingModified,
                StartHour = realScheduler.StartHour,
                StartMinute = realScheduler.StartMinute,
                RunOnceDone = realScheduler.RunOnceDone,
                StartDay = realScheduler.RunOnceDate.Day,
                StartMonth = realScheduler.RunOnceDate.Month,
                StartYear = realScheduler.RunOnceDate.Year
            };
        }
    }
}
