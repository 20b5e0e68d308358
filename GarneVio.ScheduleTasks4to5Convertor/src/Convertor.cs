/*
 * Converts a collection of old-format schedule tasks into one flat list of plugin tasks. Each
 * source task is checked for the kinds of resources it holds, and each kind present adds its own
 * converter, which yields one output task. A task holding none of these kinds produces no output,
 * and a null input gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTasks4to5Convertor.TaskConvertors;

namespace GarneVio.ScheduleTasks4to5Convertor
{
    public sealed class Convertor
    {
        public List<SchedulePluginTaskDo> Convert(ScheduleTasks scheduleTasks)
        {
            List<SchedulePluginTaskDo> convertedTasks = new List<SchedulePluginTaskDo>();
            if (scheduleTasks == null)
                return convertedTasks;

            foreach (ScheduleTask scheduleTask in scheduleTasks)
            {
                List<IConverter> converters = GetConverters(scheduleTask);
                // Select's index becomes taskNumber and the converter count becomes taskCount. For
                // example, a task with files and SQL databases yields two tasks: the file task
                // keeps its name, the SQL task gets suffix 1, and both get totals of -1.
                convertedTasks.AddRange(
                    converters.Select((converter, taskNumber) => converter.Convert(scheduleTask, taskNumber, converters.Count)));
            }

            return convertedTasks;
        }

        /// <summary>
        /// The order of these checks fixes the taskNumber order: file, common plugin, SQL,
        /// Exchange, then MAPI.
        /// </summary>
        private static List<IConverter> GetConverters(ScheduleTask scheduleTask)
        {
            List<IConverter> converters = new List<IConverter>();

            if (scheduleTask.Files.Count > 0 || scheduleTask.Folders.Count > 0)
                converters.Add(new FilePluginTaskConvertor());

            if (scheduleTask.PluginResources.StoreItems.Count > 0)
                converters.Add(new CommonPluginTaskConvertor());

            if (scheduleTask.SQLDatabases.Count > 0)
                converters.Add(new SqlPluginTaskConvertor());

            if (scheduleTask.ExchangeStores.Count > 0)
                converters.Add(new ExchangeVssPluginTaskConvertor());

            if (scheduleTask.MAPIResources.Count > 0)
                converters.Add(new MapiPluginTaskConvertor());

            return converters;
        }
    }
}
