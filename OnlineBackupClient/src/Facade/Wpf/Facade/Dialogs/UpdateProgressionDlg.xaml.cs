/*
 * Shows the progress of a software update's download and unpacking as an IDownloadObserver called
 * from outside the UI thread. OnStartDownload starts a separate thread whose ShowDialogInThread
 * call marshals onto the window's dispatcher and blocks there while the modal dialog runs.
 * OnFinishDownload closes the window through the dispatcher and joins that thread.
 * OnUpdateProgress and Localize likewise re-invoke themselves on the dispatcher when called from
 * another thread. Each progress update uses format strings cached by Localize, and the system
 * menu's Close item is greyed out once the native window exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using MethodInvoker = System.Windows.Forms.MethodInvoker;
using GarneVio.Client.Shared.Update;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;
using Convert = System.Convert;

namespace GarneVio.Client.Facade.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for UpdateProgressionDlg.xaml
    /// </summary>
    public partial class UpdateProgressionDlg : BaseWindow, IDownloadObserver
    {
        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(UpdateProgressionDlg));
        public static readonly DependencyProperty LblMessageTextProperty =
            DependencyProperty.Register("LblMessageText", typeof(string), typeof(UpdateProgressionDlg));
        public static readonly DependencyProperty ProgressionPercentageProperty =
            DependencyProperty.Register("ProgressionPercentage", typeof(int), typeof(UpdateProgressionDlg));
        public static readonly DependencyProperty ProgressionPercentageTextProperty =
            DependencyProperty.Register("ProgressionPercentageText", typeof(string), typeof(UpdateProgressionDlg));
        public static readonly DependencyProperty UpdateProgressBarVisibleProperty =
            DependencyProperty.Register("UpdateProgressBarVisible", typeof(Visibility), typeof(UpdateProgressionDlg));

        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;
        private const uint SC_CLOSE = 0xF060;
        /// <summary>
        /// Thread started by OnStartDownload; it stays inside Dispatcher.Invoke until ShowDialog
        /// returns, so joining it waits for the dialog to close.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Localized texts that Localize caches for OnUpdateProgress; they have to be loaded before
        /// the first progress call, and the constructor does this.
        /// </summary>
        private string downloadSoftwareUpdateFormat;
        private string unpackSoftwareUpdateMessage;
        private string persentDone;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        public UpdateProgressionDlg()
        {
            InitializeComponent();
            Localize();
            DataContext = this;
            if (IsErrorOccurred)
            {
                Close();
            }
        }

        public String TitleText
        {
            get { return GetValue(TitleTextProperty).ToString(); }
            set { SetValue(TitleTextProperty, value); }
        }

        public String LblMessageText
        {
            get { return GetValue(LblMessageTextProperty).ToString(); }
            set { SetValue(LblMessageTextProperty, value); }
        }

        public int ProgressionPercentage
        {
            get { return Convert.ToInt32(GetValue(ProgressionPercentageProperty)); }
            set { SetValue(ProgressionPercentageProperty, value); }
        }

        public String ProgressionPercentageText
        {
            get { return GetValue(ProgressionPercentageTextProperty).ToString(); }
            set { SetValue(ProgressionPercentageTextProperty, value); }
        }

        public Visibility UpdateProgressBarVisible
        {
            get { return (Visibility)GetValue(UpdateProgressBarVisibleProperty); }
            set { SetValue(UpdateProgressBarVisibleProperty, value); }
        }

        public bool IsErrorOccurred { get; set; }

        public override sealed void Localize()
        {
            // When called off the UI thread, Dispatcher.Invoke runs this same method on the
            // window's thread, where the CheckAccess branch does the work, and the caller waits
            // until it finishes.
            if (Dispatcher.CheckAccess())
            {
                TitleText = ResourceStrings.GetString("UPDATEPROGRESS_TITLE");
                LblMessageText = ResourceStrings.GetString("UPDATEPROGRESS_INIT");
                downloadSoftwareUpdateFormat = ResourceStrings.GetString("UPDATEPROGRESS_DOWNLOAD_FORMAT");
                unpackSoftwareUpdateMessage = ResourceStrings.GetString("UPDATEPROGRESS_UNPACK");
                persentDone = ResourceStrings.GetString("PERSENT_DONE");
            }
            else
            {
                Dispatcher.Invoke(new System.Action(Localize));
            }
        }

        private void ShowDialogInThread()
        {
            if (Dispatcher.CheckAccess())
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ShowDialog();
            }
            else
            {
                Dispatcher.Invoke(new System.Action(ShowDialogInThread));
            }
        }

        public void OnStartDownload()
        {
            // Skips opening the dialog when the window is already visible.
            if (Visibility != Visibility.Visible)
            {
                thread = new Thread(ShowDialogInThread);
                thread.Start();
            }
        }

        public void OnFinishDownload()
        {
            // Close runs on the dispatcher thread, which ends ShowDialog and lets the worker
            // thread's Invoke return, so Join can then complete.
            Dispatcher.Invoke(new MethodInvoker(Close));
            thread.Join();
            thread.Abort();
        }

        public void OnUpdateProgress(UpdateStatus status, long downloadBytes, long length)
        {
            if (Dispatcher.CheckAccess())
            {
                // A length of 0 marks an unknown total: the percentage and its text keep their
                // last values and only the message changes.
                bool isLengthKnown = length != 0;
                if (isLengthKnown)
                {
                    // The percentage is the byte ratio times 100, truncated and capped at 100; for
                    // example, 512000 of 1024000 bytes gives 50.
                    int progressionValue = (int)((double)downloadBytes / (double)length * 100);
                    if (progressionValue > 100)
                    {
                        progressionValue = 100;
                    }
                    ProgressionPercentage = progressionValue;
                    ProgressionPercentageText = string.Format(persentDone, progressionValue);
                }

                switch (status)
                {
                    case UpdateStatus.Downloading:
                        // Sizes are shown in kilobytes by integer division by 1024, so the same
                        // example shows 500 and 1000.
                        LblMessageText = string.Format(downloadSoftwareUpdateFormat, downloadBytes / 1024,
                                                  length / 1024);
                        break;
                    case UpdateStatus.Decompressing:
                        LblMessageText = unpackSoftwareUpdateMessage;
                        break;
                    // Any other status clears the message line.
                    default:
                        LblMessageText = string.Empty;
                        break;
                }
            }
            else
            {
                Dispatcher.Invoke(new System.Action<UpdateStatus, long, long>(OnUpdateProgress), new object[] { status, downloadBytes, length });
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The native window handle exists only from this point on, so the system menu can be
            // changed here but not in the constructor.
            base.OnSourceInitialized(e);

            // Get a handle to this window
            var windowHandle = new System.Windows.Interop.WindowInteropHelper(this);

            // Get a handle to our window's current system menu
            IntPtr hWndMenu = GetSystemMenu(windowHandle.Handle, false);

            //Disable Close menu
            EnableMenuItem(hWndMenu, SC_CLOSE, MF_BYCOMMAND | MF_GRAYED);
        }
    }
}
