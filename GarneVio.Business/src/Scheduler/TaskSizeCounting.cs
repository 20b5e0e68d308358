/*
 * Counts the total byte size and item count of everything a scheduled backup task selects, on one
 * background thread per task name. StartCounting starts a lowest-priority thread and records it in
 * countingThreads together with the task's ResourcesModifiedTime. That thread maps the task's
 * network drives to free letters in a per-thread table, then adds SQL databases, MAPI mailboxes
 * and folders, Exchange VSS stores and files and folders into one pair of running totals. Progress
 * events go out at most once every 333 ms, tracked through taskSizeProgress. When the thread
 * finishes, it removes both of its dictionary entries, writes the totals back to the task and
 * raises the finished event, and it always unmaps the drives last.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;

using Alphaleonis.Win32.Filesystem;
using FileAttributes = System.IO.FileAttributes;

using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.Plugins.ExchangeVss;
using GarneVio.Business.Backuper.ReparsePoints;
using GarneVio.Business.Common;
using GarneVio.Business.NetworkDriveMap;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.Scripts;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.SQLServer;
using GarneVio.Plugins.Systemstate;

using MAPIPlugin.Wrapper;

namespace GarneVio.Business.Scheduler
{
    public class TaskSizeCounting : Singleton<TaskSizeCounting>
    {
        /// <summary>
        /// Values of ClientMAPIResource.Type that CountMapi handles; a resource of any other type
        /// adds nothing but still triggers a progress update.
        /// </summary>
        private const int MapiMailboxResourceType = 16389;
        private const int MapiFolderResourceType = 16391;

        /// <summary>
        /// Raised on the counting thread only after the totals have been stored on the task, so
        /// handlers can read the final TotalSize and TotalFiles.
        /// </summary>
        public event System.Action<AbstractSchedulePluginTask> TaskCountingFinished;
        /// <summary>
        /// Arguments are the task name, bytes so far and items so far. It is raised through
        /// delegate BeginInvoke, so handlers run on thread-pool threads and may overlap each other
        /// and the counting itself.
        /// </summary>
        public event System.Action<string, long, long> TaskCounting;

        /// <summary>
        /// Task name to running thread plus the ResourcesModifiedTime that thread was started for.
        /// Every access locks the dictionary instance itself, which is also what the Add and Remove
        /// helpers lock.
        /// </summary>
        Dictionary<string, TaskCountingData> countingThreads = new Dictionary<string, TaskCountingData>();
        /// <summary>
        /// Task name to the time the last progress event fired. DateTime.MinValue means no event
        /// has fired yet, so the first update always fires.
        /// </summary>
        Dictionary<string, DateTime> taskSizeProgress = new Dictionary<string, DateTime>();

        /// <summary>
        /// Each counting thread gets its own source-drive to assigned-letter table; it is null on a
        /// thread until MapDriveRoutine is called there with shouldMap set, and CorrectPath and the
        /// map/unmap helpers depend on that having happened first.
        /// </summary>
        [ThreadStatic]
        private static Hashtable hashForMap;

        private TaskSizeCounting()
        {
        }

        public void Init()
        {
        }

        /// <summary>
        /// For a new task, the totals only go onto the passed object. Otherwise they are also
        /// copied onto the scheduler's stored task with the same name, if one exists, and the
        /// scheduler is saved even when no stored task was found.
        /// </summary>
        private void OnTaskCountingFinished(AbstractSchedulePluginTask task, long size, long filesCount)
        {
            task.TotalSize = size;
            task.TotalFiles = filesCount;
            if (!task.IsNewTask)
            {
                AbstractSchedulePluginTask abstractPluginTask = Singleton<SchedulerService>.Instance.Tasks.GetTask(task.TaskName);
                if (abstractPluginTask != null)
                {
                    abstractPluginTask.TotalSize = task.TotalSize;
                    abstractPluginTask.TotalFiles = task.TotalFiles;
                }

                Singleton<SchedulerService>.Instance.Save();
            }
        }

        private void FireTaskCountingFinished(AbstractSchedulePluginTask task, long size, long filesCount)
        {
            OnTaskCountingFinished(task, size, filesCount);
            if (TaskCountingFinished != null)
            {
                TaskCountingFinished(task);
            }
        }

        private void FireTaskCountingProgress(string taskName, long size, long filesCount)
        {
            if (TaskCounting != null)
            {
                TaskCounting(taskName, size, filesCount);
            }
        }

        /// <summary>
        /// An existing entry is discarded and its thread stopped in two cases: the task's resources
        /// changed since that count began, or its thread is no longer alive, as after an error or
        /// abort that left the entry behind. If the entry is for a live thread on unchanged
        /// resources, the call does nothing and the running count continues.
        /// </summary>
        public void StartCounting(AbstractSchedulePluginTask task)
        {
            TaskCountingData value;
            bool found;
            lock (countingThreads)
            {
                found = countingThreads.TryGetValue(task.TaskName, out value);
            }

            if (found)
            {
                if (value.ResourcesModified != task.ResourcesModifiedTime)
                {
                    StopCounting(task);
                }
                else if (value.Thread != null && !value.Thread.IsAlive)
                {
                    StopCounting(task);
                }
            }

            bool running;
            lock (countingThreads)
            {
                running = countingThreads.ContainsKey(task.TaskName);
            }

            if (!running)
            {
                // Resets the task's reported values to -1 before the new thread reports any real
                // totals.
                task.CountingUpdate(-1, -1);

                // A background thread does not keep the process alive, and lowest priority keeps
                // the scan from competing with other work.
                Thread th = new Thread(new ParameterizedThreadStart(CountingThread))
                {
                    Name = String.Format("Task ('{0}') counting thread", task.TaskName),
                    IsBackground = true,
                    Priority = ThreadPriority.Lowest
                };
                th.Start(task);

                // The entry is added after Start. If the thread has already ended by then, the
                // next StartCounting call sees IsAlive false and replaces it.
                TaskCountingData countingData = new TaskCountingData() { ResourcesModified = task.ResourcesModifiedTime, Thread = th };
                AddItemToDictionarySync<string, TaskCountingData>(countingThreads, task.TaskName, countingData);
            }
        }

        /// <summary>
        /// Aborts and waits for the task's thread, and the finally still removes both dictionary
        /// entries if aborting or joining throws. When no entry exists for the task name, nothing
        /// happens.
        /// </summary>
        public void StopCounting(AbstractSchedulePluginTask task)
        {
            TaskCountingData value;
            bool found;
            lock (countingThreads)
            {
                found = countingThreads.TryGetValue(task.TaskName, out value);
            }

            if (found)
            {
                try
                {
                    StopCounting(value.Thread);
                }
                finally
                {
                    RemoveItemFromDictionarySync<string, TaskCountingData>(countingThreads, task.TaskName);
                    RemoveItemFromDictionarySync<string, DateTime>(taskSizeProgress, task.TaskName);
                }
            }
        }

        /// <summary>
        /// Removing a missing key is a no-op, so StopCounting and the counting thread can both
        /// remove the same entries without error.
        /// </summary>
        private void RemoveItemFromDictionarySync<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key)
        {
            lock (dictionary)
            {
                if (dictionary.ContainsKey(key))
                {
                    dictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// An existing key keeps its old value; a second add for the same task name is ignored
        /// rather than overwriting or throwing.
        /// </summary>
        private void AddItemToDictionarySync<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            lock (dictionary)
            {
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Join blocks the caller until the aborted thread ends, including that thread's finally
        /// block, which unmaps its drives.
        /// </summary>
        void StopCounting(Thread thread)
        {
            if (thread != null && thread.IsAlive)
            {
                thread.Abort();
                thread.Join();
            }
        }

        /// <summary>
        /// Uses the letter RemapDrives assigned to this drive. A drive that got no letter makes the
        /// lookup return null and ToString throw, which MapDriveRoutine reports before it moves on
        /// to the next drive.
        /// </summary>
        private void MapBeforeCounting(MapDriveInfo m)
        {
            string mappedDriveLabel = hashForMap[m.Drive].ToString();
            // Maps only when the assigned letter is not already reachable, so an existing mapping
            // is reused rather than mapped twice.
            if (!Alphaleonis.Win32.Filesystem.Directory.Exists(mappedDriveLabel))
            {
                DriveMapper dm = new DriveMapper(m);
                dm.MapDrive(mappedDriveLabel);
            }
        }

        /// <summary>
        /// Unmaps only a letter that is currently reachable, so a drive whose mapping failed
        /// earlier is skipped quietly.
        /// </summary>
        private void UnmapAfterCounting(MapDriveInfo m)
        {
            string mappedDriveLabel = hashForMap[m.Drive].ToString();
            if (Alphaleonis.Win32.Filesystem.Directory.Exists(mappedDriveLabel))
            {
                DriveMapper.UnMapDrive(mappedDriveLabel);
            }
        }

        /// <summary>
        /// Builds a pool of candidate letters in the string's order, removes the letters of
        /// existing drives and of the task's own mapped drives, then gives each mapped drive the
        /// next free letter. For example, with C: and D: present and the task mapping Q: and W:,
        /// the pool starts at "ERTY…", so Q: gets "E:" and W: gets "R:". Drives left over after the
        /// pool runs out get no entry.
        /// </summary>
        private void RemapDrives(AbstractSchedulePluginTask task)
        {
            string lettersForMapping = "QWERTYUIOPSDFGHJKLZXCVNM";
            System.IO.DriveInfo[] myDrives = System.IO.DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo drive in myDrives)
            {
                if (lettersForMapping.IndexOf(drive.Name.ToUpper()[0]) >= 0)
                    lettersForMapping = lettersForMapping.Remove(lettersForMapping.IndexOf(drive.Name.ToUpper()[0]), 1);
            }

            if (task != null)
            {
                string mappedDrives = task.PluginTask.Get("MappedDrives");
                if (!String.IsNullOrEmpty(mappedDrives))
                {
                    List<MapDriveInfo> mappedDrivesLst = ObjectSerializer.DeserializeObject<List<MapDriveInfo>>(mappedDrives);
                    if (mappedDrivesLst != null && mappedDrivesLst.Count > 0)
                    {
                        foreach (MapDriveInfo m in mappedDrivesLst)
                        {
                            // Only the first character of each drive name is used to remove a
                            // letter, upper-cased to match the pool.
                            if (lettersForMapping.IndexOf(m.Drive.ToUpper()[0]) >= 0)
                                lettersForMapping = lettersForMapping.Remove(lettersForMapping.IndexOf(m.Drive.ToUpper()[0]), 1);
                        }

                        foreach (MapDriveInfo m in mappedDrivesLst)
                        {
                            if (lettersForMapping.Length > 0)
                            {
                                // Keys are m.Drive exactly as stored, and CorrectPath looks them
                                // up by the path's first two characters upper-cased, so a match
                                // needs the form "Q:". If the same drive appears twice in the
                                // list, Hashtable.Add throws and the count ends through
                                // CountingThread's error handler.
                                hashForMap.Add(m.Drive, lettersForMapping[0] + ":");
                                lettersForMapping = lettersForMapping.Remove(0, 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps a mapped drive prefix for its assigned letter. With the example above,
        /// "Q:\data\a.txt" becomes "E:\data\a.txt". Paths shorter than two characters and paths
        /// whose prefix has no entry are returned unchanged.
        /// </summary>
        private string CorrectPath(string path)
        {
            if (path.Length < 2)
            {
                return path;
            }
            string drive = path.Substring(0, 2).ToUpper();
            if (hashForMap.ContainsKey(drive))
            {
                path = path.Remove(0, 2);
                return hashForMap[drive] + path;
            }

            return path;
        }

        /// <summary>
        /// With shouldMap, it creates a new table for this thread and assigns letters before
        /// mapping. The unmap call later reuses the table from that earlier call on the same
        /// thread.
        /// </summary>
        private void MapDriveRoutine(AbstractSchedulePluginTask task, bool shouldMap, bool shouldUnmap)
        {
            if (shouldMap)
            {
                hashForMap = new Hashtable();
                RemapDrives(task);
            }

            if (task != null)
            {
                string mappedDrives = task.PluginTask.Get("MappedDrives");
                if (!String.IsNullOrEmpty(mappedDrives))
                {
                    List<MapDriveInfo> mappedDrivesLst = ObjectSerializer.DeserializeObject<List<MapDriveInfo>>(mappedDrives);
                    if (mappedDrivesLst != null && mappedDrivesLst.Count > 0)
                    {
                        foreach (MapDriveInfo m in mappedDrivesLst)
                        {
                            try
                            {
                                // Runs on each freshly deserialized entry before it is mapped or
                                // unmapped.
                                m.DecryptDataAfterLoad();

                                if (shouldMap)
                                {
                                    MapBeforeCounting(m);
                                }
                                else if (shouldUnmap)
                                {
                                    UnmapAfterCounting(m);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Each drive's failure is reported and skipped, so one bad drive
                                // does not stop the others from being mapped or unmapped.
                                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Exceptions, new object[0], ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds MinValue only when the task has no entry yet, which guarantees that the first
        /// UpdateCountingProgress raises an event.
        /// </summary>
        private void ResetTaskSizeForCounting(AbstractSchedulePluginTask task)
        {
            AddItemToDictionarySync<string, DateTime>(taskSizeProgress, task.TaskName, DateTime.MinValue);
        }

        /// <summary>
        /// Always pushes the totals to the task. The event fires only when more than 333 ms have
        /// passed since the last one, so after a fire at 0 ms, updates at 100 ms and 300 ms are
        /// skipped and one at 400 ms fires. If StopCounting has removed the entry, MinValue is used
        /// instead, the event fires, and the indexer assignment re-adds the entry.
        /// </summary>
        private void UpdateCountingProgress(AbstractSchedulePluginTask task, long size, long filesCount)
        {
            DateTime lastProgressUpdate = DateTime.MinValue;

            task.CountingUpdate(size, filesCount);

            lock (taskSizeProgress)
            {
                if (taskSizeProgress.ContainsKey(task.TaskName))
                {
                    lastProgressUpdate = (DateTime)taskSizeProgress[task.TaskName];
                }
            }

            try
            {
                TimeSpan difTime = DateTime.Now.Subtract(lastProgressUpdate);
                if (difTime.TotalMilliseconds > 333) //real updates happen every 0.333 seconds
                {
                    lock (taskSizeProgress)
                    {
                        taskSizeProgress[task.TaskName] = DateTime.Now;
                    }

                    // The counting thread does not wait for handlers, and any exception from
                    // starting the call is swallowed, so progress reporting never stops the count.
                    Action<string, long, long> a = new Action<string, long, long>(FireTaskCountingProgress);
                    a.BeginInvoke(task.TaskName, size, filesCount, null, null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Steps run in a fixed order: enable the privilege, initialize plugins, reset progress,
        /// map drives, count SQL, then MAPI, then Exchange, then files, remove the entries, and
        /// raise the finished event. An abort or error skips the rest, so no finished event is
        /// raised, and the entries stay until the next StartCounting or StopCounting. Drives are
        /// always unmapped, and the privilege is dropped only if this thread enabled it.
        /// </summary>
        private void CountingThread(object value)
        {
            AbstractSchedulePluginTask task = value as AbstractSchedulePluginTask;
            bool privilege = false;
            if (task != null)
            {
                try
                {
                    // If enabling fails, privilege stays false, so the later revoke is skipped.
                    if (Singleton<ServiceSettingsEngine>.Instance.Settings.UsePrivileges)
                    {
                        privilege = Win32Helper.SetPrivilege("SeBackupPrivilege", true);
                    }
                }
                catch (Exception)
                {
                    privilege = false;
                }

                // Tracks which phase is running so an error is logged under that phase's type;
                // MAPI and Exchange share PluginExchange.
                ResourceFileType calculatingType = ResourceFileType.Undefined;
                try
                {
                    try
                    {
                        BackupHelper.DoInitPlugins();
                        ResetTaskSizeForCounting(task);
                        MapDriveRoutine(task, true, false);

                        long size = 0;
                        long filesCount = 0;

                        calculatingType = ResourceFileType.PluginSQL;
                        CountSql(task, ref size, ref filesCount);

                        calculatingType = ResourceFileType.PluginExchange;
                        CountMapi(task, ref size, ref filesCount);
                        CountExchange(task, ref size, ref filesCount);

                        calculatingType = ResourceFileType.LocalFile;
                        CountFiles(task, ref size, ref filesCount);

                        // Entries are removed before the finished event, so a handler that calls
                        // StartCounting begins a fresh count instead of finding this one.
                        RemoveItemFromDictionarySync<string, TaskCountingData>(countingThreads, task.TaskName);
                        RemoveItemFromDictionarySync<string, DateTime>(taskSizeProgress, task.TaskName);

                        FireTaskCountingFinished(task, size, filesCount);
                    }
                    catch (ThreadAbortException)
                    {

                    }
                    catch (Exception ex)
                    {
                        EventLogWriter.WriteError(String.Format("Error counting size of task '{0}'.", task.TaskName), ex, LogAction.TaskCounting, EventLogHelper.GetLogType(calculatingType));
                    }
                }
                finally
                {
                    MapDriveRoutine(task, false, true);
                }

                try
                {
                    if (privilege)
                    {
                        Win32Helper.SetPrivilege("SeBackupPrivilege", false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs only when SQL Server support is on and the task has resources. The databases of
        /// active servers are loaded first if they have not been. An item whose Name is one leading
        /// character followed by the server's ServerPath counts every backupable database on that
        /// server; any other item counts the single database found by its full path. Each database
        /// adds its Size and 1 item.
        /// </summary>
        private void CountSql(AbstractSchedulePluginTask task, ref long size, ref long filesCount)
        {
            List<ClientSQLDatabase> pluginResources = ObjectSerializer.DeserializeObject<List<ClientSQLDatabase>>(task.PluginTask.Get("SqlDatabases"));

            if (Singleton<ServiceSettingsEngine>.Instance.Settings.ActivateSQLServer && task.PluginTask.HasResources())
            {
                //get database names if needed
                foreach (SqlServerPlugin sqlServerPlugin in PluginConstants.SqlServerPluginList.Values)
                {
                    if (sqlServerPlugin.SqlServerBackend.SqlActive && sqlServerPlugin.SqlServerBackend.Databases == null)
                    {
                        sqlServerPlugin.SqlServerBackend.GetDatabases(false);
                    }
                }

                foreach (ClientSQLDatabase item in pluginResources)
                {
                    // Indexing the plugin list throws for an unknown server key, which ends the
                    // count through CountingThread's error handler.
                    SQLServerBackend sqlServerBackend = PluginConstants.SqlServerPluginList[item.SqlServer].SqlServerBackend;

                    if (item.Name.Remove(0, 1) == sqlServerBackend.ServerPath)
                    {
                        foreach (SQLServerDatabase database in sqlServerBackend.Databases)
                        {
                            if (database.IsBackupable)
                            {
                                size += database.Size;
                                filesCount += 1;
                            }
                        }
                    }
                    else
                    {
                        SQLServerDatabase database = sqlServerBackend.GetDatabaseByFullPath(item.Name);
                        if (database != null)
                        {
                            size += database.Size;
                            filesCount += 1;
                        }
                    }
                }

                // Progress is reported once, after all SQL items have been added.
                UpdateCountingProgress(task, size, filesCount);
            }
        }

        /// <summary>
        /// The whole MAPI phase sits inside a try with an empty catch, so a failure while creating
        /// the wrapper, initializing, logging on or counting keeps whatever was added before it,
        /// and counting goes on to Exchange.
        /// </summary>
        private void CountMapi(AbstractSchedulePluginTask task, ref long size, ref long filesCount)
        {
            List<ClientMAPIResource> mapiResources = ObjectSerializer.DeserializeObject<List<ClientMAPIResource>>(task.PluginTask.Get("MAPIResources"));
            if (mapiResources.Count > 0)
            {
                try
                {
                    Mapi33Wrapper mapi = new Mapi33Wrapper(Singleton<ServiceSettingsEngine>.Instance.Settings.Exchange2007AdminAccount, false, Singleton<ServiceSettingsEngine>.Instance.Settings.FolderLevelMailBatchSize);
                    try
                    {
                    mapi.Initialize(Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteMAPI, Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteExchangeServer);

                    // Logs on to the configured remote server only when remote MAPI is on and a
                    // server name is set; otherwise it logs on to the local machine name.
                    if (Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteMAPI && Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteExchangeServer != string.Empty)
                    {
                        mapi.Logon(Singleton<ServiceSettingsEngine>.Instance.Settings.RemoteExchangeServer);
                    }
                    else
                    {
                        mapi.Logon(Environment.MachineName);
                    }

                    // Resources are counted only if both initialization and logon succeeded;
                    // otherwise this phase adds nothing.
                    if (mapi.IsInitialized && mapi.IsLogged)
                    {
                        foreach (ClientMAPIResource resource in mapiResources)
                        {
                            switch (resource.Type)
                            {
                                case MapiMailboxResourceType:
                                    long mailboxSize = 0;
                                    long numberOfFolders = 0;
                                    try
                                    {
                                        mapi.GetMAPIMailboxSizeAndFolderNumbers(resource.ID, out mailboxSize, out numberOfFolders);
                                    }
                                    catch
                                    {
                                    }
                                    // A failed lookup leaves both values at 0, so the mailbox adds
                                    // nothing, while counting continues with the next resource.
                                    size += mailboxSize;
                                    filesCount += numberOfFolders;
                                    break;

                                case MapiFolderResourceType:
                                    try
                                    {
                                        // The IDPath must have at least four backslash-separated
                                        // segments. For "a\b\c\d", the segments "c" and "d" are
                                        // passed and the folder counts as one item.
                                        string[] folderTree = resource.IDPath.Split('\\');

                                        if (folderTree.Length > 3)
                                        {
                                            size += mapi.GetMAPIFolderSize(resource.ID, folderTree[2], folderTree[3]);
                                            filesCount += 1;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    break;
                            }

                            UpdateCountingProgress(task, size, filesCount);
                        }
                    }
                    }
                    finally
                    {
                        // Nested finally blocks make sure Dispose still runs if Uninitialize
                        // throws.
                        try
                        {
                            mapi.Uninitialize();
                        }
                        finally
                        {
                            mapi.Dispose();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Exchange VSS stores are counted by ExchangeVssSizeCounting, which adds to the same
        /// running totals through ref.
        /// </summary>
        private void CountExchange(AbstractSchedulePluginTask task, ref long size, ref long filesCount)
        {
            ExchangeVssSizeCounting counting = new ExchangeVssSizeCounting();

            List<ClientExchangeStore> pluginResources = ObjectSerializer.DeserializeObject<List<ClientExchangeStore>>(task.PluginTask.Get("ExchangeVssStores"));
            counting.CountExchangeSize(pluginResources, ref size, ref filesCount);
        }

        /// <summary>
        /// Files listed one by one are rewritten through CorrectPath and counted only if they exist
        /// and match the task's filter. A progress update follows each file, and a per-file error
        /// skips only that file.
        /// </summary>
        private void CountFiles(AbstractSchedulePluginTask task, ref long size, ref long filesCount)
        {
            DomainObjects.Filters.DataFilterType type = ObjectSerializer.DeserializeObject<GarneVio.DomainObjects.Filters.DataFilterType>(task.PluginTask.Get("FilterType"));
            List<FilterItem> filter = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter"));
            List<ClientFile> listFiles = ObjectSerializer.DeserializeObject<List<ClientFile>>(task.PluginTask.Get("Files"));
            List<ClientFolder> listFolders = ObjectSerializer.DeserializeObject<List<ClientFolder>>(task.PluginTask.Get("Folders"));

            foreach (ClientFile clientFile in listFiles)
            {
                try
                {
                    string corrected = CorrectPath(clientFile.Name);
                    if (Alphaleonis.Win32.Filesystem.File.Exists(corrected) && FilterProcessor.MatchFilter(type, filter, corrected))
                    {
                        filesCount += 1;
                        size += new Alphaleonis.Win32.Filesystem.FileInfo(corrected).Length;
                    }

                    UpdateCountingProgress(task, size, filesCount);
                }
                catch (Exception)
                {
                }
            }

            // One detector is shared by all top-level folders, so IsResourceProcessed sees every
            // folder visited in this count.
            LoopDetector loopDetector = new LoopDetector();
            foreach (ClientFolder item in listFolders)
            {
                // This call has no try of its own. An error at a top-level folder ends the count
                // through CountingThread, while errors in subfolders are caught inside
                // CountFolder.
                CountFolder(task, new DirectoryInfo(CorrectPath(item.Name)), ref size, ref filesCount, loopDetector);
            }
        }

        /// <summary>
        /// Recursively adds the files of a folder and its subfolders. A missing folder adds
        /// nothing. A reparse point is skipped when junction backup is off; otherwise its target is
        /// used for the filter check, while files are still listed through the link path itself.
        /// </summary>
        private void CountFolder(AbstractSchedulePluginTask task, DirectoryInfo directory, ref long size, ref long filesCount, LoopDetector loopDetector)
        {
            string normalizedPath = FileSystemHelper.NormalizePath(Path.GetLongPath(directory.FullName));
            DirectoryInfo inf = new DirectoryInfo(normalizedPath);
            string targetPath = inf.FullName;

            if (inf.Exists)
            {
                if ((inf.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                {
                    if (!Singleton<ServiceSettingsEngine>.Instance.Settings.DoJunctionsBackup)
                    {
                        return;
                    }
                    targetPath = JunctionPoint.GetTarget(targetPath);
                }

                List<FilterItem> filter = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter"));
                // Stops at an empty target, a folder the pattern excludes, or a path the detector
                // reports as already processed. The detector is keyed by the link path rather than
                // the target.
                if (String.IsNullOrEmpty(targetPath) || FilterProcessor.MatchFolderPattern(filter, targetPath) || loopDetector.IsResourceProcessed(inf.FullName))
                {
                    return;//continue with next subfolder
                }

                // Files with any attribute in this mask are skipped, which is how the task's
                // ShowHiddenFiles choice applies.
                FileAttributes attributes = BackupHelper.GetHiddenResources(task.ShowHiddenFiles);

                DomainObjects.Filters.DataFilterType type = ObjectSerializer.DeserializeObject<GarneVio.DomainObjects.Filters.DataFilterType>(task.PluginTask.Get("FilterType"));
                // An error while listing files is not caught here, so it skips this whole folder,
                // subfolders included, through the caller's catch.
                foreach (FileInfo fi in inf.GetFiles())
                {
                    if ((fi.Attributes & attributes) == 0 && Alphaleonis.Win32.Filesystem.File.Exists(fi.FullName) && FilterProcessor.MatchFilter(type, filter, fi.FullName))
                    {
                        size += fi.Length;
                        filesCount += 1;
                    }

                    UpdateCountingProgress(task, size, filesCount);
                }

                foreach (DirectoryInfo di in inf.GetDirectories())
                {
                    // Each subfolder is wrapped separately, so one failing subtree is skipped and
                    // its siblings are still counted.
                    try
                    {
                        CountFolder(task, di, ref size, ref filesCount, loopDetector);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
