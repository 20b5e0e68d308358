/*
 * Runs backup, restore and deletion jobs for the client through one shared service object, and
 * reports their start, progress and end to subscribers and to a notifier subject. The private
 * constructor loads settings and builds the backup plugins once, keyed by resource type. It also
 * builds the backup engine, the restore engine and the skipped-resource backuper, which share one
 * file plugin and one batch processor. Public entry points stamp each run with a process id taken
 * from the current clock ticks, raise a started event, then hand the work to an engine or to the
 * remote communication service. Several flags on the singleton, such as archive mode and the
 * cached block size, hold state between calls and are overwritten by each new backup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.Extentions;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Plugins.Exchange;
using GarneVio.Business.Backuper.Plugins.ExchangeVss;
using GarneVio.Business.Backuper.Plugins.File;
using GarneVio.Business.Backuper.Plugins.MAPI;
using GarneVio.Business.Backuper.Plugins.SQL;
using GarneVio.Business.Backuper.Plugins.SystemState;
using GarneVio.Business.Backuper.ReparsePoints;
using GarneVio.Business.Backuper.Retention;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Common;
using GarneVio.Business.Framework;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.ResourceModel.Exchange;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.MAPI;
using GarneVio.Plugins.Management;
using GarneVio.Service.Communication;
using GarneVio.KnownObjects;
using GarneVio.Entities.Settings;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Business.Backuper.Service
{
  using Resources = GarneVio.Business.ResourceModel.Resources;
  /// <summary>
  /// Singleton reached through Instance; it acts both as the backup state that plugins and engines
  /// read (IBackupState) and as the command surface callers use (IBackupService).
  /// </summary>
  public class BackupService : IBackupState, IBackupService
  {

    #region Events definition

    /// <summary>
    /// Event payload for BackupStarted; ProcessId is the tick-based id that the matching finished
    /// event carries too.
    /// </summary>
    public class BackupStartedNotificationArgs : EventArgs
    {
      public string TaskId { get; set; }
      public long ProcessId { get; set; }
    }

    /// <summary>
    /// Adds the final status to the started payload, so a subscriber can pair the two events by
    /// TaskId and ProcessId.
    /// </summary>
    public class BackupFinishedNotificationArgs : BackupStartedNotificationArgs
    {
      public BackuperStateStatus Status { get; set; }
    }

    public class RestoreStartedNotificationArgs : EventArgs
    {
      public long ProcessId { get; set; }
    }

    public class RestoreFinishedNotificationArgs : RestoreStartedNotificationArgs
    {
      public BackuperStateStatus Status { get; set; }
    }

    /// <summary>
    /// Deletion reuses the restore payloads, so its started event carries only ProcessId and its
    /// finished event adds Status.
    /// </summary>
    public class DeleteStartedNotificationArgs : RestoreStartedNotificationArgs
    {
    }

    public class DeleteFinishedNotificationArgs : RestoreFinishedNotificationArgs
    {
    }

    public class DeleteProgressNotificationArgs : EventArgs
    {
      public long ProcessId { get; set; }
      public int Percent { get; set; }
      public long ProcessedFiles { get; set; }
      public string ProcessingFile { get; set; }
      public string ProcessingFolder { get; set; }
    }

    /// <summary>
    /// Kind of work a progress update describes; the caller passes it into
    /// ProgressUpdateNotificationArgs.
    /// </summary>
    public enum ProcessType
    {
      Backup,
      BackupBatch,
      Counting,
      Restore,
      RestoreBatch,
      SpaceCheck,
      CrcCheck,
      ShadowCopy,
      BackuperThread
    }

    /// <summary>
    /// Snapshot of backup or restore counters that ProgressUpdate subscribers receive; each
    /// constructor copies the raw counters and then derives totals, compression, per-file progress
    /// and speed strings from them.
    /// </summary>
    public class ProgressUpdateNotificationArgs : EventArgs, IDisposable
    {
      public ProcessType Type { get; set; }
      public long ProcessId { get; set; }
      public string TaskId { get; set; }
      public bool IsBackup;
      public bool ForceProgress;
      public int CurrentProgress;
      /// <summary>
      /// Starts empty so that a snapshot built without a backup memento still carries a non-null
      /// effective speed string.
      /// </summary>
      public string CurrentSpeed = "";
      public string CurrentEffSpeed = "";
      public long TotalProcessedBytes;
      public long TotalProcessedFiles;
      public long TotalSendBytes;
      public long FullFileProcessedBytes;
      public long FullFileProcessedFiles;
      public long FullFileSendBytes;
      public long PatchFileProcessedBytes;
      public long PatchFileProcessedFiles;
      public long PatchFileSendBytes;
      public long NeededFileProcessedBytes;
      public long NoNeedFileProcessedBytes;
      public long NoNeedFileProcessedFiles;
      public long SkippedFileProcessedBytes;
      public long SkippedFileProcessedFiles;
      public long TotalBytes;
      public long TotalFiles;
      public long CurrentFileRetries;
      public long TotalFileRetries;
      /// <summary>
      /// Left true by both constructors; neither of them changes it.
      /// </summary>
      public bool UpdateAccountInfo = true;
      public long Ticks;
      public int Compression;
      public DateTime StartTime;

      public long CurrentFileProcessedBytes;
      public long CurrentFileTotalBytes;

      public long TotalRestoreBytes;
      public long TotalRestoreFiles;

      /// <summary>
      /// Fills the header fields even when backupInfo is null; in that case every counter stays
      /// zero and CurrentSpeed is left empty.
      /// </summary>
      public ProgressUpdateNotificationArgs(BackupMemento backupInfo, bool forceProgress, ProcessType type)
      {
        Type = type;
        // The process id and task id come from the report system and the scheduler's current task,
        // not from the memento; TaskId is null when no task is running.
        ProcessId = BackupReportSystem.Instance.ProcessId;
        var task = SchedulerService.Instance.CurrentTask;
        TaskId = task != null ? task.Id : null;
        IsBackup = true;
        CurrentSpeed = String.Empty;
        ForceProgress = forceProgress;

        if (backupInfo != null)
        {
          // When initial notifications are skipped, per-file figures describe the file being
          // uploaded instead of the file being processed, so the progress bar follows the upload.
          bool skipFiles = backupInfo.SkipInitialNotifications;
          var currentFile = skipFiles
            ? backupInfo.CurrentFileBeingUploaded
            : backupInfo.CurrentFileBeingProcessed;

          TotalBytes = backupInfo.TotalBytes;
          TotalFiles = backupInfo.TotalFiles;
          FullFileProcessedBytes = backupInfo.FullFileProcessedBytes;
          FullFileProcessedFiles = backupInfo.FullFileProcessedFiles;
          FullFileSendBytes = backupInfo.FullFileSendBytes;
          PatchFileProcessedBytes = backupInfo.PatchFileProcessedBytes;
          PatchFileProcessedFiles = backupInfo.PatchFileProcessedFiles;
          PatchFileSendBytes = backupInfo.PatchFileSendBytes;
          SkippedFileProcessedBytes = backupInfo.SkippedFileProcessedBytes;
          SkippedFileProcessedFiles = backupInfo.SkippedFileProcessedFiles;
          NoNeedFileProcessedBytes = backupInfo.NoNeedFileProcessedBytes;
          NoNeedFileProcessedFiles = backupInfo.NoNeedFileProcessedFiles;
          CurrentFileRetries = currentFile.Retries;
          TotalFileRetries = backupInfo.TotalFileRetries;
          StartTime = backupInfo.StartTime;
          Ticks = backupInfo.Ticks;

          // Needed bytes count only full and patch files, the ones that actually had to be sent;
          // skipped and no-need files are left out.
          NeededFileProcessedBytes = FullFileProcessedBytes + PatchFileProcessedBytes;
          CurrentFileProcessedBytes = currentFile.ProcessedBytes;
          CurrentFileTotalBytes = currentFile.TotalBytes;

          // Processed totals add all four categories, so skipped and no-need files still move
          // overall progress forward even though they send nothing.
          TotalProcessedBytes = FullFileProcessedBytes + PatchFileProcessedBytes
            + SkippedFileProcessedBytes + NoNeedFileProcessedBytes;
          TotalProcessedFiles = FullFileProcessedFiles + PatchFileProcessedFiles
            + SkippedFileProcessedFiles + NoNeedFileProcessedFiles;
          TotalSendBytes = FullFileSendBytes + PatchFileSendBytes;

          // Sent bytes as a whole-number percentage of needed bytes, using long division that
          // truncates: 250 sent of 1000 needed gives 25, and 1 of 3 gives 33. Values above 100,
          // when more bytes were sent than processed, are capped at 100.
          Compression = NeededFileProcessedBytes == 0 ? 0 : (int)(100 * TotalSendBytes / NeededFileProcessedBytes);
          Compression = Compression > 100 ? 100 : Compression;
          // Unrounded ratio of sent to needed bytes (0.25 in the example above), kept for the
          // effective-speed division below; zero when nothing needed sending.
          double bytesForCalc = NeededFileProcessedBytes == 0 ? 0 : (double)TotalSendBytes / NeededFileProcessedBytes;

          // Percent of the current file done, truncated and capped at 100: 300 of 1200 bytes gives
          // 25. An empty or unknown file size gives 0 rather than dividing by zero.
          CurrentProgress = currentFile.TotalBytes == 0 ? 0 : (int)(100 * currentFile.ProcessedBytes / currentFile.TotalBytes);
          CurrentProgress = CurrentProgress > 100 ? 100 : CurrentProgress;
          // Sent bytes times 1000, divided by Ticks times 1024: 2,048,000 bytes over 1000 ticks
          // gives 2000 KByte/s, which the next line turns into 16000 Kbps. Zero ticks gives 0.
          float KBytesPerSeconds = (Ticks == 0) ? 0 : ((float)TotalSendBytes * 1000) / ((float)Ticks * 1024);
          float KbitsPerSeconds = KBytesPerSeconds * 8;
          CurrentSpeed = String.Format("{0} Kbps ({1}KByte/s)", KbitsPerSeconds.ToString("#0.0"), KBytesPerSeconds.ToString("#0.0"));

          // Raw line speed divided by the compression ratio, i.e. how fast uncompressed data is
          // moving: 16000 Kbps at a ratio of 0.25 gives 64000 Kbps. A zero ratio gives 0.
          long rate = bytesForCalc == 0 ? 0 : (long)(KbitsPerSeconds / bytesForCalc);
          this.CurrentEffSpeed = rate + " Kbps";
        }
      }

      /// <summary>
      /// Restore version of the snapshot. Unlike the backup constructor it reads restoreInfo
      /// without a null check, and it has no patch or no-need counters, so those fields stay at
      /// zero.
      /// </summary>
      public ProgressUpdateNotificationArgs(RestoreMemento restoreInfo, bool forceProgress, ProcessType type)
      {
        Type = type;
        ProcessId = BackupReportSystem.Instance.ProcessId;
        var task = SchedulerService.Instance.CurrentTask;
        TaskId = task != null ? task.Id : null;
        IsBackup = false;
        CurrentSpeed = String.Empty;
        ForceProgress = forceProgress;

        TotalBytes = restoreInfo.TotalBytes;
        TotalFiles = restoreInfo.TotalFiles;
        FullFileProcessedBytes = restoreInfo.FullFileProcessedBytes;
        FullFileProcessedFiles = restoreInfo.FullFileProcessedFiles;
        FullFileSendBytes = restoreInfo.FullFileSendBytes;
        SkippedFileProcessedBytes = restoreInfo.SkippedFileProcessedBytes;
        SkippedFileProcessedFiles = restoreInfo.SkippedFileProcessedFiles;
        CurrentFileRetries = restoreInfo.CurrentFileBeingProcessed.Retries;
        TotalFileRetries = restoreInfo.TotalFileRetries;
        StartTime = restoreInfo.StartTime;
        Ticks = restoreInfo.Ticks;

        NeededFileProcessedBytes = FullFileProcessedBytes + PatchFileProcessedBytes;
        CurrentFileProcessedBytes = restoreInfo.CurrentFileBeingProcessed.ProcessedBytes;
        CurrentFileTotalBytes = restoreInfo.CurrentFileBeingProcessed.TotalBytes;

        // The restore total also counts the bytes already done on the file in progress, so the
        // total rises while a large file is still being restored.
        TotalProcessedBytes = CurrentFileProcessedBytes + FullFileProcessedBytes + PatchFileProcessedBytes
          + SkippedFileProcessedBytes + NoNeedFileProcessedBytes;
        TotalProcessedFiles = FullFileProcessedFiles + PatchFileProcessedFiles
          + SkippedFileProcessedFiles + NoNeedFileProcessedFiles;
        TotalSendBytes = FullFileSendBytes + PatchFileSendBytes;

        // Restore compression and ratio use full-file figures only, since no patch counters are
        // filled here; the capping and zero guards match the backup constructor.
        Compression = FullFileProcessedBytes == 0 ? 0 : (int)(100 * FullFileSendBytes / FullFileProcessedBytes);
        Compression = Compression > 100 ? 100 : Compression;
        double bytesForCalc = FullFileProcessedBytes == 0 ? 0 : (double)FullFileSendBytes / FullFileProcessedBytes;

        CurrentProgress = restoreInfo.CurrentFileBeingProcessed.TotalBytes == 0 ? 0 : (int)(100 * restoreInfo.CurrentFileBeingProcessed.ProcessedBytes / restoreInfo.CurrentFileBeingProcessed.TotalBytes);
        CurrentProgress = CurrentProgress > 100 ? 100 : CurrentProgress;
        float KBytesPerSeconds = (Ticks == 0) ? 0 : ((float)TotalSendBytes * 1000) / ((float)Ticks * 1024);
        float KbitsPerSeconds = KBytesPerSeconds * 8;
        CurrentSpeed = String.Format("{0} Kbps ({1}KByte/s)", KbitsPerSeconds.ToString("#0.0"), KBytesPerSeconds.ToString("#0.0"));

        long rate = bytesForCalc == 0 ? 0 : (long)(KbitsPerSeconds / bytesForCalc);
        this.CurrentEffSpeed = rate + " Kbps";
        // The overall size and file count of the restore job, kept apart from
        // TotalBytes/TotalFiles so a subscriber can show both.
        TotalRestoreBytes = restoreInfo.TotalRestoreSize;
        TotalRestoreFiles = restoreInfo.TotalRestoreFiles;
      }

      /// <summary>
      /// Dispose only resets StartTime to DateTime.MinValue; no other field is cleared and nothing
      /// is released.
      /// </summary>
      public void Dispose()
      {
        StartTime = DateTime.MinValue;
      }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Created eagerly when the class is first used, so the constructor's settings load and plugin
    /// wiring run once per process.
    /// </summary>
    private static readonly BackupService instance = new BackupService();

    private BackupEngine backupEngine;
    private RestoreEngine restoreEngine;
    private SkipResourcesBackuper skipResourcesBackuper;
    /// <summary>
    /// Maps a resource's runtime type to a function that, given the schedule task, returns the
    /// backup plugin for it; filled in the constructor and passed to the backup engine.
    /// </summary>
    private QuickFactory<Type, IBackupPlugin, AbstractSchedulePluginTask> pluginsFactory;
    /// <summary>
    /// Null until InitBlockSize gets the account info; GetBlockSizeByte fills it on demand, and
    /// StartRestore refreshes it on every call.
    /// </summary>
    private int? blockSize;

    /// <summary>
    /// Asked by GetSelectedOverwriteStateByUser when a restored file clashes with an existing one;
    /// with no subscriber the rename default is used.
    /// </summary>
    public event Func<string, ResourceFileType, OverwriteState> SelectOverwriteStateByUserHandler;

    /// <summary>
    /// Read by IsShutdownNecessary; the IsShutdownNecessaryHandler below is read by
    /// IsShutDownChecked instead.
    /// </summary>
    public event Func<bool> AskShutdownNecessaryHandler;

    public event Func<bool> IsShutdownNecessaryHandler;

    public event EventHandler<BackupStartedNotificationArgs> BackupStarted;
    public event EventHandler<BackupFinishedNotificationArgs> BackupFinished;

    public event EventHandler<RestoreStartedNotificationArgs> RestoreStarted;
    public event EventHandler<RestoreFinishedNotificationArgs> RestoreFinished;

    public event EventHandler<ProgressUpdateNotificationArgs> ProgressUpdate;

    public event EventHandler<DeleteStartedNotificationArgs> DeleteStarted;
    public event EventHandler<DeleteFinishedNotificationArgs> DeleteFinished;
    public event EventHandler<DeleteProgressNotificationArgs> DeleteProgress;

    #endregion

    #region Event raising

    private void OnBackupStarted(string taskId, long processId)
    {
      BackupStarted.SafeInvoke(this, new BackupStartedNotificationArgs { TaskId = taskId, ProcessId = processId });
    }

    public void OnBackupFinished(string taskId, long processId, BackuperStateStatus status)
    {
      BackupFinished.SafeInvoke(this, new BackupFinishedNotificationArgs { TaskId = taskId, ProcessId = processId, Status = status });
    }

    private void OnRestoreStarted(long processId)
    {
      RestoreStarted.SafeInvoke(this, new RestoreStartedNotificationArgs { ProcessId = processId });
    }

    public void OnRestoreFinished(long processId, BackuperStateStatus status)
    {
      RestoreFinished.SafeInvoke(this, new RestoreFinishedNotificationArgs { ProcessId = processId, Status = status });
    }

    public void OnDeleteStarted(long processId)
    {
      DeleteStarted.SafeInvoke(this, new DeleteStartedNotificationArgs { ProcessId = processId });
    }

    public void OnDeleteFinished(long processId, BackuperStateStatus status)
    {
      DeleteFinished.SafeInvoke(this, new DeleteFinishedNotificationArgs { ProcessId = processId, Status = status });
    }

    public void OnDeleteProgress(long processId, int percent, long processedFiles, string processingFile, string processingFolder)
    {
      DeleteProgress.SafeInvoke(this, new DeleteProgressNotificationArgs
      {
        ProcessId = processId,
        Percent = percent,
        ProcessedFiles = processedFiles,
        ProcessingFile = processingFile,
        ProcessingFolder = processingFolder
      });
    }

    /// <summary>
    /// Passes a caller-built snapshot straight through, so whoever raises progress decides the
    /// ProcessType and the ForceProgress flag.
    /// </summary>
    public void OnProgressUpdate(ProgressUpdateNotificationArgs args)
    {
      ProgressUpdate.SafeInvoke(this, args);
    }

    #endregion

    #region Properties
    public RetentionManager Retention { get; set; }
    public bool DoCalculateChecksum { get; set; }
    public bool IsAlterRetentionRequired { get; set; }
    public int NewRetentionValue { get; set; }

    /// <summary>
    /// State and BackupState both return ProcessState.State; both exist for the two interfaces this
    /// class implements.
    /// </summary>
    public BackuperState State
    {
      get { return ProcessState.State; }
    }

    public BackuperState BackupState
    {
      get
      {
        return ProcessState.State;
      }
    }

    public BackuperStateStatus Status
    {
      get { return ProcessState.Status; }
    }

    public string ComputerName
    {
      get
      {
        return ProcessState.ComputerName;
      }

      set
      {
        // Writes are serialized by locking the shared ProcessState object; reads go straight to
        // the property.
        lock (ProcessState)
        {
          ProcessState.ComputerName = value;
        }
      }
    }

    private static string machineName;
    /// <summary>
    /// Backed by a static field, so the value is shared by the whole process; a null or empty
    /// value, whether never set or set explicitly, falls back to Environment.MachineName on the
    /// next read.
    /// </summary>
    public string MachineName
    {
      get
      {
        if (String.IsNullOrEmpty(machineName))
        {
          machineName = Environment.MachineName;
        }

        return machineName;
      }

      set
      {
        machineName = value;
      }
    }

    public static BackupService Instance
    {
      get
      {
        return instance;
      }
    }

    protected BatchProcessor BatchProcessor { get; set; }
    #region IBackupState

    public bool Processing { get; set; }

    public Interfaces.INotifier Subject { get; private set; }

    public BackupProcessState ProcessState { get; private set; }

    public ArchiveWriter ArchiveWriter { get; set; }

    public bool BackupToArchive { get; set; }

    public bool IsFilesOnlyBackup { get; set; }

    /// <summary>
    /// True only for a file-plugin task with compression enabled; BackupResources then writes
    /// straight into a zip archive instead of a backup folder.
    /// </summary>
    public bool IsDirectCompressionBackup
    {
      get
      {
        return IsFilesOnlyBackup && BackupToArchive;
      }
    }

    public ISkipResouresCollector SkipResouresCollector
    {
      get
      {
        return skipResourcesBackuper;
      }
    }

    public DiagnosticsService DiagnosticsService { get; set; }

    public bool IsLocked
    {
      get { return ProcessState.IsLocked; }
    }

    public bool IsProcessing
    {
      get { return ProcessState.IsProcessing; }
    }

    public bool IsCanceled
    {
      get { return ProcessState.IsCanceled; }
    }

    public bool IsSucceeded
    {
      get { return ProcessState.IsSucceeded; }
    }
    #endregion
    #endregion

    /// <summary>
    /// Order matters here: settings must be loaded before diagnostics and plugins read them, and
    /// the diagnostics service must exist before any plugin takes DiagnosticsService.Instance.
    /// </summary>
    private BackupService()
    {
      ProcessState = new BackupProcessState();
      Processing = false;

      // Loads settings from the client application-data location only if no earlier code loaded
      // them, so an already-loaded configuration is kept.
      if (SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.IsLoaded == false)
      {
          SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.SettingsLocation = () => Win32Helper.GetClientApplicationData;
          SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Load();
      }

      DiagnosticsService.ForceCreateDiagnosticsService(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Diagnostics);
      DiagnosticsService = DiagnosticsService.Instance; 
      Subject = new GarneVio.Interfaces.Subject(GetType().ToString());
      BatchProcessor = new BatchProcessor(this);

      // A single file plugin instance is shared by the file and folder switchers, the MAPI plugin,
      // the backup engine and the skipped-resource backuper, and the local plugin is handed to
      // both switchers.
      var localBackupPlugin = new LocalBackupPlugin(DiagnosticsService.Instance, this, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings);
      var fileBackupPlugin = new FileBackupPlugin(DiagnosticsService.Instance, this, BatchProcessor, localBackupPlugin);
      var fileBackupPluginSwitcher = new FileBackupPluginSwitcher(fileBackupPlugin);
      var folderBackupPluginSwitcher = new FolderBackupPluginSwitcher(DiagnosticsService.Instance, this, BatchProcessor, fileBackupPlugin, localBackupPlugin);

      pluginsFactory = new QuickFactory<Type, IBackupPlugin, AbstractSchedulePluginTask>();
      // File and directory resources are resolved through the switchers' Switch methods, which
      // receive the task; every other registered type gets a new plugin instance on each lookup
      // and ignores the parameter.
      pluginsFactory.Register(typeof(CustomDirectoryInfo), folderBackupPluginSwitcher.Switch);
      pluginsFactory.Register(typeof(CustomFileInfo), fileBackupPluginSwitcher.Switch);
      pluginsFactory.Register(typeof(ClientExchangeStore), (param) => new ExchangeVssBackupPlugin());
      pluginsFactory.Register(typeof(ClientExchangeServer), (param) => new ExchangeBackupPlugin(DiagnosticsService.Instance, this));
      pluginsFactory.Register(typeof(ClientSQLDatabase), (param) => new SqlBackupPlugin(DiagnosticsService.Instance, this));
      pluginsFactory.Register(typeof(ClientSystemstate), (param) => new SystemstateBackupPlugin(DiagnosticsService.Instance, this));
      pluginsFactory.Register(typeof(ClientMAPIResource), (param) => new MapiBackupPlugin(DiagnosticsService.Instance, this, fileBackupPlugin, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings));

      // The backup engine gets the plugin factory for per-resource plugins and the shared file
      // plugin and batch processor; the restore engine only needs the notifier and the shared
      // process state.
      backupEngine = new BackupEngine(DiagnosticsService.Instance, this, pluginsFactory, fileBackupPlugin, BatchProcessor);
      restoreEngine = new RestoreEngine(Subject, ProcessState);
      skipResourcesBackuper = new SkipResourcesBackuper(this, fileBackupPlugin);

      // Seeds the reported computer name from settings; the ComputerName setter can replace it
      // later.
      ProcessState.ComputerName = SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.ComputerName;
    }

    /// <summary>
    /// Forwards to the shared batch processor, so the new limit applies to every plugin built
    /// around it.
    /// </summary>
    public void SetBatchBlockMaxSize(int blockSize)
    {
      BatchProcessor.ResetBatchBlockMaxSize(blockSize);
    }

    /// <summary>
    /// Asks for the account info and caches its block size. Any exception is logged and swallowed,
    /// so on failure blockSize keeps its previous value, which may be null.
    /// </summary>
    private void InitBlockSize()
    {
      try
      {
        AccountInfo accountInfo = GarneVio.Business.Backuper.Common.BackupHelper.GetAccountInfo();
        blockSize = accountInfo.BlockSizeBytes;
      }
      catch (InvalidOperationException ex)
      {
        DiagnosticsService.Log(String.Format("Failed to InitBlockSize: {0}", ex.Message));
      }
      catch (Exception ex)
      {
        DiagnosticsService.Log(String.Format("Failed to InitBlockSize, unexpected exception: {0}", ex.Message));
      }
    }

    /// <summary>
    /// Stops any running script process before marking the shared process state as canceled with
    /// the given reason and force flag.
    /// </summary>
    public void CancelProcess(BackuperCancelReason reason, bool force)
    {
      DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] {reason, force}, "Thread name: " + Thread.CurrentThread.Name);

      GarneVio.Business.Scripts.ScriptRunner.CancelRunningProcess();
      BackupHelper.CancelProcess(ProcessState, reason, force);
    }

    /// <summary>
    /// Convenience overload that cancels without forcing.
    /// </summary>
    public void CancelProcess(BackuperCancelReason reason)
    {
      DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { reason }, "Thread name: " + Thread.CurrentThread.Name);

      this.CancelProcess(reason, false);
    }

    #region Restore
    #region IBackupService
    public string DownloadFileVersionContent(FileVersion version)
    {
      return restoreEngine.DownloadFileVersionContent(version);
    }

    public void RestoreLocalFileVersionContent(LocalFileVersion version, string sourcePath, string sourceRoot, string destinationFolder)
    {
      restoreEngine.RestoreLocalFile(version, sourcePath, sourceRoot, destinationFolder);
    }
    #endregion
    #endregion


    #region Backup
    #region IBackupService
    #region Helper

    /// <summary>
    /// Fetches the block size lazily on first use. If the account lookup failed, InitBlockSize has
    /// already logged it, and the caller gets an ArgumentException here instead of a null.
    /// </summary>
    public int GetBlockSizeByte()
    {
      if (!blockSize.HasValue)
      {
        InitBlockSize();
      }

      if (!blockSize.HasValue)
      {
        throw new ArgumentException("Block size is not initialized.");
      }
      return blockSize.Value;
    }

    /// <summary>
    /// rootLogger chooses between the default diagnostics instance and the main4Net logger; both
    /// log at Debug level.
    /// </summary>
    public void LogMessage(bool rootLogger, string message)
    {
      if (rootLogger)
      {
        DiagnosticsService.Instance.Log(DiagnosticLevel.Debug, message);
      }
      else
      {
        DiagnosticsService.GetDiagnosticsService(LoggerInstance.main4NetLogger).Log(DiagnosticLevel.Debug, message);
      }
    }

    /// <summary>
    /// Sets the global backing flag and notifies the subject before raising BackupStarted, so
    /// observers of either channel see the backup as running first.
    /// </summary>
    public void NotifyBackupStarted(AbstractSchedulePluginTask task, long processId)
    {
      ApplicationStatus.Instance.IsBackuping = true;

      if (Subject != null)
      {
        Subject.Notify(@"backup-started", task);
      }

      OnBackupStarted(task.Id, processId);
    }

    #endregion

    /// <summary>
    /// Picks local or online storage from the task's LocalBackupActive flag and always runs an
    /// incremental backup on a worker thread through the BackupType overload.
    /// </summary>
    public void StartBackup(AbstractSchedulePluginTask task, string computerName)
    {
      BackupStorageType storageType = task.LocalBackupActive ? BackupStorageType.Local : BackupStorageType.Online;
      this.BackupResources(task, true, new BackupType(storageType));
    }
    
    /// <summary>
    /// Finds the task by name in the scheduler's task list and starts it the same way a scheduled
    /// run would.
    /// </summary>
    public void StartBackupByName(string taskName)
    {
      AbstractSchedulePluginTask task = SchedulerService.Instance.Tasks.GetTask(taskName);
      this.StartBackup(task, String.Empty);
    }

    /// <summary>
    /// Refreshes the cached block size first, so a restore picks up any change in account settings.
    /// </summary>
    public void StartRestore(RestoreTask.RestoreTask task, string computerName)
    {
      InitBlockSize();

      // A non-empty computer name means a local restore: RestoreStarted is raised here and the
      // engine runs asynchronously. Otherwise RestoreTask raises its own started event and runs
      // the restore on a thread.
      if (!String.IsNullOrEmpty(computerName))
      {
        long restoreProcessId = DateTime.Now.Ticks;
        OnRestoreStarted(restoreProcessId);

        restoreEngine.RestoreLocalTaskAsync(task, computerName, restoreProcessId);
      }
      else
      {
        this.RestoreTask(task, true);
      }
    }

    /// <summary>
    /// Resets USN journal data for all tasks, then runs the deletion on a thread-pool task and
    /// returns at once; outcome and failures are reported only through the delete events.
    /// </summary>
    public void StartDelete(Resources resources, string computerName, DeleteCriteria criteria)
    {
      SchedulerService.Instance.ResetAllUsnJournalData();
      Task.Factory.StartNew(
          () => DeleteResourcesThreaded(resources, computerName, criteria));

      return;
    }
    
    /// <summary>
    /// Synchronous deletion of plugin-managed data. DeleteStarted is raised first, and the finally
    /// block always raises DeleteFinished with Completed or Failed and clears the deleting flag.
    /// </summary>
    public void StartDeletePluginResources(PluginResourcesScopeDo pluginResourcesScope, string computerName, DeleteCriteria criteria, int version)
    {
      SchedulerService.Instance.ResetAllUsnJournalData();
      long processId = DateTime.Now.Ticks;
      BackuperStateStatus deleteStatus = BackuperStateStatus.Completed;
      try
      {
        ApplicationStatus.Instance.IsDeleting = true;
        OnDeleteStarted(processId);

        // A patching strategy for a plain file resource backs the remote storage that the plugin
        // contexts delete through.
        var backupHelper = new BackupStrategyFactory(this.Subject, this.ProcessState);
        var strategy =(PatchingBackupStrategy)backupHelper.GetBackupStrategy(new CustomFileInfo());
        var storage = new RemoteStorage(computerName, strategy);
         
        // Each context's log messages are forwarded to the subject as deleting_file notifications
        // with a file count of 0.
        var contexts = PluginsContextManager.Instance.GetContext(pluginResourcesScope, storage);
        Action<IPluginContext, IPluginNode, LoggingEventType, string> handler = delegate(IPluginContext context, IPluginNode node, LoggingEventType type, string message)
        {
          Instance.Subject.Notify(@"deleting_file", new object[] { message, 0 });
        };

        // Only contexts that report CanDelete are touched. A null criteria means no date limit and
        // no kept latest version.
        foreach (var context in contexts.Where(c => c.CanDelete()))
        {
          DateTime? dt = criteria == null ? (DateTime?)null : criteria.DeleteAllBefore;
          bool keepLatestVersion = criteria != null && criteria.KeepLatestVersion;


          // The handler is attached only around each Delete call and removed in finally, so a
          // context that throws does not keep forwarding messages afterwards.
          context.ProcessLogging += handler;
          try
          {
              context.Delete(version, dt, keepLatestVersion);
          }
          finally { context.ProcessLogging -= handler; }
        }
      }
      catch (Exception e)
      {
        GarneVio.Logging.LoggerService.LogError("Error during System state deletion", e);
        deleteStatus = BackuperStateStatus.Failed;
      }
      finally
      {
        OnDeleteFinished(processId, deleteStatus);
        ApplicationStatus.Instance.IsDeleting = false;
      }
    }

    /// <summary>
    /// Turns the selected resources into ServerResource entries for one retention-reset call.
    /// Computers, server folders, server files and MAPI resources fill Name, Path and Type; a
    /// resource of any other type is still sent with only ComputerName set.
    /// </summary>
    public void StartAlterRetention(Resources resources, string computerName, int retentionValue)
    {
      List<ServerResource> selectedServerResources = new List<ServerResource>();

      foreach (Resource resource in resources)
      {
        ServerResource tempServerResource = new ServerResource();
        tempServerResource.ComputerName = computerName;

        if (resource is Computer)
        {
          tempServerResource.Name = (resource as Computer).Name;
          tempServerResource.Path = string.Empty;
          tempServerResource.Type = ServerResourceType.Computer;
        }

        else if (resource is ServerFolder)
        {
          ServerFolder folder = resource as ServerFolder;
          tempServerResource.Name = folder.Name;
          tempServerResource.Path = folder.FullPath;
          tempServerResource.Type = ServerResourceType.Folder;
        }

        else if (resource is ServerFile)
        {
          ServerFile file = resource as ServerFile;
          tempServerResource.Name = file.FileName;
          // The path is the computer string followed directly by the directory string, with no
          // separator added here.
          tempServerResource.Path = file.Computer + file.Directory;
          tempServerResource.Type = ServerResourceType.File;
        }
        else if (resource is ClientMAPIResource)
        {
          ClientMAPIResource mapiResource = resource as ClientMAPIResource;
          tempServerResource.Name = mapiResource.DisplayPath;
          tempServerResource.Path = mapiResource.DisplayPath;
          tempServerResource.Type = ServerResourceType.Folder;
        }

        // Skips an entry that List.Contains finds equal to one already added, so the service call
        // gets each resource once by that comparison.
        if (!selectedServerResources.Contains(tempServerResource))
        {
          selectedServerResources.Add(tempServerResource);
        }
      }

      CommunicationService.Service.ResetRetentionValue(selectedServerResources.ToArray(), retentionValue);
    }

    /// <summary>
    /// Always runs on a worker thread; the storage type inside backupType decides whether the
    /// backup is local.
    /// </summary>
    public void BackupResources(AbstractSchedulePluginTask task, bool incremental, BackupType backupType)
    {
      this.BackupResources(task, backupType.IsLocal, incremental, true);
    }

    /// <summary>
    /// Takes local or online from the task itself; the caller chooses threading.
    /// </summary>
    public void BackupResources(AbstractSchedulePluginTask task, bool incremental, bool runInThread)
    {
      this.BackupResources(task, task.LocalBackupActive, incremental, runInThread);
    }

    /// <summary>
    /// Core backup entry point that every overload reaches. The process id is the current clock
    /// ticks, and BackupStarted is raised before any local folder or archive is prepared, so a
    /// failure in that step happens after subscribers were told the backup began.
    /// </summary>
    public void BackupResources(AbstractSchedulePluginTask task, bool isLocalBackup, bool incremental, bool runInThread)
    {
      long processId = DateTime.Now.Ticks;

      NotifyBackupStarted(task, processId);
      LogMessage(false, "BackupResources task Starts here");

      // These singleton-wide flags are overwritten on each backup and must be set before the check
      // below, because IsDirectCompressionBackup is derived from them.
      BackupToArchive = task.CompressionEnabled;
      IsFilesOnlyBackup = task.PluginTask is BackupPluginTasks.File.FilePluginTask;

      // Local backups need a target before the engine starts: a unique zip archive for a
      // compressed file-only task, otherwise a unique folder.
      if (isLocalBackup)
      {
        if (Instance.IsDirectCompressionBackup)
          CreateArchive(task);
        else
          CreateBackupFolder(task);
      }

      backupEngine.BackupResources(task, incremental, runInThread, processId);
    }

    /// <summary>
    /// Builds location\TaskName, makes the name unique and creates the folder, storing the result
    /// in the task's LocalBackupPath.
    /// </summary>
    private void CreateBackupFolder(AbstractSchedulePluginTask task)
    {
      string path = System.IO.Path.Combine(task.LocalBackupLocation, task.TaskName);
      task.LocalBackupPath = FileSystemHelper.CreateUniqueDirectoryName(path);
      System.IO.Directory.CreateDirectory(task.LocalBackupPath);
    }

    /// <summary>
    /// Builds location\TaskName.zip and makes the name unique. Creating the writer needs the block
    /// size, so GetBlockSizeByte can throw ArgumentException here when the account info is
    /// unavailable.
    /// </summary>
    private void CreateArchive(AbstractSchedulePluginTask task)
    {
      string path = System.IO.Path.Combine(task.LocalBackupLocation, task.TaskName);
      path += ".zip";
      path = FileSystemHelper.CreateUniqueFileName(path);
      // Path property will be later used to show backup location.
      task.LocalBackupPath = path;
      ArchiveWriter = new ArchiveWriter(path, Instance.ProcessState, Instance.Subject, Instance.GetBlockSizeByte());
    }

    #endregion
    #endregion

    #region Restore

    #region IBackupService



    /// <summary>
    /// Delegates to the restore engine to unpack a local MAPI folder so it can be shown.
    /// </summary>
    public void RestoreMAPILocalFolderForDisplay(
        CustomDirectoryInfo folder,
        string xmlFileName,
        string zipFile,
        string sourceRoot)
    {
      restoreEngine.RestoreMapiLocalFolderForDisplay(folder, xmlFileName, zipFile, sourceRoot);
    }

    /// <summary>
    /// Note that the restore engine takes these arguments in a different order (task second,
    /// neverOverwrite before information) from this method's own parameters.
    /// </summary>
    public void RestoreLocalFile(
        LocalFileVersion version,
        string sourcePath,
        string originalPath,
        string destinationFolder,
        RestoreTask.RestoreTask task,
        string zipFileName,
        RestoreMemento information,
        bool neverOverwrite)
    {
      restoreEngine.RestoreLocalFile(version, task, sourcePath, originalPath, destinationFolder, zipFileName, neverOverwrite, information);
    }

    /// <summary>
    /// Runs the restore on the calling thread.
    /// </summary>
    public void RestoreTask(RestoreTask.RestoreTask task)
    {
      this.RestoreTask(task, false);
    }

    /// <summary>
    /// Raises RestoreStarted with a tick-based process id before the engine starts, threaded or
    /// not.
    /// </summary>
    public void RestoreTask(RestoreTask.RestoreTask task, bool runInThread)
    {
      long processId = DateTime.Now.Ticks;
      OnRestoreStarted(processId);

      restoreEngine.RestoreTask(task, runInThread, processId);
    }

    #endregion

    #endregion

    #region Deletion

    /// <summary>
    /// Marks the service as processing and raises DeleteStarted. Any exception from
    /// DeleteResources, including the rethrown WebException after retries run out, is logged and
    /// turned into a Failed status in DeleteFinished.
    /// </summary>
    public void DeleteResourcesThreaded(
        Resources resources,
        string computerName,
        DeleteCriteria criteria)
    {
      Instance.Processing = true;

      long processId = DateTime.Now.Ticks;

      ApplicationStatus.Instance.IsDeleting = true;
      OnDeleteStarted(processId);
      BackuperStateStatus deleteStatus = BackuperStateStatus.Completed;

      try
      {
        DeleteResources(processId, resources, computerName, criteria);
      }
      catch (Exception e)
      {
        GarneVio.Logging.LoggerService.LogError("Failed to delete resource", e);
        deleteStatus = BackuperStateStatus.Failed;
      }
      finally
      {
        OnDeleteFinished(processId, deleteStatus);
        ApplicationStatus.Instance.IsDeleting = false;
      }
    }

    /// <summary>
    /// Retries the whole batch from the first resource whenever a WebException occurs. The 11th
    /// such failure is rethrown, giving at most 11 attempts, and any other exception ends the loop
    /// at once.
    /// </summary>
    public void DeleteResources(
        long processId,
        Resources resources,
        string computerName,
        DeleteCriteria criteria)
    {
      bool success = false;
      int retries = 0;

      while (!success)
      {
        try
        {
          // A single resource whose direct base type is MAPIBaseNode must be exactly MAPIRootNode;
          // any other MAPI node type throws, and that error is not retried.
          if (resources.Count == 1 && resources[0].GetType().BaseType == typeof(MAPIBaseNode))
          {
            if (resources[0].GetType() != typeof(MAPIRootNode))
            {
              throw new Exception(string.Format("Unexpected type: '{0}'", resources[0].GetType().Name));
            }

            // Casting through object is needed because the compiler does not accept a direct cast
            // from Resource to MAPIRootNode.
            MAPIRootNode mapiRootNode = (MAPIRootNode)(object)resources[0];
            string mapiFolderPath = MAPIHelper.Server_GetMAPIDirectory();
            RemoteMap tempStoragePath = RetryProcessHelper.GetFolderObject(mapiFolderPath, mapiRootNode.ServerName);

            // A missing server folder throws a plain Exception, which the WebException retry does
            // not catch.
            if (tempStoragePath == null)
            {
              throw new Exception(string.Format("GetFolderObject failed for '{0}'", mapiFolderPath));
            }

            CommunicationService.Service.DeleteFolder(tempStoragePath, mapiRootNode.ServerName);
          }
          else
          {
            // Whole computers are removed through the retention service. Server files are
            // announced and deleted one by one; every other resource is deleted and then watched
            // until the server reports no delete jobs left.
            foreach (Resource resource in resources)
            {
              if (resource is Computer)
              {
                CommunicationService.Service.RetentionDeleteComputer(resource.Name, criteria);
              }
              else if (resource is ServerFile)
              {
                Instance.Subject.Notify(@"deleting_file", new object[] { resource.Name, 0 });
                resource.Delete(criteria);
              }
              else
              {
                resource.Delete(criteria);
                DeletionMonitor(processId);
              }
            }
          }
          success = true;
        }
        catch (System.Net.WebException)
        {
          retries++;
          if (retries > 10)
            throw;
        }
      }
    }

    /// <summary>
    /// Polls the service once a second and returns only when it reports an empty job list, raising
    /// DeleteProgress for every job on each poll.
    /// </summary>
    private void DeletionMonitor(long processId)
    {
      bool monitorThreadIsActive = true;
      string previousFolder = String.Empty;
      string previousFile = String.Empty;

      while (monitorThreadIsActive)
      {
        DeleteJobProgress[] jobsInfo = CommunicationService.Service.GetDeleteJobsStatus();

        if (jobsInfo.Length == 0)
        {
          monitorThreadIsActive = false;
        }
        else
        {
          foreach (DeleteJobProgress jobInfo in jobsInfo)
          {
            OnDeleteProgress(processId, jobInfo.Percent, jobInfo.ProcessedFiles, jobInfo.ProcessingFile, jobInfo.ProcessingFolder);
          }

          // The file count sent to the subject always comes from the first job, even when several
          // jobs are running.
          int fileCount = jobsInfo[0].ProcessedFiles;

          // With one job, the subject hears about a folder or file only when it changes between
          // polls, which avoids repeating the same name every second; with several jobs only the
          // combined deleting_multiple notice is sent.
          if (jobsInfo.Length == 1)
          {
            if (previousFolder != jobsInfo[0].ProcessingFolder)
            {
              previousFolder = jobsInfo[0].ProcessingFolder;
              Instance.Subject.Notify(@"deleting_folder", new object[] { previousFolder, fileCount });
            }
            if (previousFile != jobsInfo[0].ProcessingFile)
            {
              previousFile = jobsInfo[0].ProcessingFile;
              Instance.Subject.Notify(@"deleting_file", new object[] { previousFile, fileCount });
            }
          }
          else if (jobsInfo.Length > 1)
          {
            Instance.Subject.Notify(@"deleting_multiple", fileCount);
          }
          Thread.Sleep(1000);
        }
      }
    }
    #endregion

    #region Overwrite

    /// <summary>
    /// Default is Rename with the flag false. A TimeoutException from the handler keeps that
    /// default, while other exceptions reach the caller; with several subscribers, the last one's
    /// result is returned.
    /// </summary>
    public OverwriteState GetSelectedOverwriteStateByUser(string filename, ResourceFileType resourceFileType)
    {
      OverwriteState overwriteState = new OverwriteState(OverwriteStatus.Rename, false);
      if (SelectOverwriteStateByUserHandler != null)
      {
        try
        {
          overwriteState = SelectOverwriteStateByUserHandler.Invoke(filename, resourceFileType);
        }
        catch (TimeoutException)
        {
        }
      }

      return overwriteState;
    }

    #endregion

    #region Shutdown Services

    /// <summary>
    /// False when nobody subscribed; otherwise whatever AskShutdownNecessaryHandler returns.
    /// </summary>
    public bool IsShutdownNecessary
    {
      get
      {
        bool shutdownState = false;
        if (AskShutdownNecessaryHandler != null)
        {
          shutdownState = AskShutdownNecessaryHandler.Invoke();
        }
        return shutdownState;
      }
    }

    /// <summary>
    /// False when nobody subscribed; otherwise whatever IsShutdownNecessaryHandler returns.
    /// </summary>
    public bool IsShutDownChecked
    {
      get
      {
        bool shutdownChecked = false;
        if (IsShutdownNecessaryHandler != null)
        {
          shutdownChecked = IsShutdownNecessaryHandler.Invoke();
        }
        return shutdownChecked;
      }
    }

    #endregion

    #region LoopDetector
    /// <summary>
    /// Exists only between InitializeLoopDetector and ClearLoopDetector; the LoopDetector property
    /// returns null outside that window.
    /// </summary>
    private LoopDetector loopDetector;
    public void InitializeLoopDetector()
    {
      loopDetector = new LoopDetector();
    }

    /// <summary>
    /// Clears the detector and drops it; calling this when none exists does nothing.
    /// </summary>
    public void ClearLoopDetector()
    {
      if (loopDetector != null)
      {
        loopDetector.Clear();
        loopDetector = null;
      }
    }
    public LoopDetector LoopDetector
    {
      get { return this.loopDetector; }
    }
    #endregion
  }
}
