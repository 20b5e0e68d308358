/*
 * Builds a SqlPluginTaskDo with one SqlResourceDo per database of the task. The task-wide
 * force-full-backup setting is mapped once, before the loop, so an unsupported value throws before
 * any resource is added.
 */
using System;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.ScheduleTasks4to5Convertor.Base;

namespace GarneVio.ScheduleTasks4to5Convertor.TaskConvertors
{
    public class SqlPluginTaskConvertor : BasePluginTaskConvertor<SqlPluginTaskDo>
    {
        protected override void ConvertResource(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask)
        {
            ForceFullBackupType forceFullBackupType = GetForceFullBackupType(scheduleTask);
            foreach (ClientSQLDatabase clientSqlDatabase in scheduleTask.SQLDatabases)
            {
                // Id, Name, Path, CreateCopy and SqlServer come from each database;
                // ForceBackupMethod is the same for all of them.
                var sqlResourceDo = new SqlResourceDo
                {
                    Id = clientSqlDatabase.ID,
                    Name = clientSqlDatabase.Name,
                    Path = clientSqlDatabase.IDPath,
                    CreateCopy = clientSqlDatabase.CreateCopy,
                    SqlServer = clientSqlDatabase.SqlServer,
                    ForceBackupMethod = forceFullBackupType
                };
                ((SqlPluginTaskDo) schedulePluginTaskDo.PluginTask).SqlResources.Add(sqlResourceDo);
            }
        }

        /// <summary>
        /// Maps the old enum to the new one by member name for Always, Auto and Never. Any other
        /// value, such as an undefined integer cast to the enum, throws NotSupportedException
        /// naming it. That exception passes out through Convert and Convertor.Convert, so the whole
        /// conversion fails.
        /// </summary>
        private static ForceFullBackupType GetForceFullBackupType(ScheduleTask scheduleTask)
        {
            switch (scheduleTask.ForceFullBackupMethod)
            {
                case ScheduleTask4Fromat.Code.ForceFullBackupType.Always:
                    return ForceFullBackupType.Always;
                case ScheduleTask4Fromat.Code.ForceFullBackupType.Auto:
                    return ForceFullBackupType.Auto;
                case ScheduleTask4Fromat.Code.ForceFullBackupType.Never:
                    return ForceFullBackupType.Never;
                default:
                    throw new NotSupportedException(string.Format("Force full backup method: {0} not supported", scheduleTask.ForceFullBackupMethod));
            }
        }
    }
}
