/*
 * Drives a WPF window that shows live progress for a backup or restore run: the current file and
 * folder, percentages, sizes, times, compression and a per-category grid. A DetailsViewPresenter
 * built in ShowView pushes progress into this view through its setters and methods, often from
 * worker threads, so most entry points marshal onto the UI thread with Dispatcher.Invoke first.
 * ShowSizeProgress is the main update path: it computes elapsed time and then branches by
 * ActionType into the backup or restore update, which fill dependency properties bound by the XAML
 * and the rows of a DetailViewGrid. ClearProgress resets every field to placeholders and hides the
 * window, and closing the window only hides it, so one instance is reused across runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using GarneVio.Business.Helpers;
using GarneVio.Client.Common;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.Text;
using GarneVio.Client.Wpf.Views.Details;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.KnownObjects.Framework;
using GarneVio.Resources;
using Microsoft.Practices.Unity;

namespace GarneVio.Client.Facade.Wpf.Views.Details
{
    public partial class DetailsView : BaseWindow, IDetailsView
    {
        /// <summary>
        /// Each dependency property is registered under the same name as its CLR wrapper below,
        /// because the constructor sets DataContext to this window and the XAML binds to these
        /// names.
        /// </summary>
        public static readonly DependencyProperty AvgUploadSpeedProperty = DependencyProperty.Register("AvgUploadSpeed", typeof(string), typeof(DetailsView));
        /// <summary>
        /// Only this property gets an explicit default (Visible), so the restore totals are shown
        /// until UpdateRestoreProgress finds both restore totals at zero; the others start at their
        /// type's default.
        /// </summary>
        public static readonly DependencyProperty RestoreTotalProgressAndUploadedInfoVisibleProperty = DependencyProperty.Register("RestoreTotalProgressAndUploadedInfoVisible", typeof(Visibility), typeof(DetailsView), new UIPropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty BytesRecievedProperty = DependencyProperty.Register("BytesRecieved", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty BytesRestoredProperty = DependencyProperty.Register("BytesRestored", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty BytesSkippedProperty = DependencyProperty.Register("BytesSkipped", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty CommonInfoTabVisibleProperty = DependencyProperty.Register("CommonInfoTabVisible", typeof(Visibility), typeof(DetailsView));
        public static readonly DependencyProperty CompressionProperty = DependencyProperty.Register("Compression", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty EstimatedTimeProperty = DependencyProperty.Register("EstimatedTime", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty FilePercentageProperty = DependencyProperty.Register("FilePercentage", typeof(int), typeof(DetailsView));
        public static readonly DependencyProperty FileProgressProperty = DependencyProperty.Register("FileProgress", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty FilesRestoredProperty = DependencyProperty.Register("FilesRestored", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty FilesSkippedProperty = DependencyProperty.Register("FilesSkipped", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty FolderProgressProperty = DependencyProperty.Register("FolderProgress", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty NbRestoreFilesProperty = DependencyProperty.Register("NbRestoreFiles", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty RestoreDetailsTabVisibleProperty = DependencyProperty.Register("RestoreDetailsTabVisible", typeof(Visibility), typeof(DetailsView));
        public static readonly DependencyProperty TotalPercentageProperty = DependencyProperty.Register("TotalPercentage", typeof(int), typeof(DetailsView));
        public static readonly DependencyProperty TotalSizeProperty = DependencyProperty.Register("TotalSize", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty UploadedSizeProperty = DependencyProperty.Register("UploadedSize", typeof(string), typeof(DetailsView));
        public static readonly DependencyProperty ShutdownCheckedProperty = DependencyProperty.Register("ShutdownChecked", typeof(bool), typeof(DetailsView));

        /// <summary>
        /// Placeholder shown by ClearProgress in every text field before data arrives;
        /// GetPercentage also uses "-" when it cannot compute a value.
        /// </summary>
        private const string Initializing = "-";

        /// <summary>
        /// Last file progress received, kept so UpdateFileProgress can rebuild the display text
        /// from its action, name and state.
        /// </summary>
        private FileProgressText fileProgressText;
        /// <summary>
        /// Last folder progress received, read by UpdateFolderProgress in the same way as
        /// fileProgressText.
        /// </summary>
        private ProgressText folderProgressText;
        /// <summary>
        /// Created by ShowView; held here so the presenter stays alive while the window is open.
        /// </summary>
        private DetailsViewPresenter presenter;
        /// <summary>
        /// Backing model for DetailsGrid, with Files, Bytes and Send rows whose Full, Patch,
        /// NoNeed, Skipped, Done, Total and Percent cells hold display strings.
        /// </summary>
        private readonly DetailViewGrid detailViewGrid = new DetailViewGrid();

        public DetailsView()
        {
            // A stub updater is assigned before InitializeComponent, so ViewUpdater is not null
            // while the XAML loads.
            ViewUpdater = new ViewUpdaterImplStub();
            InitializeComponent();
            // Binding to itself lets the XAML read the dependency properties and the *Localized
            // strings declared in this class.
            DataContext = this;
            DetailsGrid.ItemsSource = detailViewGrid.View;
            ApplyCustomResources();
            // Localize runs after the custom resources are applied and fills every label string
            // except AvgSpeedLocalized, which only the ActionType setter assigns.
            Localize();
        }

        public string BackupStopLocalized { get; set; }

        /// <summary>
        /// Write-only switch that relabels the speed and size captions for the action in progress;
        /// any value other than Backup or Restore changes nothing.
        /// </summary>
        public ActionType ActionType
        {
            set
            {
                // Called from the presenter's thread, the setter re-runs itself on the UI thread
                // through a synchronous Invoke and returns, so only the UI thread reaches the
                // switch.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => ActionType = value));
                    return;
                }

                switch (value)
                {
                    case ActionType.Backup:
                        AvgSpeedLocalized = ResourceStrings.GetString("AVGUPLSPEED");
                        // TotalSize holds the sent byte count during a backup (see
                        // UpdateBackupProgress), so it gets the uploaded-size caption and
                        // UploadedSize gets the total-size caption.
                        TotalSizeLocalized = ResourceStrings.GetString("REPORT_SIZEUPLOADED");
                        UploadedSizeLocalized = ResourceStrings.GetString("REPORT_SIZETOTAL");
                        break;
                    case ActionType.Restore:
                        AvgSpeedLocalized = ResourceStrings.GetString("AVGDOWNLSPEED");
                        // For a restore, TotalSize holds the received byte count and UploadedSize
                        // the total restore size, matching UpdateRestoreProgress.
                        TotalSizeLocalized = ResourceStrings.GetString("REPORT_SIZEDOWNLOADED");
                        UploadedSizeLocalized = ResourceStrings.GetString("REPORT_RESTORESIZETOTAL");
                        break;
                }
            }
        }

        public string AvgSpeedLocalized { get; set; }

        public string AvgUploadSpeed
        {
            get { return GetValue(AvgUploadSpeedProperty).ToString(); }
            set { SetValue(AvgUploadSpeedProperty, value); }
        }

        public string AvgUploadSpeedLocalized { get; set; }

        /// <summary>
        /// Only true has an effect: it shows the common info tab and collapses the restore tab,
        /// while false leaves both tabs as they are.
        /// </summary>
        public bool BackupDetailsVisible
        {
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => BackupDetailsVisible = value));
                    return;
                }

                if (value)
                {
                    CommonInfoTabVisible = Visibility.Visible;
                    RestoreDetailsTabVisible = Visibility.Collapsed;
                }
            }
        }

        public string BytesRecieved
        {
            get { return GetValue(BytesRecievedProperty).ToString(); }
            set { SetValue(BytesRecievedProperty, value); }
        }

        public string BytesRecievedLocalized { get; set; }

        public string BytesRestored
        {
            get { return GetValue(BytesRestoredProperty).ToString(); }
            set { SetValue(BytesRestoredProperty, value); }
        }

        public string BytesRestoredLocalized { get; set; }

        public string BytesSkipped
        {
            get { return GetValue(BytesSkippedProperty).ToString(); }
            set { SetValue(BytesSkippedProperty, value); }
        }

        public string BytesSkippedLocalized { get; set; }

        public bool CancelBackupEnabled { get; set; }

        public string CancelBackupLocalized { get; set; }

        public bool CommonInfoVisible { get; set; }

        public Visibility CommonInfoTabVisible
        {
            get { return (Visibility)GetValue(CommonInfoTabVisibleProperty); }
            set { SetValue(CommonInfoTabVisibleProperty, value); }
        }

        public Visibility RestoreTotalProgressAndUploadedInfoVisible
        {
            get { return (Visibility)GetValue(RestoreTotalProgressAndUploadedInfoVisibleProperty); }
            set { SetValue(RestoreTotalProgressAndUploadedInfoVisibleProperty, value); }
        }

        public string Compression
        {
            get { return GetValue(CompressionProperty).ToString(); }
            set { SetValue(CompressionProperty, value); }
        }

        public string CompressionLocalized { get; set; }

        public string ElapsedTime
        {
            get { return GetValue(ElapsedTimeProperty).ToString(); }
            set { SetValue(ElapsedTimeProperty, value); }
        }

        public string ElapsedTimeLocalized { get; set; }

        public string EstimatedTime
        {
            get { return GetValue(EstimatedTimeProperty).ToString(); }
            set { SetValue(EstimatedTimeProperty, value); }
        }

        public string EstimatedTimeLocalized { get; set; }

        public int FilePercentage
        {
            get { return (int)GetValue(FilePercentageProperty); }
            set { SetValue(FilePercentageProperty, value); }
        }

        /// <summary>
        /// The getter always goes through Dispatcher.Invoke, so a worker thread can read the
        /// checkbox state and wait for the UI thread to return it.
        /// </summary>
        public bool ShutdownChecked
        {
            get
            {
                return (bool)Dispatcher.Invoke(new Func<bool>(() => (bool)GetValue(ShutdownCheckedProperty)));
            }
            set
            {
                // Writes from other threads are marshalled the same way before the value is
                // stored.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => ShutdownChecked = value));
                    return;
                }

                SetValue(ShutdownCheckedProperty, value);
            }
        }

        public string FilePercentageLocalized { get; set; }

        public string FileProgress
        {
            get { return GetValue(FileProgressProperty).ToString(); }
            set { SetValue(FileProgressProperty, value); }
        }

        /// <summary>
        /// Stores the incoming progress and redraws the file line; FileProgress first gets the raw
        /// name and UpdateFileProgress then replaces it with the formatted text when it can.
        /// </summary>
        public FileProgressText FileProgressText
        {
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => FileProgressText = value));
                    return;
                }

                FileProgress = value.Name;
                fileProgressText = value;
                // The localized FILE_RESOURCE word is passed as the format argument used by states
                // that contain a "{1}" placeholder.
                UpdateFileProgress(ResourceStrings.GetString("FILE_RESOURCE"));
            }
        }

        public bool FileProgressVisible { get; set; }

        public string FilesRestored
        {
            get { return GetValue(FilesRestoredProperty).ToString(); }
            set { SetValue(FilesRestoredProperty, value); }
        }

        public string FilesRestoredLocalized { get; set; }

        public string FilesSkipped
        {
            get { return GetValue(FilesSkippedProperty).ToString(); }
            set { SetValue(FilesSkippedProperty, value); }
        }

        public string FilesSkippedLocalized { get; set; }

        public string FolderProgress
        {
            get { return GetValue(FolderProgressProperty).ToString(); }
            set { SetValue(FolderProgressProperty, value); }
        }

        /// <summary>
        /// Same flow as FileProgressText, for the folder line, using the FOLDER_RESOURCE word.
        /// </summary>
        public ProgressText FolderProgressText
        {
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => FolderProgressText = value));
                    return;
                }

                FolderProgress = value.Name;
                folderProgressText = value;
                UpdateFolderProgress(ResourceStrings.GetString("FOLDER_RESOURCE"));
            }
        }

        /// <summary>
        /// Pass-through to ShutdownChecked, so reads and writes get the same thread marshalling.
        /// </summary>
        public bool IsShutdownChecked
        {
            get { return ShutdownChecked; }
            set { ShutdownChecked = value; }
        }

        public string NbRestoreFiles
        {
            get { return GetValue(NbRestoreFilesProperty).ToString(); }
            set { SetValue(NbRestoreFilesProperty, value); }
        }

        public string NbRestoreFilesLocalized { get; set; }

        public string ProgressHorDoneLocalized { get; set; }

        public string ProgressHorFullLocalized { get; set; }

        public string ProgressHorNoNeedLocalized { get; set; }

        public string ProgressHorPatchLocalized { get; set; }

        public string ProgressHorPercDoneLocalized { get; set; }

        public string ProgressHorSkippedLocalized { get; set; }

        public string ProgressHorTotalLocalized { get; set; }

        public string ProgressVerBytesLocalized { get; set; }

        public string ProgressVerFilesLocalized { get; set; }

        public string ProgressVerSentLocalized { get; set; }

        public string PerDoneGridLocalized { get; set; }

        public string TotalGridLocalized { get; set; }

        public string DoneGridLocalized { get; set; }

        public string SkippedGridLocalized { get; set; }

        public string NoNeedGridLocalized { get; set; }

        public string PatchGridLocalized { get; set; }

        public string FullGridLocalized { get; set; }

        public string SentGridLocalized { get; set; }

        public string BytesGridLocalized { get; set; }

        public string FilesGridLocalized { get; set; }

        /// <summary>
        /// Mirror of BackupDetailsVisible: true shows only the restore details tab; false does
        /// nothing.
        /// </summary>
        public bool RestoreDetailsVisible
        {
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => RestoreDetailsVisible = value));
                    return;
                }

                if (value)
                {
                    CommonInfoTabVisible = Visibility.Collapsed;
                    RestoreDetailsTabVisible = Visibility.Visible;
                }
            }
        }

        public Visibility RestoreDetailsTabVisible
        {
            get { return (Visibility)GetValue(RestoreDetailsTabVisibleProperty); }
            set { SetValue(RestoreDetailsTabVisibleProperty, value); }
        }

        public bool ShowDetailsEnable { get; set; }

        public string ShutdownComputerLocalized { get; set; }

        public string CloseButtonLocalized { get; set; }

        public int TotalPercentage
        {
            get { return (int)GetValue(TotalPercentageProperty); }
            set { SetValue(TotalPercentageProperty, value); }
        }

        public string TotalPercentageLocalized { get; set; }

        public bool TotalProgressVisible { get; set; }

        public string TotalSize
        {
            get { return GetValue(TotalSizeProperty).ToString(); }
            set { SetValue(TotalSizeProperty, value); }
        }

        public string TotalSizeLocalized { get; set; }

        public string UploadedSize
        {
            get { return GetValue(UploadedSizeProperty).ToString(); }
            set { SetValue(UploadedSizeProperty, value); }
        }

        public string UploadedSizeLocalized { get; set; }

        public IViewUpdater ViewUpdater { get; set; }

        /// <summary>
        /// Builds the presenter with a list holding only this view plus the observer, then signals
        /// that the view is ready so the presenter can start feeding it.
        /// </summary>
        public void ShowView(IProgressObserver observer)
        {
            presenter = new DetailsViewPresenter(new List<IDetailsView> { this }, observer);
            presenter.OnViewReady();
        }

        /// <summary>
        /// Resets the window between runs: empties the grid, puts "-" and zero everywhere, sets the
        /// idle texts for the file and folder lines, and hides the window.
        /// </summary>
        public void ClearProgress()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(ClearProgress));
                return;
            }

            EnableFileProgress();
            CleanProgressGrid();
            FileProgress = ResourceStrings.GetString("NO_FILE_PROCESSING");
            FolderProgress = ResourceStrings.GetString("NO_BACKUP_RESTORE_PROGRESS");
            FilePercentage = 0;
            TotalPercentage = 0;
            FilesRestored = Initializing;
            BytesRestored = Initializing;
            BytesRecieved = Initializing;
            AvgUploadSpeed = Initializing;
            EstimatedTime = Initializing;
            ElapsedTime = Initializing;
            FilesSkipped = Initializing;
            BytesSkipped = Initializing;
            NbRestoreFiles = Initializing;
            Compression = Initializing;
            TotalSize = Initializing;
            UploadedSize = Initializing;
            // Re-assigns the grid source after the grid model has been cleared.
            DetailsGrid.ItemsSource = detailViewGrid.View;
            Hide();
        }

        public void DisableFileProgress()
        {
        }

        public void EnableFileProgress()
        {
        }

        /// <summary>
        /// Main progress entry point; marshals to the UI thread, updates the values shared by both
        /// actions, then dispatches to the backup or restore update.
        /// </summary>
        public void ShowSizeProgress(ProcessedSizeProgressData data, ActionType action)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<ProcessedSizeProgressData, ActionType>(ShowSizeProgress), data, action);
                return;
            }

            try
            {
                // Elapsed time is wall clock time since data.StartTime; it feeds both the elapsed
                // text and the estimate of remaining time.
                TimeSpan elapsed = DateTime.Now - data.StartTime;
                ElapsedTime = StringUtils.FormatTime((long)elapsed.TotalSeconds);
                FilePercentage = data.CurrentProgress;

                // The progress calculator is resolved from the shared Unity container on every
                // call rather than cached in a field.
                IUnityContainer container = Singleton<GarneVio.Business.Unity.Unity>.Instance.Container;
                IProgressCalcucator progressCalcucator = container.Resolve<IProgressCalcucator>();

                // Any other action still updates elapsed time and file percentage but skips totals
                // and the grid.
                switch (action)
                {
                    case ActionType.Backup:
                        UpdateBackupProgress(data, action, progressCalcucator, elapsed);
                        break;
                    case ActionType.Restore:
                        UpdateRestoreProgress(data, action, progressCalcucator, elapsed);
                        break;
                }
            }
            finally
            {
                // Done in finally so DetailsGrid is pointed at the grid view after every update,
                // including one that throws part way through.
                DetailsGrid.ItemsSource = detailViewGrid.View;
            }
        }

        public void ZeroizeFileProgress()
        {
        }

        /// <summary>
        /// Sealed override called once from the constructor; it reads every caption from the
        /// resource strings, and several keys (BPFULL, BPPATCH and others) feed both a header
        /// caption and a grid caption.
        /// </summary>
        public sealed override void Localize()
        {
            CancelBackupLocalized = ResourceStrings.GetString("BTNCANCELBACKUP");
            TotalPercentageLocalized = ResourceStrings.GetString("TOTAL_PROGRESS");
            FilePercentageLocalized = ResourceStrings.GetString("FILE_PROGRESS");
            EstimatedTimeLocalized = ResourceStrings.GetString("LBLESTIMATEDTIME");
            TotalSizeLocalized = ResourceStrings.GetString("REPORT_SIZETOTAL");
            UploadedSizeLocalized = ResourceStrings.GetString("REPORT_SIZEUPLOADED");
            ShutdownComputerLocalized = ResourceStrings.GetString("CBXSHUTDOWNCOMPUTER");
            CloseButtonLocalized = ResourceStrings.GetString("BTNCLOSE");
            BackupStopLocalized = ResourceStrings.GetString("STOP_TASK");
            FilesRestoredLocalized = ResourceStrings.GetString("LBLFILESRESTORED");
            BytesRestoredLocalized = ResourceStrings.GetString("LBLBYTESRESTORED");
            BytesRecievedLocalized = ResourceStrings.GetString("LBLBYTESRECIEVED");
            NbRestoreFilesLocalized = ResourceStrings.GetString("REPORT_FILETOTAL");
            FilesSkippedLocalized = ResourceStrings.GetString("LBLFILESSKIPPED");
            BytesSkippedLocalized = ResourceStrings.GetString("LBLBYTESSKIPPED");
            ElapsedTimeLocalized = ResourceStrings.GetString("LBLELAPSEDTIME");
            CompressionLocalized = ResourceStrings.GetString("LBLCOMPRESSION");
            AvgUploadSpeedLocalized = ResourceStrings.GetString("AVGUPLSPEED");
            ProgressVerFilesLocalized = ResourceStrings.GetString("BPFILES");
            ProgressVerBytesLocalized = ResourceStrings.GetString("BPBYTES");
            ProgressVerSentLocalized = ResourceStrings.GetString("BPSENT");
            ProgressHorFullLocalized = ResourceStrings.GetString("BPFULL");
            ProgressHorPatchLocalized = ResourceStrings.GetString("BPPATCH");
            ProgressHorNoNeedLocalized = ResourceStrings.GetString("BPNONEED");
            ProgressHorSkippedLocalized = ResourceStrings.GetString("BPSKIPPED");
            ProgressHorDoneLocalized = ResourceStrings.GetString("BPDONE");
            ProgressHorTotalLocalized = ResourceStrings.GetString("BPTOTAL");
            ProgressHorPercDoneLocalized = ResourceStrings.GetString("BPPERCDONE");
            FullGridLocalized = ResourceStrings.GetString("BPFULL");
            PatchGridLocalized = ResourceStrings.GetString("BPPATCH");
            NoNeedGridLocalized = ResourceStrings.GetString("BPNONEED");
            SkippedGridLocalized = ResourceStrings.GetString("BPSKIPPED");
            DoneGridLocalized = ResourceStrings.GetString("BPDONE");
            TotalGridLocalized = ResourceStrings.GetString("BPTOTAL");
            PerDoneGridLocalized = ResourceStrings.GetString("BPPERCDONE");
        }

        /// <summary>
        /// Empties the rows of the grid model; ClearProgress calls it before resetting the other
        /// fields.
        /// </summary>
        protected void CleanProgressGrid()
        {
            detailViewGrid.Clear();
        }

        /// <summary>
        /// Fills the backup view: the total percentage from the calculator, the sizes, the
        /// estimated time, every grid cell, the percentages, the speed and, when file counts move,
        /// the compression.
        /// </summary>
        protected void UpdateBackupProgress(ProcessedSizeProgressData data, ActionType action, IProgressCalcucator progressCalcucator, TimeSpan elapsed)
        {
            RestoreTotalProgressAndUploadedInfoVisible = Visibility.Visible;
            CommonInfoTabVisible = Visibility.Visible;
            TotalPercentage = progressCalcucator.GetTotalProgressPercentage(data, action);

            detailViewGrid.Files.Total = StringUtils.ChangeFiles(data.TotalFiles);
            detailViewGrid.Bytes.Total = StringUtils.BytesToStr(data.TotalBytes);
            // UploadedSize shows the total byte count of the backup and TotalSize the bytes sent
            // for full files, matching the captions chosen by the ActionType setter.
            UploadedSize = StringUtils.DisplaySizeFromBytes(data.TotalBytes);
            UpdateBackupEstimatedTime(data, elapsed);
            TotalSize = StringUtils.DisplaySizeFromBytes(data.FullFileSendBytes);

            // Both comparisons read the grid cells before they are overwritten below, so they tell
            // whether the full or patch file counts moved since the previous update.
            bool fullFilesChanged = detailViewGrid.Files.Full != StringUtils.ChangeFiles(data.FullFileProcessedFiles);
            bool patchFilesChanged = detailViewGrid.Files.Patch != StringUtils.ChangeFiles(data.PatchFileProcessedFiles);

            detailViewGrid.Files.Full = StringUtils.ChangeFiles(data.FullFileProcessedFiles);
            detailViewGrid.Bytes.Full = StringUtils.BytesToStr(data.FullFileProcessedBytes);
            detailViewGrid.Send.Full = StringUtils.BytesToStr(data.FullFileSendBytes);

            detailViewGrid.Files.Patch = StringUtils.ChangeFiles(data.PatchFileProcessedFiles);
            detailViewGrid.Bytes.Patch = StringUtils.BytesToStr(data.PatchFileProcessedBytes);
            detailViewGrid.Send.Patch = StringUtils.BytesToStr(data.PatchFileSendBytes);

            detailViewGrid.Files.NoNeed = StringUtils.ChangeFiles(data.NoNeedFileProcessedFiles);
            detailViewGrid.Bytes.NoNeed = StringUtils.BytesToStr(data.NoNeedFileProcessedBytes);

            detailViewGrid.Files.Skipped = StringUtils.ChangeFiles(data.SkippedFileProcessedFiles);
            detailViewGrid.Bytes.Skipped = StringUtils.BytesToStr(data.SkippedFileProcessedBytes);

            detailViewGrid.Files.Done = StringUtils.ChangeFiles(data.TotalProcessedFiles);
            detailViewGrid.Bytes.Done = StringUtils.BytesToStr(data.TotalProcessedBytes);

            detailViewGrid.Files.Total = StringUtils.ChangeFiles(data.TotalFiles);
            detailViewGrid.Bytes.Total = StringUtils.BytesToStr(data.TotalBytes);

            // GetPercentage returns an empty string when the newly computed text equals the one
            // already shown, and in that case the cell keeps its current value.
            string filesPercent = GetPercentage(data.TotalFiles, data.TotalProcessedFiles, detailViewGrid.Files.Percent, false);
            if (!string.IsNullOrEmpty(filesPercent))
            {
                detailViewGrid.Files.Percent = filesPercent;
            }

            string bytesPercent = GetPercentage(data.TotalBytes, data.TotalProcessedBytes, detailViewGrid.Bytes.Percent, true);
            if (!string.IsNullOrEmpty(bytesPercent))
            {
                detailViewGrid.Bytes.Percent = bytesPercent;
            }

            AvgUploadSpeed = data.CurrentSpeed;

            // Compression is only recomputed when the full or patch file count changes; for
            // example, compression 37 shows "37 %", and compression 0 with 4096 bytes sent shows
            // "< 1 %".
            if (patchFilesChanged || fullFilesChanged)
            {
                int compression = data.Compression;
                Compression = compression == 0 && data.TotalSendBytes > 0 ? "< 1 %" : compression + " %";
            }
        }

        /// <summary>
        /// Fills the restore view: restore totals and their visibility, restored, received and
        /// skipped counts, speed, compression, estimated time, and finally the total percentage
        /// from the calculator.
        /// </summary>
        protected void UpdateRestoreProgress(ProcessedSizeProgressData data, ActionType action, IProgressCalcucator progressCalcucator, TimeSpan elapsed)
        {
            UploadedSize = StringUtils.DisplaySizeFromBytes(data.TotalRestoreBytes);
            NbRestoreFiles = StringUtils.ChangeFiles(data.TotalRestoreFiles);
            if (data.TotalRestoreBytes > 0)
            {
                UploadedSize = StringUtils.DisplaySizeFromBytes(data.TotalRestoreBytes);
            }

            // The restore totals row is collapsed when both the byte and file totals are zero and
            // shown as soon as either is positive.
            if (data.TotalRestoreBytes > 0 || data.TotalRestoreFiles > 0)
            {
                RestoreTotalProgressAndUploadedInfoVisible = Visibility.Visible;
            }
            else
            {
                RestoreTotalProgressAndUploadedInfoVisible = Visibility.Collapsed;
            }

            // Compared with the value shown before the assignment below, so compression is only
            // refreshed when the restored file count moves.
            bool restoredFilesChanged = FilesRestored != StringUtils.ChangeFiles(data.FullFileProcessedFiles);

            TotalSize = StringUtils.DisplaySizeFromBytes(data.FullFileSendBytes);
            FilesRestored = StringUtils.ChangeFiles(data.FullFileProcessedFiles);
            BytesRestored = StringUtils.BytesToStr(data.FullFileProcessedBytes);
            BytesRecieved = StringUtils.BytesToStr(data.FullFileSendBytes);
            FilesSkipped = StringUtils.ChangeFiles(data.SkippedFileProcessedFiles);
            BytesSkipped = StringUtils.BytesToStr(data.SkippedFileProcessedBytes);
            AvgUploadSpeed = data.CurrentSpeed;

            if (restoredFilesChanged)
            {
                long compression = data.Compression;
                // Same rule as for backup, except that "< 1 %" depends on FullFileSendBytes, the
                // bytes received during the restore.
                Compression = compression == 0 && data.FullFileSendBytes > 0 ? "< 1 %" : compression + " %";
            }

            UpdateRestoreEstimatedTime(data, elapsed);
            TotalPercentage = progressCalcucator.GetTotalProgressPercentage(data, action);
        }

        /// <summary>
        /// Estimates the time left by scaling elapsed time by the ratio of remaining to done work,
        /// in bytes when the byte total is known and in files otherwise.
        /// </summary>
        protected void UpdateRestoreEstimatedTime(ProcessedSizeProgressData data, TimeSpan elapsed)
        {
            long secondsLeft = 0;
            if (data.TotalRestoreBytes > 0)
            {
                // Bytes of the file currently being restored are counted as done, so the estimate
                // moves within a large file.
                long processedBytes = data.FullFileProcessedBytes + data.CurrentFileProcessedBytes;
                if (processedBytes > 0)
                {
                    // Worked example: elapsed 60 s, total 1000 bytes, 250 processed gives 60 * 750
                    // / 250 = 180 seconds left.
                    secondsLeft = (long)(elapsed.TotalSeconds * (data.TotalRestoreBytes - processedBytes) / processedBytes);
                }

                // When all bytes are restored and the estimate comes out at zero it is forced to
                // 1, which the check below then leaves undisplayed.
                if (data.TotalRestoreBytes <= data.FullFileProcessedBytes && secondsLeft == 0)
                {
                    secondsLeft = 1;
                }
            }
            else if (data.TotalRestoreFiles > 0)
            {
                if (data.TotalProcessedFiles > 0)
                {
                    // Here the product is cast to long before dividing by the processed count, so
                    // the division is an integer division; with 120 s elapsed, 10 files of 40
                    // done: 120 * 30 / 10 = 360.
                    secondsLeft = (long)(elapsed.TotalSeconds * (data.TotalRestoreFiles - data.TotalProcessedFiles)) / data.TotalProcessedFiles;
                }

                if (data.TotalRestoreFiles != data.TotalProcessedFiles && secondsLeft == 0)
                {
                    secondsLeft = 1;
                }
            }

            // Only estimates above one second are written; otherwise EstimatedTime keeps the value
            // it already shows.
            if (secondsLeft > 1)
            {
                EstimatedTime = StringUtils.FormatTime(secondsLeft);
            }
        }

        /// <summary>
        /// Backup counterpart of UpdateRestoreEstimatedTime, based on TotalBytes and
        /// TotalProcessedBytes, with the file counts used when the byte total is zero.
        /// </summary>
        protected void UpdateBackupEstimatedTime(ProcessedSizeProgressData data, TimeSpan elapsed)
        {
            long secondsLeft = 0;
            if (data.TotalBytes > 0)
            {
                long processedBytes = data.TotalProcessedBytes + data.CurrentFileProcessedBytes;
                if (processedBytes > 0)
                {
                    // The product is cast to long before the integer division; with 30 s elapsed,
                    // 2000 bytes total and 500 done: 30 * 1500 / 500 = 90 seconds.
                    secondsLeft = (long)(elapsed.TotalSeconds * (data.TotalBytes - processedBytes)) / processedBytes;
                }

                // Unlike the restore variant, this forces 1 when the work is not yet finished but
                // the estimate rounds down to zero.
                if (data.TotalBytes != data.TotalProcessedBytes && secondsLeft == 0)
                {
                    secondsLeft = 1;
                }
            }
            else if (data.TotalFiles > 0)
            {
                if (data.TotalProcessedFiles > 0)
                {
                    secondsLeft = (long)(elapsed.TotalSeconds * (data.TotalFiles - data.TotalProcessedFiles)) / data.TotalProcessedFiles;
                }

                if (data.TotalFiles != data.TotalProcessedFiles && secondsLeft == 0)
                {
                    secondsLeft = 1;
                }
            }

            // As for restore, values of 0 or 1 leave the last displayed estimate in place.
            if (secondsLeft > 1)
            {
                EstimatedTime = StringUtils.FormatTime(secondsLeft);
            }
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            // Closing only hides the window; progress keeps flowing to it and ShowView or the
            // presenter can show it again.
            Hide();
        }

        private void BtnStopTaskClick(object sender, RoutedEventArgs e)
        {
            // Any answer other than No cancels the running task through the presenter's static
            // OnCanceled.
            MessageBoxResult result = MessageBox.Show(ResourceStrings.GetString("CANCEL_PROCESS"), MessageDialogs.CustomLogo, MessageBoxButton.YesNo);
            if (result != MessageBoxResult.No)
            {
                DetailsViewPresenter.OnCanceled();
            }
        }

        /// <summary>
        /// Computes a whole-number percentage text, or "-" when either value is negative; bytes are
        /// first reduced to whole MiB so huge counts stay in range.
        /// </summary>
        private string GetPercentage(long totalValue, long doneValue, string shownPercent, bool forBytes)
        {
            string percentText = "-";
            if (totalValue > -1 && doneValue > -1)
            {
                long total;
                long done;
                if (forBytes)
                {
                    // Worked example: total 5242880 and done 2621440 bytes become 5 and 2 MiB
                    // (integer division), giving 100 * 2 / 5 = 40.
                    total = totalValue / 1048576L;
                    done = doneValue / 1048576L;
                }
                else
                {
                    total = totalValue;
                    done = doneValue;
                }

                // A total of zero after the reduction, as with any byte total under 1 MiB, yields
                // 0 instead of a division by zero.
                int percent = total == 0 ? 0 : (int)(100L * done / total);
                // That zero is turned into 100 when done equals a positive total, so a finished
                // small job shows complete; a partly done job under 1 MiB shows 0.
                if (percent == 0 && totalValue == doneValue && totalValue > 0)
                {
                    percent = 100;
                }

                percentText = percent.ToString();
            }

            // The empty string tells the caller that the text is unchanged; it never means a
            // computed value.
            return shownPercent == percentText ? string.Empty : percentText;
        }

        private void DetailsViewWindowClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window object alive for reuse; it is only hidden.
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// Builds the file line from the stored progress: a shared action message wins over the
        /// file name, and with no progress stored nothing changes.
        /// </summary>
        private void UpdateFileProgress(string format)
        {
            if (fileProgressText == null)
            {
                return;
            }

            if (fileProgressText.Action != SharedAction.None)
            {
                ShowSharedAction(fileProgressText.Action);
                return;
            }

            if (fileProgressText.Name != null)
            {
                // A path to an existing file is shortened to its file name; any other text is
                // shown as received.
                string name = Alphaleonis.Win32.Filesystem.File.Exists(fileProgressText.Name)
                    ? Alphaleonis.Win32.Filesystem.Path.GetFileName(fileProgressText.Name)
                    : fileProgressText.Name;
                // States with a "{1}" slot get the localized resource word as the first argument
                // and the name as the second; other states take the name alone.
                FileProgress = fileProgressText.State.Contains("{1}")
                    ? MessageFormat.DoFormat(fileProgressText.State, format, name)
                    : MessageFormat.DoFormat(fileProgressText.State, name);
            }
        }

        /// <summary>
        /// Folder counterpart of UpdateFileProgress, without the shared action check or the file
        /// name shortening.
        /// </summary>
        private void UpdateFolderProgress(string format)
        {
            if (folderProgressText == null)
            {
                return;
            }

            // This state value is treated as a resource key whose localized text is a format
            // string filled with the folder name.
            if (folderProgressText.State == "BACKUP_PERFORM_TASK")
            {
                FolderProgress = string.Format(ResourceStrings.GetString("BACKUP_PERFORM_TASK"), folderProgressText.Name);
                return;
            }

            string name = folderProgressText.Name;
            FolderProgress = folderProgressText.State.Contains("{1}")
                ? MessageFormat.DoFormat(folderProgressText.State, format, name)
                : MessageFormat.DoFormat(folderProgressText.State, name);
        }

        /// <summary>
        /// Maps each known shared action to its resource key and shows that localized text on the
        /// file line.
        /// </summary>
        private void ShowSharedAction(SharedAction action)
        {
            string resourceKey;
            switch (action)
            {
                case SharedAction.UploadingBatchFiles:
                    resourceKey = "UPLOADING_BATCHFILES";
                    break;
                case SharedAction.DownloadingBatchFiles:
                    resourceKey = "DOWNLOADING_BATCHFILES";
                    break;
                case SharedAction.MapNetworkSource:
                    resourceKey = "MAP_NETWORK_SOURCE";
                    break;
                case SharedAction.PostScriptRunning:
                    resourceKey = "POST_SCRIPT_RUNNING";
                    break;
                case SharedAction.PreScriptRunning:
                    resourceKey = "PRE_SCRIPT_RUNNING";
                    break;
                case SharedAction.RepatchingResource:
                    resourceKey = "REPATCHING_RESOURCE";
                    break;
                case SharedAction.ShadowCopy:
                    resourceKey = "SHADOW_COPY";
                    break;
                case SharedAction.UnmapNetworkSource:
                    resourceKey = "UNMAP_NETWORK_SOURCE";
                    break;
                case SharedAction.UnzippingFile:
                    resourceKey = "UNZIPPING_FILE";
                    break;
                case SharedAction.VssServiceStart:
                    resourceKey = "VSS_SERVICE_START";
                    break;
                case SharedAction.VssSnapshotCreate:
                    resourceKey = "VSS_SNAPSHOT_CREATE";
                    break;
                case SharedAction.VssSnapshotDelete:
                    resourceKey = "VSS_SNAPSHOT_DELETE";
                    break;
                case SharedAction.PreparingData:
                    resourceKey = "PREPARING_DATA";
                    break;
                default:
                    resourceKey = string.Empty;
                    break;
            }

            // An action with no mapping shows the fixed English text "Undefined shared action"
            // rather than a resource lookup.
            FileProgress = string.IsNullOrEmpty(resourceKey) ? "Undefined shared action" : ResourceStrings.GetString(resourceKey);
        }
    }
}
