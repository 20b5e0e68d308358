/*
 * Converts a task's plugin resource stores into a CommonPluginTaskDo. Each store becomes a
 * PluginResourceDo with the same Uid, holding one BaseResourceDo per item with its data,
 * description and missed flag copied. Totals are always zero for this kind, whatever the split
 * count.
 */
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.Code;
using GarneVio.ScheduleTasks4to5Convertor.Base;

namespace GarneVio.ScheduleTasks4to5Convertor.TaskConvertors
{
    public class CommonPluginTaskConvertor : BasePluginTaskConvertor<CommonPluginTaskDo>
    {
        protected override void ConvertResource(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask)
        {
            foreach (PluginResources pluginResource in scheduleTask.PluginResources.StoreItems)
            {
                PluginResourceDo pluginResourceDo = new PluginResourceDo(pluginResource.Uid);
                foreach (ScheduleTask4Fromat.Base.BaseResource baseResource in pluginResource.Items)
                {
                    pluginResourceDo.Items.Add(new BaseResourceDo
                    {
                        Data = baseResource.Data,
                        Description = baseResource.Description,
                        IsMissed = baseResource.IsMissed
                    });
                }
                ((CommonPluginTaskDo) schedulePluginTaskDo.PluginTask).PluginResourcesScope.StoreItems.Add(pluginResourceDo);
            }
        }

        /// <summary>
        /// Replaces the base rule: even an unsplit task gets no copied totals, and both values are
        /// 0, never -1.
        /// </summary>
        protected override void ConvertTotalValues(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask, int taskCount)
        {
            schedulePluginTaskDo.TotalFiles = 0;
            schedulePluginTaskDo.TotalSize = 0;
        }
    }
}
