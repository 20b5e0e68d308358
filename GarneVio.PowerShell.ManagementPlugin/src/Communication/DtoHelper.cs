/*
 * Maps scheduler, reporter and notification objects into the PowerShell communication model's
 * DTOs. Overloaded Convert methods handle both single items and lists. Each list overload projects
 * its elements through the matching single-item overload. Message infos recurse into their
 * property lists, and backup task conversion builds its parts through helper methods. The class
 * keeps no state, so calls may come in any order.
 */
#region using ...

using System.Collections.Generic;
using System.Linq;
using GarneVio.Business.Reporter;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.DomainObjects.Destination;
using GarneVio.PowerShell.Communication.Model.Monitoring;
using GarneVio.PowerShell.Communication.Model.Tasks;
using GarneVio.Service.ManagementFramework.Notifications;

#endregion

namespace GarneVio.PowerShell.ManagementPlugin.Communication
{
  internal static class DtoHelper
  {
    internal static List<MessageInfo> Convert(IList<IMessageInfo> messageInfoList)
    {
      // The method group binds to Convert(IMessageInfo). An empty input yields an empty list.
      return messageInfoList.Select(Convert).ToList();
    }

    internal static MessageInfo Convert(IMessageInfo messageInfo)
    {
      // Properties goes through the list overload, so each property becomes a new
      // MessagePropertyInfo.
      return new MessageInfo
        {
          GroupId = messageInfo.GroupId,
          EventId = messageInfo.EventId,
          EventName = messageInfo.EventName,
          Properties = Convert(messageInfo.Properties)
        };
    }

    internal static List<MessagePropertyInfo> Convert(IList<IMessagePropertyInfo> messagePropertyInfoList)
    {
      return messagePropertyInfoList.Select(Convert).ToList();
    }

    internal static MessagePropertyInfo Convert(IMessagePropertyInfo messagePropertyInfo)
    {
      return new MessagePropertyInfo
        {
          Name = messagePropertyInfo.Name,
          Description = messagePropertyInfo.Description
        };
    }

    internal static List<ReportEventInfo> Convert(ReportEvents events)
    {
      // Cast enumerates the report events as ReportEvent and throws InvalidCastException if any
      // element is of another type.
      return events.Cast<ReportEvent>().Select(reportEvent => Convert(reportEvent)).ToList();
    }

    internal static ReportEventInfo Convert(ReportEvent reportEvent)
    {
      return new ReportEventInfo
        {
          EventDate = reportEvent.EventDate,
          TaskId = reportEvent.TaskId,
          TaskName = reportEvent.TaskName,
          TaskCreationDate = reportEvent.TaskCreationDate,
          ProcessId = reportEvent.ProcessId
        };
    }

    internal static BackupTaskInfo Convert(AbstractSchedulePluginTask task)
    {
      // Id and TaskName are copied directly, while the nested parts come from the helper methods
      // below.
      return new BackupTaskInfo
        {
          TaskId = task.Id,
          TaskName = task.TaskName,
          Destination = CreateDestinationInfo(task),
          PluginInfo = CreateBackupPluginInfo(task),
          Resources = CreateBackupResources(task)
        };
    }

    internal static DestinationData CreateDestinationInfo(AbstractSchedulePluginTask task)
    {
      return null;
    }

    internal static BackupPluginInfo CreateBackupPluginInfo(AbstractSchedulePluginTask task)
    {
      // PluginName is filled from the plugin task's Description, and task.PluginTask must be
      // non-null or this throws.
      return new BackupPluginInfo
        {
          PluginId = task.PluginTask.PluginId,
          PluginName = task.PluginTask.Description
        };
    }

    internal static List<BackupResourceInfo> CreateBackupResources(AbstractSchedulePluginTask task)
    {
      return null;
    }
  }
}
