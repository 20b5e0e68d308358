/*
 * Loads and saves the scheduled task list as XML at FilePathProvider's scheduler path. It converts
 * between SchedulePluginTask objects and SchedulePluginTaskDo data, and ResourceTranformer adjusts
 * task resources and names around each step. Loading never throws: errors are logged and an empty
 * collection is returned. ResourceItem pairs a resource name with its ResourceType.
 */
using System;
using System.Collections.Generic;
using GarneVio.Business.Helpers;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.IO;
using GarneVio.DomainObjects;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;

namespace GarneVio.Business.Scheduler
{
    public struct ResourceItem
    {
        public string Name;
        public ResourceType Type;

        public ResourceItem(string name, ResourceType type)
        {
            Name = name;
            Type = type;
        }
    }

    public class SchedulerSerializer
    {
        #region Vars --------------------------------------------------
        private readonly ResourceTranformer resourceTranformer = new ResourceTranformer();

        #endregion

        #region Logic --------------------------------------------------
        public void LoadTasks(out ScheduleTasks tasks)
        {
            try
            {
                // A missing file yields an empty list, because ResourcesSerializer then creates a
                // fresh instance.
                var taskDos = (List<SchedulePluginTaskDo>)ResourcesSerializer.DeserializeObject(typeof(List<SchedulePluginTaskDo>), FilePathProvider.SchedulerFilePath);
                tasks = new ScheduleTasks();

                foreach (var schedulePluginTaskDo in taskDos)
                {
                    var task = new SchedulePluginTask();
                    task.SetSchedulePluginTaskDo(schedulePluginTaskDo);
                    tasks.Add(task);
                }
                // These transforms run only after every task has been built, on the whole
                // collection.
                resourceTranformer.TransformVssExchangeTasks(tasks);
                resourceTranformer.TransformTaskNames(tasks);
            }
            catch (Exception e)
            {
                EventLogWriter.WriteError("Error loading backup tasks", e, LogAction.BackupConfiguration, LogType.SchedulerService);
                // Replaces any partly filled collection, so callers get either every task or none.
                tasks = new ScheduleTasks();
            }
        }

        public void SaveTasks(ScheduleTasks tasks)
        {
            // The same count is reported before and after the save for diagnostics.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Middle, new object[0], string.Format("Saving {0} tasks.", tasks.Count));

            // Before save tasks we return all exchange mailboxes/databases to its original name (back to ESE)
            resourceTranformer.TransformExchangeResourcesFromVssToEse(tasks);
            // Now save tasks
            try
            {
                var taskDos = new List<SchedulePluginTaskDo>();
                foreach (var task in tasks)
                {
                    taskDos.Add(task.GetSchedulePluginTaskDo());
                }

                var doc = ResourcesSerializer.SerializeObject(taskDos);

                // save file
                resourceTranformer.TransformPluginNode(tasks);
                // TransformPluginNode runs after the document is built, so anything it changes on
                // the tasks is not in this file. Failures here are logged, not thrown.
                doc.Save(FilePathProvider.SchedulerFilePath);
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError("Cannot save schedule changes.", ex, LogAction.BackupConfiguration, LogType.SchedulerService);
            }
            // Reported whether or not the save succeeded.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Middle, new object[0], string.Format("{0} tasks saved.", tasks.Count));
        }

        #endregion
    }
}
