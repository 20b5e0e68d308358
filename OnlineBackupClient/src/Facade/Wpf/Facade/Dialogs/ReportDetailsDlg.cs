/*
 * Displays one report event from a Windows Forms list view's items, whose Tag values hold
 * ReportEvent objects, with navigation, copy and close buttons. The constructor sets the labels
 * and an initial title from isBackup, stores the collection and index, and renders that item
 * through UpdateView before binding the window to itself. Up and Down share collectionIndex, wrap
 * around at either end when the user confirms, and re-render through UpdateView. UpdateView also
 * resets the title to match the type of the report being shown.
 */
using System.Windows;
using System.Windows.Forms;
using GarneVio.Business.Reporter;
using GarneVio.Client.Shared.Text;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Entities.Reporting;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Resources;
using WFMessageBox = System.Windows.Forms.MessageBox;

namespace GarneVio.Client.Facade.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for ReportDetailsDlg.xaml
    /// </summary>
    public partial class ReportDetailsDlg : BaseWindow
    {
        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(ReportDetailsDlg));
        public static readonly DependencyProperty TxtLogTypeTextProperty =
            DependencyProperty.Register("TxtLogTypeText", typeof(string), typeof(ReportDetailsDlg));
        public static readonly DependencyProperty TxtDateTextProperty =
            DependencyProperty.Register("TxtDateText", typeof(string), typeof(ReportDetailsDlg));
        public static readonly DependencyProperty TxtReportTextProperty =
            DependencyProperty.Register("TxtReportText", typeof(string), typeof(ReportDetailsDlg));

        /// <summary>
        /// Position in itemCollection of the report on screen; UpdateView indexes the collection
        /// directly with it, so it must lie within 0..Count-1 whenever UpdateView runs.
        /// </summary>
        private int collectionIndex = -1;
        private ReportEvent reportEvent;
        private ListView.ListViewItemCollection itemCollection;

        public ReportDetailsDlg(ListView.ListViewItemCollection items, int currentIndex, bool isBackup)
        {
            InitializeComponent();

            Localize(isBackup);

            itemCollection = items;
            this.collectionIndex = currentIndex;
            UpdateView();
            // Binding is set after the first render, so the bindings pick up the already filled
            // label and text values when they first evaluate.
            this.DataContext = this;
        }

        public string MainText { get; set; }

        public string BtnCloseText { get; set; }

        public string LblReportText { get; set; }

        public string LblDateText { get; set; }

        public string LblTypeText { get; set; }

        public string TitleText
        {
            get { return GetValue(TitleTextProperty).ToString(); }
            set { SetValue(TitleTextProperty, value); }
        }

        public string TxtLogTypeText
        {
            get { return GetValue(TxtLogTypeTextProperty).ToString(); }
            set { SetValue(TxtLogTypeTextProperty, value); }
        }

        public string TxtDateText
        {
            get { return GetValue(TxtDateTextProperty).ToString(); }
            set { SetValue(TxtDateTextProperty, value); }
        }

        public string TxtReportText
        {
            get { return GetValue(TxtReportTextProperty).ToString(); }
            set { SetValue(TxtReportTextProperty, value); }
        }

        private void Localize(bool isBackup)
        {
            MainText = ResourceStrings.GetString("TBPMAIN");
            BtnCloseText = ResourceStrings.GetString("BTNCLOSE");
            LblReportText = ResourceStrings.GetString("LBLREPORT");
            LblDateText = ResourceStrings.GetString("LBLDATE");
            LblTypeText = ResourceStrings.GetString("LBLTYPE");
            // UpdateView later replaces this title with one chosen from the shown report's own
            // type.
            TitleText = GetWindowTitle(isBackup);
        }

        private string GetWindowTitle(bool isBackup)
        {
            return ResourceStrings.GetString(isBackup ? "BACKUPREPORT_DLGTITLE" : "RESTOREREPORT_DLGTITLE");
        }

        /// <summary>
        /// Shows a Yes/No question with the text for the given resource key and returns true when
        /// the user answers No; callers treat true as a request to stay on the current report.
        /// </summary>
        private bool ClosingDialog(string message)
        {
            return WFMessageBox.Show(ResourceStrings.GetString(message), ResellerResources.Instance.Title,
                                  MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No;
        }


        private void UpdateView()
        {
            this.reportEvent = (ReportEvent)this.itemCollection[this.collectionIndex].Tag;
            var dateTime = reportEvent.EventDate.ToLongDateString();
            // For the PL language setting the long date is rebuilt as year, localized month name
            // and day; for example, month 3 and day 2 give the year, the text for resource
            // MONTH_3, then 2.
            if (Singleton<ClientSettingsEngine>.Instance.Settings.Language == "PL")
            { //fix only for pl language!!! :(
                dateTime = string.Format("{0} {1} {2}", reportEvent.EventDate.Year, ResourceStrings.GetString("MONTH_" + reportEvent.EventDate.Month), reportEvent.EventDate.Day);    
            }
            
            TxtLogTypeText = reportEvent.ReportType;
            TxtDateText = MessageFormat.DoFormat(ResourceStrings.GetString("LOG_DATE_TIME"), dateTime, reportEvent.EventDate.ToLongTimeString());
            TxtReportText = reportEvent.Message;
            // The title follows each shown report: the Backup type picks the backup title and any
            // other type picks the restore title.
            TitleText = GetWindowTitle(reportEvent.Type == ReportType.Backup);
        }

        private void BtnUp_OnClick(object sender, RoutedEventArgs e)
        {
            // At index 0 a Yes answer wraps to the last item; otherwise the index just decreases.
            // With 4 items, Up at 0 followed by Yes goes to index 3.
            if (collectionIndex == 0)
            {
                if (ClosingDialog("FIRSTLOG_MESSAGE"))
                {
                    return;
                }
                collectionIndex = itemCollection.Count - 1;
            }
            else
            {
                collectionIndex--;
            }
            UpdateView();
        }

        private void BtnDown_OnClick(object sender, RoutedEventArgs e)
        {
            // At the last item a Yes answer wraps to index 0, and No leaves the view unchanged.
            if (this.collectionIndex == this.itemCollection.Count - 1)
            {
                if (ClosingDialog("LASTLOG_MESSAGE"))
                {
                    return;
                }
                this.collectionIndex = 0;
            }
            else
            {
                this.collectionIndex++;
            }
            UpdateView();
        }

        private void BtnCopy_OnClick(object sender, RoutedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();
            // Copies the date, type and report text as lines of label, tabs and value, in that
            // order.
            sb.AppendFormat("{0}\t\t{1}", LblDateText, TxtDateText).AppendLine();
            sb.AppendFormat("{0}\t\t{1}", LblTypeText, TxtLogTypeText).AppendLine();
            sb.AppendFormat("{0}\t{1}", LblReportText, TxtReportText).AppendLine();
            ClipboardHelper.CopyToClipboard(sb.ToString());
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
