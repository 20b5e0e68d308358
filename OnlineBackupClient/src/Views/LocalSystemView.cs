/*
 * Hosts a shell-style DataExplorer in which the user edits what the scheduled backup task in
 * Controller.State.Data backs up. The resource lists are handed to the explorer by reference in
 * the constructor, so its edits land straight in this view's fields. LoadScheduledResources fills
 * those lists from the task's serialized plugin-task entries, and SaveScheduledResources writes
 * them back. Loading runs on activation through DoInitTask. Saving runs when ReflectedTask
 * switches to another task, on SaveDataInformation, or when the user answers Yes while leaving.
 * The address combo box posts folder requests that run on idle, and SeBackupPrivilege is switched
 * on when the view starts and off when it is left or saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GarneVio.Business;
using GarneVio.Business.NetworkDriveMap;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.MAPI;
using GarneVio.Client.Explorer;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;
using GarneVio.Business.BackupPluginTasks.ExchangeVss;
using GarneVio.Business.BackupPluginTasks.File;
using GarneVio.Business.BackupPluginTasks.Mapi;
using GarneVio.Business.BackupPluginTasks.Sql;
using GarneVio.Business.BackupPluginTasks;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Plugins.Management;
namespace GarneVio.Client.Views
{
    /// <summary>
    /// Summary description for LocalSystemView.
    /// </summary>
    public class LocalSystemView : UserControl, IView, IViewIdle
    {
        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check; the constructor
        /// forwards every DataExplorer PluginResourceTypeChanged to it.
        /// </summary>
        public event Action<PluginTaskResourceType> PluginTaskResourceTypeChanged = delegate {};
        /// <summary>
        /// The task being edited. Assigning through the ReflectedTask property first saves the
        /// previous task, while assigning this field directly drops the task without saving.
        /// </summary>
        private AbstractSchedulePluginTask reflectedTask;
        /// <summary>
        /// Mirrors the explorer's refresh status, reported through OnRefreshStatusUpdated;
        /// KeyF5Pressed refreshes only while it is true.
        /// </summary>
        private bool refreshEnabled;

        /// <summary>
        /// True only when SetPrivilege reported success, so the privilege is switched off only when
        /// this view switched it on.
        /// </summary>
        private bool privilegesUsed;
        public DataExplorer DataExplorer;

        /// <summary>
        /// The resource lists below are given to DataExplorer by reference. LoadScheduledResources
        /// clears them rather than replacing them, so the explorer keeps editing the same
        /// instances.
        /// </summary>
        private readonly List<ResourceItem> resources = new List<ResourceItem>();
        private readonly ArrayList exchangeStoreResources = new ArrayList();
        private readonly ArrayList sqlServerResources = new ArrayList();
        private readonly ArrayList systemStateResources = new ArrayList();
        private readonly MAPIArrayList mapiResources = new MAPIArrayList();
        private readonly List<ExchangeVssHelper.ExchangeStoreMetadata> vssExchangeResources = new List<ExchangeVssHelper.ExchangeStoreMetadata>();
        /// <summary>
        /// Entries are appended by LoadScheduledResources and UpdateReflectedTask and removed one
        /// at a time by RemoveDrive.
        /// </summary>
        private readonly List<MapDriveInfo> mappedDrives = new List<MapDriveInfo>();
        /// <summary>
        /// Plugin contexts shared with the explorer. SaveScheduledResources turns them into the
        /// resources scope that is stored under "Systemstates".
        /// </summary>
        private readonly IList<IPluginContext> plugins = new List<IPluginContext>();
        /// <summary>
        /// Remembers the answer to the remove-missing-items question. It is assigned only in
        /// CheckNonExistingResources, so once the user answers, later saves reuse that answer
        /// without asking again.
        /// </summary>
        private MissResourcesResult missResourcesResult;

        private enum MissResourcesResult { Undefined, Delete, Retain }
        /// <summary>
        /// A navigation request posted by the address box and consumed by CheckGoToFolderRequest on
        /// idle; null or empty means nothing is pending.
        /// </summary>
        private string goToFolderPath;

        private System.ComponentModel.IContainer components = null;
        private ComboBox cbUrl;
        public Panel pnlMain;

        public LocalSystemView()
        {
            // Any failure while building the view goes to Trace.Fail instead of being thrown, so
            // construction completes even if the explorer setup breaks partway.
            try
            {
                InitializeComponent();

                // The settings are passed as delegates, not values, so the explorer reads the
                // current remote settings each time it asks.
                DataExplorer = new DataExplorer(new SettingsAdapter(
                                                    delegate { return RemoteServiceSettings.Settings.UserProfile; },
                                                    delegate { return RemoteServiceSettings.Settings.ActivateExchange; },
                                                    delegate { return RemoteServiceSettings.Settings.ActivateMAPI; },
                                                    delegate { return RemoteServiceSettings.Settings.IsDomainController; },
                                                    delegate { return RemoteServiceSettings.Settings.ActivateSQLServer; }))
                {
                    ApplyButton = null,
                    Cursor = Cursors.Default,
                    Dock = DockStyle.Fill,
                    Location = new Point(0, 0),
                    Name = "rslLocal",
                    ParentViewMenu = null,
                    ShowHiddenFolders = false,
                    Size = new Size(612, 368),
                    TabIndex = 1,
                    TaskModified = false,
                    UndoButton = null
                };
                DataExplorer.OnRefreshStatusUpdated += DataExplorerOnRefreshStatusUpdated;
                DataExplorer.PluginResourceTypeChanged += DataExplorerOnPluginResourceTypeChanged;
                // The anonymous forwarder is not detached in LocalSystemViewDisposed, which
                // removes only the two named handlers.
                DataExplorer.PluginResourceTypeChanged += type => PluginTaskResourceTypeChanged(type);
                pnlMain.Controls.Add(DataExplorer);

                sqlServerResources.Clear();

                // From here on, the explorer and this view share the same collection instances
                // until StartViewForWizard replaces the explorer's references.
                DataExplorer.Resources = resources;
                DataExplorer.ExchangeStoreResources = exchangeStoreResources;
                DataExplorer.SqlServerResources = sqlServerResources;
                DataExplorer.SystemStateResources = systemStateResources;
                DataExplorer.MAPIResources = mapiResources;
                DataExplorer.ExchangeVssStores = vssExchangeResources;
                DataExplorer.Plugins = plugins;

                // The Network shell folder is offered as a network place, and the Network, Recycle
                // Bin and Control Panel folders are kept out of the tree.
                DataExplorer.AddNetworkPlace(ShellDll.CSIDL.NETWORK);
                DataExplorer.AddFolderToHide(ShellDll.CSIDL.NETWORK);
                DataExplorer.AddFolderToHide(ShellDll.CSIDL.BITBUCKET);
                DataExplorer.AddFolderToHide(ShellDll.CSIDL.CONTROLS);

                // The explorer is given the combo box as its address field; InitializeComponent
                // never adds cbUrl to this control's own Controls.
                DataExplorer.Url = cbUrl;

                Disposed += LocalSystemViewDisposed;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Fail(ex.ToString());
            }
        }

        #region IView Members
        /// <summary>
        /// Activation needs both ready plugins and state data from the controller. While the
        /// plugins are still loading, a waiting message appears only if the main form is visible,
        /// and the call returns false either way.
        /// </summary>
        bool IView.CanActivate(bool onActivation = false)
        {
            var retVal = false;

            if (RemoteServiceSettings.Settings.PluginsReady)
            {
                retVal = null != Controller.State.Data;
            }
            else if (Controller.MainForm.Visible)
            {
                MessageDialogs.ShowInformationMessage(GarneVio.Resources.ResourceStrings.GetString("WAITINGFORPLUGINS"), true);
            }

            return retVal;
        }

        void IView.BeforeActivate()
        {
            // Loads the controller's task into the explorer before the view is shown.
            DoInitTask();
        }

        /// <summary>
        /// Activated
        /// </summary>
        void IView.Activated()
        {
            DataExplorer.ShowHiddenFolders = ClientSettingsEngine.Instance.Settings.ShowHiddenFiles;
            // Shows the explorer's current selection in the address box, then clears the
            // navigation history so that Back starts fresh for this visit.
            cbUrl.Text = DataExplorer.GetSelectedPath();

            DataExplorer.ClearHistory();
            DataExplorer.ShowContextMenu = true;
        }

        /// <summary>
        /// can Deactivate
        /// </summary>
        /// <returns></returns>
        bool IView.CanDeactivate(bool onDeactivation = false)
        {
            // Leaving is allowed at once when this is only a query, when nothing was edited, or
            // when there is no task. On an actual deactivation the task is then dropped through
            // the field, so nothing is saved.
            if (!onDeactivation ||
                !DataExplorer.TaskModified ||
                null == reflectedTask)
            {
                if (onDeactivation)
                {
                    reflectedTask = null;
                }
                return true;
            }
            // Yes saves the edits and allows leaving, No discards the task and allows leaving, and
            // Cancel keeps the user on the view.
            var retVal = MessageBox.Show(MessageFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("SCHEDULE_TASK_EDITED_QUERY"), reflectedTask.TaskName), MessageDialogs.CustomLogo, MessageBoxButtons.YesNoCancel);
            if (retVal == DialogResult.No)
            {
                reflectedTask = null;
            }
            else if (retVal == DialogResult.Yes)
            {
                ReflectSchedulerSettings();
                DataExplorer.TaskModified = false;
            }
            return retVal != DialogResult.Cancel;
        }
        /// <summary>
        /// Deactivated
        /// </summary>
        void IView.Deactivated()
        {
            try
            {
                // Switches the privilege off only if this view switched it on. Errors are ignored,
                // and the flag is reset whatever happens.
                if (privilegesUsed)
                {
                    Win32Helper.SetPrivilege("SeBackupPrivilege", false);
                }
            }
            catch (Exception ex) {  }
            privilegesUsed = false;

            // Controller.BeginUpdate and EndUpdate bracket the reset only once the panel has a
            // window handle; otherwise the task is simply cleared.
            if (pnlMain.IsHandleCreated)
            {
                Controller.BeginUpdate();
                reflectedTask = null;
                Controller.EndUpdate();
            }
            else
            {
                reflectedTask = null;
            }
        }

        void IViewIdle.DoIdle()
        {
            // Runs requests posted by UI events, at present only the go-to-folder request from the
            // address box.
            CheckForPostedRequests();
        }

        #endregion

        /// <summary>
        /// Same start-up sequence as activation, plus enabling SeBackupPrivilege when the remote
        /// settings ask for it. Failure to enable leaves privilegesUsed false.
        /// </summary>
        public void InitializeView()
        {
            privilegesUsed = false;
            try
            {
                if (RemoteServiceSettings.Settings.UsePrivileges)
                {
                    privilegesUsed = Win32Helper.SetPrivilege("SeBackupPrivilege", true);
                }
            }
            catch (Exception ex) { privilegesUsed = false; }
            
            DataExplorer.ShowHiddenFolders = ClientSettingsEngine.Instance.Settings.ShowHiddenFiles;
            DoInitTask();
            cbUrl.Text = DataExplorer.GetSelectedPath();
            DataExplorer.ShowContextMenu = true;
            DataExplorer.ClearHistory();
        }

        /// <summary>
        /// Gives the explorer new empty collections. From then on its edits go to those
        /// collections, not to the fields that SaveScheduledResources writes out. ExchangeVssStores
        /// and Plugins keep pointing at this view's fields.
        /// </summary>
        public void StartViewForWizard()
        {
            DataExplorer.Resources = new List<ResourceItem>();
            DataExplorer.ExchangeStoreResources = new ArrayList();
            DataExplorer.SqlServerResources = new ArrayList();
            DataExplorer.SystemStateResources = new ArrayList();
            DataExplorer.MAPIResources = new MAPIArrayList();
            DataExplorer.StartUpDirectory = Explorer.Enums.StartupFolder.DesktopDirectory;
        }

        /// <summary>
        /// The setter saves the current task before switching, and only when the reference actually
        /// changes; assigning the same task again does nothing.
        /// </summary>
        private AbstractSchedulePluginTask ReflectedTask
        {
            get
            {
                return reflectedTask;
            }
            set
            {
                if (reflectedTask != value)
                {
                    ReflectSchedulerSettings();
                    reflectedTask = value;
                }
            }
        }

        /// <summary>
        /// Read-only view of the explorer's edit flag; it is cleared by saving, undoing and
        /// loading.
        /// </summary>
        public bool TaskModified
        {
            get
            {
                return DataExplorer.TaskModified;
                
            }
        }

        /// <summary>
        /// Does nothing when no task is being edited.
        /// </summary>
        private void ReflectSchedulerSettings()
        {
            if (null != ReflectedTask)
            {
                SaveScheduledResources(reflectedTask);
            }
        }

        private void InitScheduleTaskView(AbstractSchedulePluginTask task)
        {
            LoadScheduledResources(task);
            DataExplorer.StartUpDirectory = Explorer.Enums.StartupFolder.DesktopDirectory;
        }

        /// <summary>
        /// Replaces the shared lists with the task's stored selection. Each key holds a serialized
        /// list, one element per item that SaveScheduledResources wrote. Only the "Systemstates"
        /// list is checked for null before it is iterated. Plugins and mappedDrives are cleared
        /// as well.
        /// </summary>
        private void LoadScheduledResources(AbstractSchedulePluginTask task)
        {
            // Filling the lists from storage is not a user edit, so the flag starts out false.
            DataExplorer.TaskModified = false;
            resources.Clear();
            exchangeStoreResources.Clear();
            sqlServerResources.Clear();
            systemStateResources.Clear();
            mapiResources.Clear();
            vssExchangeResources.Clear();
            plugins.Clear();
            mappedDrives.Clear();

            if (null != task)
            {
                var files = ObjectSerializer.DeserializeObject<List<ClientFile>>(task.PluginTask.Get("Files"));
                var folders = ObjectSerializer.DeserializeObject<List<ClientFolder>>(task.PluginTask.Get("Folders"));
                var exchangeEseStores = ObjectSerializer.DeserializeObject<List<ClientExchangeStore>>(task.PluginTask.Get("ExchangeEseStores"));

                var exchangeVssStores =
                    ObjectSerializer.DeserializeObject<List<ClientExchangeStore>>(
                        task.PluginTask.Get("ExchangeVssStores"));

                var sqlDatabases = ObjectSerializer.DeserializeObject<List<ClientSQLDatabase>>(task.PluginTask.Get("SqlDatabases"));
                var systemstates = ObjectSerializer.DeserializeObject<List<ClientSystemstate>>(task.PluginTask.Get("NtSystemstates"));
                var mapiResourceItems = ObjectSerializer.DeserializeObject<List<ClientMAPIResource>>(task.PluginTask.Get("MAPIResources"));

                var pluginSystemStates = ObjectSerializer.DeserializeObject<List<PluginResourceDo>>(task.PluginTask.Get("Systemstates"));

                mappedDrives.AddRange(ObjectSerializer.DeserializeObject<List<MapDriveInfo>>(task.PluginTask.Get("MappedDrives")));
                // Stored drive entries are kept encrypted, the inverse of CryptDataForSave used in
                // UpdateReflectedTask, so they are decrypted in memory after loading.
                mappedDrives.ForEach(info => info.DecryptDataAfterLoad());

                // All mapped drives are dropped and the task's own drives are mapped again, so the
                // stored paths resolve against the task's drive letters before the explorer shows
                // them.
                MapHelper.UnmapAllDrives();
                MapHelper.MapDrives(task);

                foreach (ClientFile item in files)
                {
                    resources.Add(new ResourceItem(item.Name, ResourceType.File));
                }
                foreach (ClientFolder item in folders)
                {
                    resources.Add(new ResourceItem(item.Name, ResourceType.Folder));
                }

                foreach (ClientExchangeStore item in exchangeEseStores)
                {
                    exchangeStoreResources.Add(item.Name);
                }

                foreach (ClientSQLDatabase item in sqlDatabases)
                {
                    sqlServerResources.Add(item.Name);
                }
                foreach (ClientSystemstate item in systemstates)
                {
                    systemStateResources.Add(item.Name);
                }

                foreach (var item in exchangeVssStores)
                {
                    // The view keeps only the store metadata in Data; SaveScheduledResources wraps
                    // it back in a ClientExchangeStore.
                    vssExchangeResources.Add(item.Data);
                }

                if (null != pluginSystemStates)
                {
                    // The stored resource descriptors are turned back into live plugin contexts
                    // that the explorer can show and edit.
                    foreach (var item in PluginsContextManager.Instance.GetContext(pluginSystemStates))
                    {
                        plugins.Add(item);
                    }
                }

                foreach (ClientMAPIResource item in mapiResourceItems)
                {
                    // The stored MAPI item is rebuilt as an ELEMENT, and its numeric type is cast
                    // to the plugin's item-type enum.
                    var element = new GarneVio.Plugins.MAPI.ELEMENT { Path = item.Name, Type = (Plugins.Enums.PluginBackupItemType)item.Type, ID = item.ID, IDPath = item.IDPath };
                    this.mapiResources.Add(element);
                }
                // Makes the explorer redraw its selection marks from the newly filled lists.
                DataExplorer.ForceResourcesRefresh = true;
            }
        }

        /// <summary>
        /// Writes the shared lists back into the task. Each item goes into its own Set call under
        /// its kind's key, which LoadScheduledResources later reads back as a list.
        /// </summary>
        private void SaveScheduledResources(AbstractSchedulePluginTask task)
        {
            var newScope = PluginsContextManager.Instance.GetResourcesScope(plugins);
            // This must run before the early-return test, because deleting missing items sets
            // TaskModified and prunes newScope.
            CheckNonExistingResources(task, newScope);

            var currentScope = ObjectSerializer.DeserializeObject<List<PluginResourceDo>>(task.PluginTask.Get("Systemstates"));
            // Skips the rewrite only when the user changed nothing and the plugin scope still
            // matches what is stored.
            if (!DataExplorer.TaskModified && PluginsContextManager.Instance.EqualsResourcesScopes(currentScope, newScope))
            {
                return;
            }

            // Stored resources are cleared first, so the Set calls below rebuild the selection
            // from scratch instead of adding to the old one.
            task.PluginTask.ClearResources();
            foreach (var item in resources)
            {
                if(item.Type == ResourceType.File)
                {
                    task.PluginTask.Set("Files", ObjectSerializer.SerializeObject(item.Name));
                }
                else if (item.Type == ResourceType.Folder)
                {
                    task.PluginTask.Set("Folders", ObjectSerializer.SerializeObject(item.Name));
                }
            }
            foreach (GarneVio.Plugins.MAPI.ELEMENT item in mapiResources)
            {
                var element = new ClientMAPIResource(item);
                task.PluginTask.Set("MAPIResources", ObjectSerializer.SerializeObject(element));
            }
            foreach (string storeName in exchangeStoreResources)
            {
                task.PluginTask.Set("ExchangeEseStores", ObjectSerializer.SerializeObject(storeName));
            }

            foreach (string item in sqlServerResources)
            {
                task.PluginTask.Set("SqlDatabases", ObjectSerializer.SerializeObject(item));
            }
            foreach (string item in systemStateResources)
            {
                task.PluginTask.Set("NtSystemstates", ObjectSerializer.SerializeObject(item));
            }
            // Wraps each store back in ClientExchangeStore, the reverse of the item.Data
            // unwrapping done when loading.
            DataExplorer.ExchangeVssStores.ForEach(item => task.PluginTask.Set("ExchangeVssStores", ObjectSerializer.SerializeObject(new ClientExchangeStore(item))));

            //Context resources
            foreach (var item in newScope.StoreItems)
            {
                task.PluginTask.Set("Systemstates", ObjectSerializer.SerializeObject(item));
            }
        }

        /// <summary>
        /// Finds files and folders stored in the task that no longer exist on disk, plus scope
        /// items the plugins flag as missed. For example, if stored files A and B exist and B has
        /// been deleted, B is collected. If the answer is Delete, B is removed from the shared list
        /// and TaskModified is set, which forces SaveScheduledResources to rewrite the task without
        /// B. With Retain, nothing changes.
        /// </summary>
        private void CheckNonExistingResources(AbstractSchedulePluginTask task, PluginResourcesScopeDo newScope)
        {
            var nonExistingResources = new List<ResourceItem>();
            // The check reads the task's stored files and folders, not the shared list the user
            // may have edited.
            var files = ObjectSerializer.DeserializeObject<List<ClientFile>>(task.PluginTask.Get("Files"));
            var folders = ObjectSerializer.DeserializeObject<List<ClientFolder>>(task.PluginTask.Get("Folders"));
            
            foreach (ClientFile item in files)
            {
                if (!System.IO.File.Exists(item.Name))
                {
                    nonExistingResources.Add(new ResourceItem(item.Name, ResourceType.File));
                }
            }
            foreach (ClientFolder item in folders)
            {
                if (!FileSystemHelper.IsPathExist(item.Name))
                {
                    nonExistingResources.Add(new ResourceItem(item.Name, ResourceType.Folder));
                }
            }

            foreach (var systemStateStore in newScope.StoreItems)
            {
                foreach (var resource in systemStateStore.Items)
                {
                    if (resource.IsMissed)
                    {
                        nonExistingResources.Add(new ResourceItem(resource.Data, ResourceType.SystemState));
                    }
                }
            }

            if (nonExistingResources.Count > 0)
            {
                // The question appears only the first time missing items are found; after that the
                // remembered answer is applied without prompting.
                if (missResourcesResult == MissResourcesResult.Undefined)
                {
                    var showResult = MessageBox.Show(GarneVio.Resources.ResourceStrings.GetString("REMOVE_NONEXISTINGRESOURCES_QUERY"), GarneVio.Resources.ResellerResources.Instance.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    missResourcesResult = (showResult == DialogResult.Yes) ? MissResourcesResult.Delete : MissResourcesResult.Retain;
                }
                if (missResourcesResult == MissResourcesResult.Delete)
                {
                    var hasSystemStateChanges = false;
                    foreach (var item in nonExistingResources)
                    {
                        // Missed system-state items are not in the resources list; they are
                        // removed from the scope below instead.
                        if (item.Type == ResourceType.SystemState)
                        {
                            hasSystemStateChanges = true;
                            continue;
                        }

                        resources.Remove(item);
                    }

                    if (hasSystemStateChanges)
                    {
                        foreach (var systemStateStore in newScope.StoreItems)
                        {
                            // The scope is pruned in place, so the "Systemstates" entries written
                            // at the end of SaveScheduledResources leave the missed items out.
                            systemStateStore.Items.RemoveAll(x => x.IsMissed);
                        }
                    }

                    DataExplorer.TaskModified = true;
                }
            }
        }

        /// <summary>
        /// The request is only recorded here; the navigation happens on the next idle pass.
        /// </summary>
        private void RequestGoToFolder(string path)
        {
            goToFolderPath = path;
        }

        private void CheckGoToFolderRequest()
        {
            if (string.IsNullOrEmpty(goToFolderPath))
            {
                return;
            }

            var folderPath = goToFolderPath;
            // The request is cleared before navigating, so each posted path is visited only once.
            goToFolderPath = null;
            DataExplorer.GoToFolder(folderPath);
        }

        private void CheckForPostedRequests()
        {
            CheckGoToFolderRequest();
        }

        public void KeyF5Pressed()
        {
            if(refreshEnabled)
            {
                // Refresh is allowed only while the explorer reports that refreshing is possible.
                DataExplorer.RefreshSelected();
            }
        }

        private void URL_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key posts the typed path as a navigation request.
            if (e.KeyCode == Keys.Return)
            {
                RequestGoToFolder(cbUrl.Text);
            }
        }

        /// <summary>
        /// Returns DateTime.Now if there were unsaved edits and DateTime.MinValue otherwise. The
        /// save still runs in both cases and may write when only the plugin scope changed or
        /// missing items were dropped.
        /// </summary>
        public DateTime SaveDataInformation()
        {
            try
            {
                if (privilegesUsed)
                {
                    Win32Helper.SetPrivilege("SeBackupPrivilege", false);
                }
            }
            catch(Exception ex) { }
            privilegesUsed = false;
            var retVal = DateTime.MinValue;
            Controller.BeginUpdate();
            if (DataExplorer.TaskModified)
            {
                retVal = DateTime.Now;
            }
            ReflectSchedulerSettings();
            DataExplorer.TaskModified = false;
            Controller.EndUpdate();

            return retVal;
        }
        /// <summary>
        /// Only clears the edit flag and the privilege. The shared lists are not reloaded here, so
        /// they keep the user's edits until the next load.
        /// </summary>
        public void UndoDataInformation()
        {
            try
            {
                if (privilegesUsed)
                {
                    Win32Helper.SetPrivilege("SeBackupPrivilege", false);
                }
            }
            catch(Exception ex) {  }
            privilegesUsed = false;
            Controller.BeginUpdate();
            try
            {
                DataExplorer.TaskModified = false;
            }
            finally
            {
                Controller.EndUpdate();
            }
        }

        private void DataExplorerOnRefreshStatusUpdated(object sender, bool status)
        {
            refreshEnabled = status;
        }

        private void DoInitTask()
        {
            if (Controller.State.Data != null)
            {
                // The flag is cleared before ReflectedTask is assigned. The setter's save of a
                // previous task therefore writes only if that task's plugin scope changed or
                // missing items were dropped.
                DataExplorer.TaskModified = false;
                ReflectedTask = GetControllerData().Task;
                InitScheduleTaskView(reflectedTask);
            }
        }

        private StateConstants.ScheduleTaskStateData GetControllerData()
        {
            return Controller.State.Data as StateConstants.ScheduleTaskStateData;
        }

        /// <summary>
        /// Adds the drive unless an entry with the same drive, source and encrypted credentials
        /// already exists. The task's "MappedDrives" entry is written only when the drive was
        /// added. The view then refreshes from the Desktop.
        /// </summary>
        public void UpdateReflectedTask(MapDriveInfo driveInfo)
        {
            if (null != driveInfo)
            {
                if (mappedDrives.Count(d => d.Drive.Equals(driveInfo.Drive) && d.NetworkSource.Equals(driveInfo.NetworkSource) && d.CryptedLogin.Equals(driveInfo.CryptedLogin) && d.CryptedPassword.Equals(driveInfo.CryptedPassword)) == 0)
                {
                    driveInfo.CryptDataForSave();
                    mappedDrives.Add(driveInfo);
                    ReflectedTask.PluginTask.Set("MappedDrives", ObjectSerializer.SerializeObject(driveInfo));
                }

                RefreshRoot();
            }
        }

        public void RefreshRoot()
        {
            // Resets the explorer to the Desktop before refreshing, so new or removed drives
            // appear in the tree.
            DataExplorer.StartUpDirectory = Explorer.Enums.StartupFolder.DesktopDirectory;
            DataExplorer.RefreshSelected();
        }

        public List<MapDriveInfo> GetMappedDrives()
        {
            return mappedDrives;
        }

        public void RemoveDrive(string driveName)
        {
            // Matches on the first character only, so "Z:\" finds an entry whose Drive is "Z:".
            // The compare is case-sensitive, and only the in-memory list changes, not the task's
            // stored entries.
            MapDriveInfo mapDriveInfo = mappedDrives.Find(info => info.Drive[0] == driveName[0]);

            if (null != mapDriveInfo)
            {
                mappedDrives.Remove(mapDriveInfo);
            }
            RefreshRoot();
        }

        private void LocalSystemViewDisposed(object sender, EventArgs e)
        {
            // Detaches the named handlers so the explorer no longer calls into the disposed view.
            DataExplorer.OnRefreshStatusUpdated -= DataExplorerOnRefreshStatusUpdated;
            DataExplorer.PluginResourceTypeChanged -= DataExplorerOnPluginResourceTypeChanged;
        }

        /// <summary>
        /// Swaps in a new plugin task of the matching kind when the current one is of another kind,
        /// or always when the task is new, which drops any resources held in the old plugin task.
        /// </summary>
        private void DataExplorerOnPluginResourceTypeChanged(PluginTaskResourceType pluginType)
        {
            switch (pluginType)
            {
                case PluginTaskResourceType.File:
                {
                    if (!(ReflectedTask.PluginTask is FilePluginTask) || ReflectedTask.IsNewTask)
                    {
                        ReflectedTask.PluginTask = new FilePluginTask();
                        // New file tasks start with an Except filter filled with the default
                        // filters from the remote settings.
                        ReflectedTask.PluginTask.Set("FilterType", ObjectSerializer.SerializeObject(DataFilterType.ExceptFiles));
                        ReflectedTask.PluginTask.Set("ExceptFilesFilter", ObjectSerializer.SerializeObject(RemoteServiceSettings.Settings.DefaultFilters));
                    }
                } break;
                case PluginTaskResourceType.Sql:
                {
                    if (!(ReflectedTask.PluginTask is SqlPluginTask) || ReflectedTask.IsNewTask)
                    {
                        ReflectedTask.PluginTask = new SqlPluginTask();
                    }
                }   break;
                // System state and VSS components share the same common plugin task type.
                case PluginTaskResourceType.SystemState:
                case PluginTaskResourceType.VSS_COMPONENTS:
                {
                    if (!(ReflectedTask.PluginTask is CommonPluginTask) || ReflectedTask.IsNewTask)
                    {
                        ReflectedTask.PluginTask = new CommonPluginTask();
                    }
                }   break;
                case PluginTaskResourceType.Mapi:
                {
                    if (!(ReflectedTask.PluginTask is MapiPluginTask) || ReflectedTask.IsNewTask)
                    {
                        ReflectedTask.PluginTask = new MapiPluginTask();
                    }
                }   break;
                case PluginTaskResourceType.ExchangeVss:
                {
                    if (!(ReflectedTask.PluginTask is ExchangeVssPluginTask) || ReflectedTask.IsNewTask)
                    {
                        ReflectedTask.PluginTask = new ExchangeVssPluginTask();
                    }
                } break;
                // Any other resource type throws, so each new PluginTaskResourceType needs its own
                // case here.
                default:
                    throw new NotSupportedException("Plug-in type is not supported by backup plug-in tasks");
            }
        }

        /// <summary>
        /// Releases designer components, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the white main panel that the constructor fills with the explorer. It also
        /// creates the address combo box and hooks Enter-key navigation to it.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMain = new Panel();
            this.cbUrl = new ComboBox();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = Color.White;
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(5, 5);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new Padding(10);
            this.pnlMain.Size = new Size(622, 475);
            this.pnlMain.TabIndex = 0;
            // 
            // cbUrl
            // 
            this.cbUrl.Dock = DockStyle.Fill;
            this.cbUrl.ItemHeight = 13;
            this.cbUrl.Location = new Point(53, 0);
            this.cbUrl.Name = "cbUrl";
            this.cbUrl.Size = new Size(484, 21);
            this.cbUrl.TabIndex = 3;
            this.cbUrl.KeyUp += new KeyEventHandler(this.URL_KeyUp);
            // 
            // LocalSystemView
            // 
            this.BackColor = Color.FromArgb(244, 247, 250);
            this.Controls.Add(this.pnlMain);
            this.Font = new Font("Tahoma", 8.25F);
            this.Name = "LocalSystemView";
            this.Padding = new Padding(5);
            this.Size = new Size(632, 485);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
