/*
 * Contract for one unit of work a plugin exposes, pairing a selectable node tree with the
 * operations run on it. Backup, restore, delete and retention reset each have a Can check, and
 * backup, restore and retention reset have a Prepare step yielding data items; backup and restore
 * also have a Finish step taking the outcome. Progress, item failures, log messages, reboot needs
 * and process-management requests go back to the host through events; ProcessManagement is a Func
 * event, so its handler returns an IRequestResult.
 */
using System;
using System.Collections.Generic;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;

namespace GarneVio.Plugins.Common.Interfaces
{
    /// <summary>
    /// Represents the backup plugin context. It is returned by C++ application when requesting
    /// source paths and restore components during the required backup processes
    /// </summary>
    public interface IPluginContext
    {
        IPlugin Plugin { get; }

        string Title { get; }

        IPluginNode RootNode { get; }

        Type GetRootTreeNodeType(PluginMode mode);

        bool CanBackup();

        IList<IPluginData> PrepareForBackup();

        void FinishBackup(bool succeeded = true);

        bool CanRestore();

        List<IPluginData> PrepareForRestore();

        void FinishRestore(bool succeeded = true, IList<string> skippedResourcesList = null);

        bool Restore(IInputStreamBuilder streamBuilder, IPluginOptions options);

        bool CanDelete();

        void Delete(int version = -1, DateTime? beforeDate = null, bool keepLatest = false);

        bool CanResetRetention();

        List<IPluginData> PrepareForResetRetention(string path = null);

        void Reset();

        void SetOption<TOption, TValue>(TOption option, TValue value);

        PluginResourceDo GetResourceSelection();

        #region Raise events

        event Action<IPluginContext, IPluginNode, ProcessEventType, IProcessEvent> ProcessEvent;

        event Action<IPluginNode, string, Exception> ProcessItemFailed;

        event Action<IPluginContext, IPluginNode, LoggingEventType, string> ProcessLogging;

        event Action RebootRequired;

        event Func<ProcessManagementRequest, IRequestResult> ProcessManagement;

        #endregion Raise events
    }
}
