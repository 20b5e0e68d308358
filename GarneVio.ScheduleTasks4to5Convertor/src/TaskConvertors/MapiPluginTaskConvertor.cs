/*
 * Builds a MapiPluginTaskDo with one MapiResourceDo per MAPI resource of the task, copying ID,
 * IDPath as Path, Name and Type. Totals follow the base class: copied for an unsplit task, -1 when
 * split.
 */
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.ScheduleTasks4to5Convertor.Base;

namespace GarneVio.ScheduleTasks4to5Convertor.TaskConvertors
{
    public sealed class MapiPluginTaskConvertor : BasePluginTaskConvertor<MapiPluginTaskDo>
    {
        protected override void ConvertResource(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask)
        {
            foreach (ClientMAPIResource clientMapiResource in scheduleTask.MAPIResources)
            {
                var mapiResourceDo = new MapiResourceDo
                {
                    Id = clientMapiResource.ID,
                    Path = clientMapiResource.IDPath,
                    Name = clientMapiResource.Name,
                    Type = clientMapiResource.Type
                };
                ((MapiPluginTaskDo) schedulePluginTaskDo.PluginTask).MapiResources.Add(mapiResourceDo);
            }
        }
    }
}
