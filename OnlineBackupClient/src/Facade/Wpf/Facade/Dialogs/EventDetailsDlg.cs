/*
 * Shows one log event at a time from a Windows Forms list view's items, whose Tag values hold
 * LogEvent objects, and lets the user step through them, copy them or toggle exception details.
 * The constructor localizes the labels, stores the collection and index, binds the window to
 * itself and renders the event at that index. Up and Down move the shared index, wrapping around
 * after a Yes/No prompt. Each move goes through UpdateView, which reloads the event and resets the
 * description to its short form. The Details button switches between short and full rendering
 * using the detailsMode field.
 */
using System.Windows;
using System.Windows.Forms;
using GarneVio.Client.Shared.Text;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.KnownObjects;
using GarneVio.Resources;
using WFMessageBox = System.Windows.Forms.MessageBox;

namespace GarneVio.Client.Facade.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for EventDetailsDlg.xaml
    /// </summary>
    public partial class EventDetailsDlg : BaseWindow
    {
        /// <summary>
        /// These dependency properties back the texts that change while the dialog is open, so
        /// bindings refresh when the shown event or details mode changes; the label texts further
        /// down are plain properties set once.
        /// </summary>
        public static readonly DependencyProperty TxtLogTypeTextProperty =
            DependencyProperty.Register("TxtLogTypeText", typeof(string), typeof(EventDetailsDlg));
        public static readonly DependencyProperty TxtDateTextProperty =
            DependencyProperty.Register("TxtDateText", typeof(string), typeof(EventDetailsDlg));
        public static readonly DependencyProperty TxtDescriptionTextProperty =
            DependencyProperty.Register("TxtDescriptionText", typeof(string), typeof(EventDetailsDlg));
        public static readonly DependencyProperty BtnDetailsTextProperty =
            DependencyProperty.Register("BtnDetailsText", typeof(string), typeof(EventDetailsDlg));

        /// <summary>
        /// Index into itemCollection of the event on screen; it is -1 until the constructor sets
        /// it, and UpdateView ignores any value outside 0..Count-1.
        /// </summary>
        private int collectionIndex = -1;
        private LogEvent logEvent;
        private ListView.ListViewItemCollection itemCollection;
        /// <summary>
        /// Records whether the description shows only the message or the message plus exception
        /// details; the Details button reads it and flips it.
        /// </summary>
        private DetailsMode detailsMode;

        private enum DetailsMode { Short, Full }

        public EventDetailsDlg(ListView.ListViewItemCollection items, int currentIndex)
        {
            InitializeComponent();

            // Localize fills plain label properties that raise no change notification, so it runs
            // before DataContext is set and the bindings read the final values.
            Localize();

            itemCollection = items;
            this.collectionIndex = currentIndex;
            this.DataContext = this;
            UpdateView();
        }

        public string MainText { get; set; }

        public string BtnCloseText { get; set; }

        public string LblDescriptionText { get; set; }

        public string LblDateText { get; set; }

        public string LblTypeText { get; set; }

        public string TitleText { get; set; }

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

        public string BtnDetailsText
        {
            get { return GetValue(BtnDetailsTextProperty).ToString(); }
            set { SetValue(BtnDetailsTextProperty, value); }
        }

        public string TxtDescriptionText
        {
            get { return GetValue(TxtDescriptionTextProperty).ToString(); }
            set { SetValue(TxtDescriptionTextProperty, value); }
        }

        public override sealed void Localize()
        {
            MainText = ResourceStrings.GetString("TBPMAIN");
            BtnCloseText = ResourceStrings.GetString("BTNCLOSE");
            BtnDetailsText = ResourceStrings.GetString("ADVANCEDDETAILS");
            LblDescriptionText = ResourceStrings.GetString("LBLMESSAGE");
            LblDateText = ResourceStrings.GetString("LBLDATE");
            LblTypeText = ResourceStrings.GetString("LBLTYPE");
            TitleText = ResourceStrings.GetString("EVENTLOG_DLGTITLE");
        }

        private void UpdateView()
        {
            // An out-of-range index, including any index into an empty collection, leaves every
            // field and text as it was.
            if (this.collectionIndex >= 0 && this.collectionIndex < this.itemCollection.Count)
            {
                this.logEvent = (LogEvent)this.itemCollection[this.collectionIndex].Tag;
                // The Details button can only be used when the event carries exception text.
                BtnDetails.IsEnabled = !string.IsNullOrEmpty(this.logEvent.ExceptionDetails);
                TxtLogTypeText = this.logEvent.SeverityText;
                TxtDateText = MessageFormat.DoFormat(ResourceStrings.GetString("LOG_DATE_TIME"), logEvent.EventDate.ToLongDateString(), logEvent.EventDate.ToLongTimeString()); ;
                // Each newly shown event starts in short mode, showing only its message.
                this.detailsMode = DetailsMode.Short;
                RenderShort();
            }
        }

        private void RenderShort()
        {
            TxtDescriptionText = this.logEvent.Message;
        }

        private void RenderFull()
        {
            // Full mode appends a fixed header line and the exception details after the message;
            // for example, message "Disk full" with details "IOException" gives three lines: Disk
            // full, Exception Details:, IOException.
            TxtDescriptionText = string.Format("{0}\r\nException Details:\r\n{1}",
                this.logEvent.Message, this.logEvent.ExceptionDetails);
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnCopy_OnClick(object sender, RoutedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();
            // Writes the date, type and description as lines of label, tabs and value; because it
            // reads TxtDescriptionText, a copy made in full mode includes the exception details.
            sb.AppendFormat("{0}\t\t{1}", LblDateText, TxtDateText).AppendLine();
            sb.AppendFormat("{0}\t\t{1}", LblTypeText, TxtLogTypeText).AppendLine();
            sb.AppendFormat("{0}\t{1}", LblDescriptionText, TxtDescriptionText).AppendLine();
            ClipboardHelper.CopyToClipboard(sb.ToString());
        }

        private void BtnDown_OnClick(object sender, RoutedEventArgs e)
        {
            // At the last item the user is asked whether to wrap: No keeps the current event and
            // Yes jumps to index 0. With 5 items, Down at index 4 prompts, while Down at index 2
            // simply moves to 3.
            if (this.collectionIndex == this.itemCollection.Count - 1)
            {
                if (WFMessageBox.Show(ResourceStrings.GetString("LASTLOG_MESSAGE"), ResellerResources.Instance.Title,
                                      MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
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

        private void BtnUp_OnClick(object sender, RoutedEventArgs e)
        {
            // Mirrors Down: at index 0 a Yes answer wraps to the last item, Count - 1.
            if (this.collectionIndex == 0)
            {
                if (WFMessageBox.Show(ResourceStrings.GetString("FIRSTLOG_MESSAGE"), ResellerResources.Instance.Title,
                                      MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
                this.collectionIndex = this.itemCollection.Count - 1;
            }
            else
            {
                this.collectionIndex--;
            }
            UpdateView();
        }

        private void BtnDetails_OnClick(object sender, RoutedEventArgs e)
        {
            // Each click flips the mode and sets the button caption to the resource string for the
            // other mode, so the caption names what the next click will show.
            if (this.detailsMode == DetailsMode.Full)
            {
                RenderShort();
                this.detailsMode = DetailsMode.Short;
                BtnDetailsText = ResourceStrings.GetString("ADVANCEDDETAILS");
            }
            else
            {
                RenderFull();
                this.detailsMode = DetailsMode.Full;
                BtnDetailsText = ResourceStrings.GetString("BASICDETAILS");
            }
        }
    }
}
