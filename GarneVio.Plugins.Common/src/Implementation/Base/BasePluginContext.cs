/*
 * Base for plugin contexts: subclasses supply backup support, the resource selection and the root
 * node, while this class holds the plugin, the optional storage and the initial selection. It
 * raises process, logging, item-failure and reboot events to any subscribers. Whether a storage
 * was given at construction fixes Mode: no storage means Backup, a storage means Restore. The root
 * node is built lazily by the subclass on first read and then cached. CanDelete and
 * CanResetRetention report false unless overridden, so a subclass supporting those operations
 * overrides both the check and the operation.
 */
using System;
using System.Collections.Generic;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation.Base
{
    public abstract class BasePluginContext : IPluginContext
    {
        /// <summary>
        /// Cache behind RootNode; null means the node has not been built yet or was cleared.
        /// </summary>
        private IPluginNode rootNode;

        public abstract bool CanBackup();
        public abstract IList<IPluginData> PrepareForBackup();

        public abstract void FinishBackup(bool succeeded = true);

        /// <summary>
        /// Storage stays null here, so a context built this way always reports Backup mode.
        /// </summary>
        protected BasePluginContext(IPlugin plugin, PluginResourceDo initialResourceSelection = null)
        {
            Plugin = plugin;
            Selection = initialResourceSelection;
            Storage = null;
        }

        /// <summary>
        /// A non-null storage makes Mode report Restore; passing null gives the same Backup mode as
        /// the other constructor.
        /// </summary>
        protected BasePluginContext(IPlugin plugin, IStorage storage, PluginResourceDo selection = null)
        {
            Plugin = plugin;
            Selection = selection;
            Storage = storage;
        }

        public IPlugin Plugin { get; private set; }

        /// <summary>
        /// Defaults to the plugin's name, so Plugin must be non-null before this is read.
        /// </summary>
        public virtual string Title
        {
            get { return Plugin.Name; }
        }

        /// <summary>
        /// The first read calls BuildRootNode and keeps the result, and later reads return that
        /// same node. Assigning null makes the next read build a fresh one.
        /// </summary>
        public virtual IPluginNode RootNode
        {
            get { return rootNode ?? (rootNode = BuildRootNode()); }
            set { rootNode = value; }
        }

        public virtual Type GetRootTreeNodeType(PluginMode mode)
        {
            return null;
        }

        public abstract PluginResourceDo GetResourceSelection();
        public virtual bool CanRestore()
        {
            throw new NotImplementedException();
        }

        public virtual List<IPluginData> PrepareForRestore()
        {
            throw new NotImplementedException();
        }

        public virtual void FinishRestore(bool succeeded = true, IList<string> skippedResourcesList = null)
        {
            throw new NotImplementedException();
        }

        public virtual bool Restore(IInputStreamBuilder streamBuilder, IPluginOptions options)
        {
            throw new NotImplementedException();
        }

        public virtual bool CanDelete()
        {
            return false;
        }

        public virtual void Delete(int version = -1, DateTime? beforeDate = default(DateTime?), bool keepLatest = false)
        {
            throw new NotImplementedException();
        }

        public virtual bool CanResetRetention()
        {
            return false;
        }

        public virtual List<IPluginData> PrepareForResetRetention(string path = null)
        {
            throw new NotImplementedException();
        }

        public virtual void Reset()
        {
            throw new NotImplementedException();
        }

        public virtual void SetOption<TOption, TValue>(TOption option, TValue value)
        {
            throw new NotImplementedException();
        }

        public event Action<IPluginContext, IPluginNode, ProcessEventType, IProcessEvent> ProcessEvent;
        public event Action<IPluginNode, string, Exception> ProcessItemFailed;
        public event Action RebootRequired;
        public event Action<IPluginContext, IPluginNode, LoggingEventType, string> ProcessLogging;
        public event Func<ProcessManagementRequest, IRequestResult> ProcessManagement;
        public IStorage Storage { get; private set; }
        protected PluginResourceDo Selection { get; private set; }

        /// <summary>
        /// Derived only from Storage, which has a private setter, so the mode cannot change after
        /// construction.
        /// </summary>
        public PluginMode Mode
        {
            get { return Storage == null ? PluginMode.Backup : PluginMode.Restore; }
        }

        /// <summary>
        /// documentName is passed as both the first and the third argument of TextPluginData.
        /// </summary>
        protected TextPluginData GenerateXmlData(string documentName, string prefix, string content)
        {
            return new TextPluginData(documentName, prefix, documentName, content);
        }

        /// <summary>
        /// Each Raise method does nothing when no handler is attached. Handlers run synchronously
        /// on the calling thread, and the process and logging events pass this context as their
        /// first argument.
        /// </summary>
        protected virtual void RaiseProcessEvent(IPluginNode node, ProcessEventType eventType, IProcessEvent processEvent)
        {
            if (ProcessEvent != null)
            {
                ProcessEvent(this, node, eventType, processEvent);
            }
        }

        protected virtual void RaiseProcessLogging(IPluginNode node, LoggingEventType eventType, string message)
        {
            if (ProcessLogging != null)
            {
                ProcessLogging(this, node, eventType, message);
            }
        }

        protected virtual void RaiseProcessItemFailed(IPluginNode node, string message, Exception exception)
        {
            if (ProcessItemFailed != null)
            {
                ProcessItemFailed(node, message, exception);
            }
        }

        protected virtual void RaiseRebootRequired()
        {
            if (RebootRequired != null)
            {
                RebootRequired();
            }
        }

        /// <summary>
        /// Called by the RootNode getter whenever its cache is null; the subclass returns the top
        /// node of its tree here.
        /// </summary>
        protected abstract RootPluginNode BuildRootNode();
    }
}
