/*
 * Keeps the in-memory list of scheduled plugin tasks, found by task name or Id. It also keeps each
 * task's scheduler metadata consistent when tasks are added or replaced. Adding, updating and
 * deleting lock the collection itself. A replaced task keeps its position in the list, and
 * UpdateScheduler then decides whether the schedule's modification time moves to now or is carried
 * over. Query helpers find the last-started task, the next task due and a free default name. The
 * XmlInclude attributes let XmlSerializer handle the listed derived types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GarneVio.Business.BackupPluginTasks.ExchangeVss;
using GarneVio.Business.BackupPluginTasks.File;
using GarneVio.Business.BackupPluginTasks.Mapi;
using GarneVio.Business.BackupPluginTasks.Sql;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.Scheduler.Schedulers;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.Client.Shared.Text;
using GarneVio.Resources;

namespace GarneVio.Business.Scheduler
{
    [Serializable]
    //Types for dynamic xml deserialization
    [XmlInclude(typeof(StartTimeScheduler))]
    [XmlInclude(typeof(WeeklyScheduler))]
    [XmlInclude(typeof(MonthlyScheduler))]
    [XmlInclude(typeof(MultipleDailyScheduler))]
    [XmlInclude(typeof(OnceScheduler))]
    [XmlInclude(typeof(ClientExchangeStore))]
    [XmlInclude(typeof(SchedulePluginTask))]
	[XmlInclude(typeof(ExchangeVssPluginTask))]
    [XmlInclude(typeof(MapiPluginTask))]
    [XmlInclude(typeof(CommonPluginTask))]
    [XmlInclude(typeof(NtSystemStatePluginTask))]
    [XmlInclude(typeof(SqlPluginTask))]
    [XmlInclude(typeof(FilePluginTask))]
    [XmlInclude(typeof (BaseScheduler))]   
    public class ScheduleTasks : List<AbstractSchedulePluginTask>
    {
        #region Public Methods

        /// <summary>
        /// originalTaskName is the name before editing, so a renamed task still replaces its old
        /// entry. The incoming task is flagged when its retention value differs from the stored
        /// one.
        /// </summary>
        public void AddOrUpdateTask(AbstractSchedulePluginTask task, string originalTaskName)
        {
            lock (this)
            {
                var existingTask = GetTask(originalTaskName);

                if (existingTask != null)
                {
                    var index = IndexOf(existingTask);
                    var storedTask = this[index];

                    if (storedTask.RetentionValue != task.RetentionValue)
                    {
                        task.RetentionValueChanged = true;
                    }

                    // Removing and inserting at the same index keeps the list order.
                    RemoveAt(index);
                    Insert(index, task);
                }
                else
                {
                    Add(task);
                }
                UpdateScheduler(task, existingTask);
            }
        }

        public void Delete(string taskName)
        {
            lock (this)
            {
                // Removes only the first task with that name.
                for (var i = 0; i < Count; i++)
                {
                    if (this[i].TaskName == taskName)
                    {
                        RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// If the default name and numbered name 1 are both taken, this returns numbered name 2.
        /// Numbered names use the SCHEDULER_TASK string, not the default one.
        /// </summary>
        public string GenerateNewTaskName()
        {
            var taskName = ResourceStrings.GetString("DEFAULT_SCHEDULER_TASK");
            var index = 1;

            // Find the first available default name... (this is pretty ridiculous)
            while (true)
            {
                var found = false;

                foreach (var tmpTask in this)
                {
                    found = (tmpTask.TaskName == taskName);

                    if (found)
                    {
                        break;
                    }
                }

                if (!found)
                {
                    break;
                }

                taskName = MessageFormat.DoFormat("{0} {1}", ResourceStrings.GetString("SCHEDULER_TASK"), index++);
            }

            return taskName;
        }

        public bool GetLastStartedTask(out AbstractSchedulePluginTask task)
        {
                bool result = false;
                task = null;
                DateTime latestStart = DateTime.MinValue;
                foreach (AbstractSchedulePluginTask t in this)
                {
                    // Year 1 means LastStart still holds DateTime.MinValue, so the task never ran.
                    // Strict greater-than keeps the first of equal times. Returns false with task
                    // null when no task has run.
                    if ((t.RealScheduler.LastStart.Year != 1) &&
                        (t.RealScheduler.LastStart > latestStart))
                    {
                        latestStart = t.RealScheduler.LastStart;
                        task = t;
                        result = true;
                    }
                }
                return result;
        }

        /// <summary>
        /// Picks the active task with the earliest NextStart, skipping expired Once tasks. On ties,
        /// the first in list order wins; task stays null if none qualifies.
        /// </summary>
        public void GetNextStartedTask(out AbstractSchedulePluginTask task)
        {
            task = null;
            var earliest = DateTime.MaxValue;
            foreach (var t in this)
            {
                if (t.Active)
                {
                    if (!(t.RealScheduler.ScheduleType == ScheduleType.Once && t.IsExpired))
                    {
                        // A NextStart equal to DateTime.MaxValue never wins, because the
                        // comparison must be positive.
                        var comparison = earliest.CompareTo(t.NextStart());
                        if (comparison > 0)
                        {
                            task = t;
                            earliest = task.NextStart();
                        }
                    }
                }
            }
        }

        public AbstractSchedulePluginTask GetTask(string taskName)
        {
            // Returns the first match, or null with no exception.
            return this.FirstOrDefault(task => task.TaskName == taskName);
        }

        public AbstractSchedulePluginTask GetTaskById(string taskId)
        {
            return this.FirstOrDefault(t => t.Id == taskId);
        }

        public int IndexByTaskName(string taskName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].TaskName == taskName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike AddOrUpdateTask, this matches by the task's current name, throws when the task is
        /// missing and ignores the retention value.
        /// </summary>
        public void UpdateTask(AbstractSchedulePluginTask task)
        {
            lock (this)
            {
                var existingTask = GetTask(task.TaskName);

                if (existingTask == null)
                {
                    throw new Exception("Can't find task in collection. Task Name: " + task.TaskName);
                }

                var index = IndexOf(existingTask);
                RemoveAt(index);
                Insert(index, task);
                UpdateScheduler(task, existingTask);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// With no previous task, the modification time becomes now. Otherwise it is carried over
        /// when IsSame says both schedulers match, and set to now when they differ. TaskCreateTime
        /// is always copied from CreationDate.
        /// </summary>
        private void UpdateScheduler(AbstractSchedulePluginTask task, AbstractSchedulePluginTask sourceTask)
        {
            if (sourceTask == null)
            {
                task.RealScheduler.LastSchedulingModified = DateTime.Now;
            }
            else
            {
                task.RealScheduler.LastSchedulingModified = sourceTask.RealScheduler.IsSame(task.RealScheduler) ? sourceTask.RealScheduler.LastSchedulingModified : DateTime.Now;
            }
            task.RealScheduler.TaskCreateTime = task.CreationDate;
        }

        #endregion Private Methods
    }
}
