/*
 * The "logs-reports" view: the reports of the service's runs, newest first (a double click shows
 * one), and the client's log on its own tab (LogView, made when that tab is first shown).
 */
using System.Windows.Forms;
using GarneVio.Business.Reporter;
using GarneVio.Client.Facade;
using GarneVio.Client.Facade.Wpf.Facade.Dialogs;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Main
{
    /// <summary>
    /// Reloads the report list from the service in BeforeActivate each time the view is about to
    /// show; the log tab refreshes when it is selected or when the view activates with that tab
    /// already open.
    /// </summary>
    public class LogsAndReports : UserControl, IView
    {
        private readonly Panel pnlMain = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly TabPage tabReports = new TabPage(), tabLogs = new TabPage();
        private readonly ListView lvReports = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
        /// <summary>
        /// Null until the logs tab is first shown; ShowLogs creates it once and reuses it after
        /// that.
        /// </summary>
        private LogView logView;

        public LogsAndReports()
        {
            tabReports.Text = ResourceStrings.GetString("VIEWREPORTSLABEL_TRIMMED");
            tabLogs.Text = ResourceStrings.GetString("VIEWLOGSLABEL_TRIMMED");
            foreach (string header in new[] { "TYPEHEADER", "TASKNAMELABEL", "DATEHEADER", "TIMEHEADER", "STATUSHEADER" })
            {
                lvReports.Columns.Add(ResourceStrings.GetString(header), 110);
            }

            // The comparer gets descending order and column 2, which is the date column, the third
            // header added above, so the newest reports come first.
            lvReports.ListViewItemSorter = new ReportEventComparer(SortOrder.Descending, 2);
            // Only a single selected row opens details, so a double click on empty space does
            // nothing.
            lvReports.DoubleClick += (s, e) => { if (lvReports.SelectedItems.Count == 1) ShowReport(lvReports.SelectedItems[0].Index); };
            tabs.Selected += (s, e) => { if (e.TabPage == tabLogs) ShowLogs(); };
            tabReports.Controls.Add(lvReports);
            tabs.TabPages.AddRange(new[] { tabReports, tabLogs });
            pnlMain.Controls.Add(tabs);
            Controls.Add(pnlMain);
        }

        public ListView Reports { get { return lvReports; } }

        public void UpdateReports()
        {
            lvReports.Items.Clear();
            foreach (ReportEvent report in ApplicationManager.Proxy.RemoteService.GetReportEvents())
            {
                // Each row keeps its ReportEvent in Tag, which ViewReport and ShowReport read
                // back; the text cells follow the header order set in the constructor.
                lvReports.Items.Add(new ListViewItem(new[] { report.ReportType, report.TaskName, report.EventDate.ToShortDateString(), report.EventDate.ToShortTimeString(), report.StatusCaption }) { Tag = report });
            }
        }

        public void ViewReport(ReportEvent report)
        {
            tabs.SelectedTab = tabReports;
            foreach (ListViewItem item in lvReports.Items)
            {
                var shown = (ReportEvent)item.Tag;
                // A report is matched by process id and event date together, so a separate
                // ReportEvent object still finds its row; with no match nothing is selected or
                // shown, but the reports tab has already been brought forward.
                if (shown.ProcessId == report.ProcessId && shown.EventDate == report.EventDate)
                {
                    item.Selected = true;
                    ShowReport(item.Index);
                    return;
                }
            }
        }

        private void ShowReport(int index)
        {
            // The dialog gets the whole item list and the start index; the last argument is false
            // only when the report type text equals the localized restore type.
            new ReportDetailsDlg(lvReports.Items, index, ((ReportEvent)lvReports.Items[index].Tag).ReportType != ResourceStrings.GetString("REPORTTYPE_RESTORE")).ShowDialog();
        }

        private void ShowLogs()
        {
            if (logView == null)
            {
                logView = new LogView { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill };
                tabLogs.Controls.Add(logView);
                logView.Show();
            }

            logView.UpdateLogs();
        }

        bool IView.CanActivate(bool onActivation) { return true; }
        void IView.BeforeActivate() { UpdateReports(); }
        void IView.Activated() { if (tabs.SelectedTab == tabLogs) ShowLogs(); }
        bool IView.CanDeactivate(bool onDeactivation) { return true; }
        void IView.Deactivated() { }
    }
}
