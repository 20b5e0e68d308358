/*
 * Modal window that shows the text of an error report in a text box, with a localized title and a
 * close button. CreateInstance creates the window, assigns ExceptionContent in an object
 * initializer, which runs after the constructor so the text box already exists, and then blocks in
 * ShowDialog until the window is closed.
 */
using System.Windows;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for WpfErrorReportDetailsDlg.xaml
    /// </summary>
    public sealed partial class WpfErrorReportDetailsDlg : BaseWindow
    {
        /// <summary>
        /// Starts empty, so the getter returns an empty string, not null, until a value is
        /// assigned.
        /// </summary>
        private string exceptionContent = string.Empty;

        public WpfErrorReportDetailsDlg()
        {
            InitializeComponent();
            Localize();
            DataContext = this;
        }

        public string ExceptionContent
        {
            get { return exceptionContent; }
            set
            {
                exceptionContent = value;
                // The text box is written directly rather than through binding, so this setter
                // needs InitializeComponent to have run.
                TbReportDetails.Text = value;
            }
        }

        #region public properties

        public string TitleText { get; set; }
        public string BtnCloseText { get; set; }
        #endregion

        #region public methods

        public override void Localize()
        {
            TitleText = ResourceStrings.GetString("ERROR_REPORT_DETAILS");
            BtnCloseText = ResourceStrings.GetString("BTNCLOSE");
        }
        #endregion
        #region private methods
        #region event handlers
        /// <summary>
        /// Create a Wpf dialog and execute the dialog
        /// </summary>
        /// <param name="errorContent">error content for target.</param>
        public static void CreateInstance(string errorContent)
        {
            var errorDlg = new WpfErrorReportDetailsDlg
            {
                ExceptionContent = errorContent
            };
            errorDlg.ShowDialog();
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
        #endregion private methods
    }
}
