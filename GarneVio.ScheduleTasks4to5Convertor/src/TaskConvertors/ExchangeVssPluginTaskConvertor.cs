/*
 * Builds an ExchangePluginTaskDo with one ExchangeResourceDo per Exchange store of the task, then
 * copies the task's truncate-logs setting onto the plugin task.
 */
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.ScheduleTasks4to5Convertor.Base;

namespace GarneVio.ScheduleTasks4to5Convertor.TaskConvertors
{
    public sealed class ExchangeVssPluginTaskConvertor : BasePluginTaskConvertor<ExchangePluginTaskDo>
    {
        protected override void ConvertResource(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask)
        {
            foreach (ClientExchangeStore exchangeStore in scheduleTask.ExchangeStores)
            {
                // Every store gets the same task-wide ForceFullBackupMethod through a direct
                // numeric cast, so the two enums must share underlying values. Unlike the SQL
                // converter, nothing here rejects an unknown value.
                var exchangeResourceDo = new ExchangeResourceDo
                {
                    Name = exchangeStore.Name,
                    ForceBackupMethod = (ForceFullBackupType) scheduleTask.ForceFullBackupMethod
                };
                ((ExchangePluginTaskDo) schedulePluginTaskDo.PluginTask).ExchangeVssResources.Add(exchangeResourceDo);
            }

            var exchangePluginTask = schedulePluginTaskDo.PluginTask as ExchangePluginTaskDo;
            if (exchangePluginTask != null) exchangePluginTask.ExchangeTruncateLogs = scheduleTask.ExchangeTruncateLogs;
        }
    }
}
