using GarneVio.Business.Helpers;
using GarneVio.Entities.Progress;

namespace GarneVio.Client.Wpf.Views.Details
{
    /// <summary>
    /// A view that shows the progress of the running backup, restore or delete.
    /// </summary>
    public interface IDetailsView
    {
        IViewUpdater ViewUpdater { get; }
        ActionType ActionType { set; }
        bool IsShutdownChecked { get; set; }
        bool CancelBackupEnabled { set; }
        bool RestoreDetailsVisible { set; }
        bool BackupDetailsVisible { set; }
        bool CommonInfoVisible { set; }
        bool TotalProgressVisible { set; }
        bool FileProgressVisible { set; }
        bool ShowDetailsEnable { set; }
        ProgressText FolderProgressText { set; }
        FileProgressText FileProgressText { set; }
        void ClearProgress();
        void ZeroizeFileProgress();
        void ShowSizeProgress(ProcessedSizeProgressData data, ActionType action);
    }

    /// <summary>
    /// Groups the changes of a view into one update.
    /// </summary>
    public interface IViewUpdater
    {
        void BeginUpdate();
        void EndUpdate();
        void CancelUpdate();
    }

    /// <summary>
    /// An updater for views that redraw on each change.
    /// </summary>
    public class ViewUpdaterImplStub : IViewUpdater
    {
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void CancelUpdate() { }
    }
}
