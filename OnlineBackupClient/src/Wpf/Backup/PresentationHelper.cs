/*
 * What the task editor's pages show: the kinds of schedule, the scripts a task may run, whether
 * the volume shadow copy service is at hand, and which kind of plug-in a task's resources need.
 */
using System;
using System.Collections.Generic;
using GarneVio.Business.BackupPluginTasks;
using GarneVio.Business.BackupPluginTasks.ExchangeVss;
using GarneVio.Business.BackupPluginTasks.File;
using GarneVio.Business.BackupPluginTasks.Mapi;
using GarneVio.Business.BackupPluginTasks.Sql;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler;
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Backup
{
    /// <summary>A kind of schedule in the schedule page's list.</summary>
    public class ScheduleItem
    {
        public ScheduleItem(ScheduleType type, string text)
        {
            Type = type;
            Text = text;
        }

        public ScheduleType Type { get; private set; }

        public string Text { get; private set; }

        public override string ToString() { return Text; }
    }

    public static class PresentationHelper
    {
        public static IList<ScheduleItem> GetScheduleTypeItems()
        {
            return new[]
            {
                new ScheduleItem(ScheduleType.Once, ResourceStrings.GetString("ONCE")),
                new ScheduleItem(ScheduleType.MultiDay, ResourceStrings.GetString("DAILY")),
                new ScheduleItem(ScheduleType.Weekly, ResourceStrings.GetString("WEEKLY")),
                new ScheduleItem(ScheduleType.Monthly, ResourceStrings.GetString("MONTHLY"))
            };
        }

        public static string GetFilterForAllowedExtensions()
        {
            return "Scripts (*.bat;*.cmd;*.vbs;*.js;*.ps1)|*.bat;*.cmd;*.vbs;*.js;*.ps1";
        }

        public static PluginTaskResourceType GetPluginType(this AbstractPluginTask pluginTask)
        {
            if (pluginTask is FilePluginTask) return PluginTaskResourceType.File;
            if (pluginTask is SqlPluginTask) return PluginTaskResourceType.Sql;
            if (pluginTask is ExchangeVssPluginTask) return PluginTaskResourceType.ExchangeVss;
            if (pluginTask is MapiPluginTask) return PluginTaskResourceType.Mapi;
            if (pluginTask is CommonPluginTask || pluginTask is NtSystemStatePluginTask) return PluginTaskResourceType.SystemState;
            return PluginTaskResourceType.Unknown;
        }
    }

    public static class VssClient
    {
        /// <summary>The volume shadow copy service comes with Windows XP and later.</summary>
        public static bool IsVssEnabled
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(5, 1); }
        }
    }
}
