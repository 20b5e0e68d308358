/*
 * Gathers every system-state entry from the task's nested Systemstates groups into one flat
 * NtSystemStates list of ResourceDo. Unlike the other converters, it builds its own
 * NtSystemStatePluginTaskDo and replaces PluginTask with it, discarding the instance Convert
 * created. Totals are always set to 0.
 */
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.ScheduleTasks4to5Convertor.Base;

namespace GarneVio.ScheduleTasks4to5Convertor.TaskConvertors
{
    public class NtSystemStatePluginTaskConvertor : BasePluginTaskConvertor<NtSystemStatePluginTaskDo>
    {
        protected override void ConvertResource(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask)
        {
            var ntSystemStatePluginTaskDo = new NtSystemStatePluginTaskDo();
            foreach (ClientSystemstates systemstates in scheduleTask.Systemstates)
            {
                // Groups are flattened in order: all entries of the first group, then all of the
                // second, and so on.
                foreach (ClientSystemstate systemstate in systemstates)
                {
                    var resource = new ResourceDo
                    {
                        Id = systemstate.ID,
                        Path = systemstate.IDPath,
                        Name = systemstate.Name
                    };
                    ntSystemStatePluginTaskDo.NtSystemStates.Add(resource);
                }
            }
            // Overwrites the T instance Convert created, so anything earlier steps wrote into that
            // instance would be lost.
            schedulePluginTaskDo.PluginTask = ntSystemStatePluginTaskDo;
        }

        protected override void ConvertTotalValues(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask, int taskCount)
        {
            schedulePluginTaskDo.TotalFiles = 0;
            schedulePluginTaskDo.TotalSize = 0;
        }
    }
}
