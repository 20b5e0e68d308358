/*
 * Modal error report window that offers to email a report about an exception through the remote
 * service, to show the report's details, or to close. CreateInstance allows at most one such
 * dialog per process: a static flag guarded by a lock is set the first time and never cleared, so
 * later calls return at once even after the first dialog has closed. Both the send action and the
 * details action build the report text from the stored Exception through ErrorReportSystem.
 */
using System;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using GarneVio.Client.Common.Utils;
using GarneVio.Client.Facade;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using GarneVio.Client.Options;

namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for WpfErrorReportDlg.xaml
    /// </summary>
    public sealed partial class WpfErrorReportDlg : BaseWindow
    {
        /// <summary>
        /// The lock makes the check and the setting of the flag one step, so two threads reporting
        /// at the same moment cannot both get past it.
        /// </summary>
        private static readonly object Locker = new object();
        private static bool shown;

        public Exception Exception { get; set; }
        public string TitleText { get; set; }
        public string LblHasToCloseText { get; set; }
        public string LblTellResellerText { get; set; }
        public string LblErrorReportText { get; set; }
        public string LblErrorDetailsText { get; set; }
        public string LnkShowErrorDetailsText { get; set; }
        public string BtnSendErrorReportText { get; set; }
        public string BtnDontSendText { get; set; }

        public WpfErrorReportDlg()
        {
            InitializeComponent();
            Localize();
            DataContext = this;
        }

        public string ExceptionText
        {
            // Only the stack trace is exposed, and Exception must be set before this is read.
            get { return Exception.StackTrace; }
        }
        #region Member Functions

        public override void Localize()
        {
            TitleText = ResourceStrings.GetString("ERROR_REPORT");
            LblHasToCloseText = ResourceStrings.GetString("LBLHASTOCLOSE");
            LblTellResellerText = ResourceStrings.GetString("LBLTELLRESELLER");
            LblErrorReportText = ResourceStrings.GetString("LBLERRORREPORT");
            LblErrorDetailsText = ResourceStrings.GetString("LBLERRORDETAILS");
            LnkShowErrorDetailsText = ResourceStrings.GetString("SHOWERRORDETAILSLABEL");
            BtnSendErrorReportText = ResourceStrings.GetString("SENDREPORTBUTTON");
            BtnDontSendText = ResourceStrings.GetString("DONTSENDBUTTON");
        }

        /// <summary>
        /// Create a Wpf dialog and execute the dialog
        /// </summary>
        /// <param name="e">Exception for target.</param>
        public static void CreateInstance(Exception e)
        {
            lock (Locker)
            {
                // Once set, the flag stays true for the life of the process, and any later
                // exception is not shown.
                if (shown)
                {
                    return;
                }

                shown = true;
            }

            // The dialog is created and shown outside the lock, so the lock is not held while the
            // modal dialog runs.
            var errorDlg = new WpfErrorReportDlg { Exception = e };
            errorDlg.ShowDialog();
        }
        #endregion

        #region event handlers

        private void BtnSendErrorReportClick(object sender, RoutedEventArgs e)
        {
            // The report goes out under the subject "BugReport", and the window closes after the
            // call returns.
            ApplicationManager.Proxy.RemoteService.SendEMail("BugReport", ErrorReportSystem.RetrieveErrorReport(Exception));
            Close();
        }

        private void LnkShowErrorDetailsClick(object sender, RoutedEventArgs e)
        {
            // The details window opens modally on top of this one, and its report text is built
            // again from the same exception.
            WpfErrorReportDetailsDlg.CreateInstance(ErrorReportSystem.RetrieveErrorReport(Exception));
        }

        private void BtnDontSendClick(object sender, RoutedEventArgs e)
        {
            // Closing without sending leaves the static flag set, so no further error dialog
            // appears.
            Close();
        }
        #endregion
    }
}
