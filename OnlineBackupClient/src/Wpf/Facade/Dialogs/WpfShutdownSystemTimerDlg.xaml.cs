/*
 * Modal countdown dialog for a system shutdown. The user can confirm, or cancel, or let 30 seconds
 * run out, which counts as confirmation. The countdown uses a Windows Forms timer, whose ticks run
 * on the UI thread through the message loop. The timer is created in the constructor and stopped
 * on every exit path. PopupDialog shows the dialog and returns the outcome as a bool.
 */
namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Forms;

    using GarneVio.Client.WpfForms.Abstract;
    using GarneVio.Resources;

    using Label = System.Windows.Controls.Label;

    /// <summary>
    /// Interaction logic for WpfShutdownSystemTimerDlg.xaml
    /// </summary>
    public partial class WpfShutdownSystemTimerDlg : BaseWindow
    {
        #region Constructors and Destructors

        public WpfShutdownSystemTimerDlg()
        {
            this.InitializeComponent();
            // The texts are set before DataContext is assigned, so the bindings read them when
            // they are first evaluated. The properties raise no change notifications.
            this.Localize();
            this.RemainingSeconds = 30;
            this.countDownTimer = new Timer();
            // One tick per second.
            this.countDownTimer.Interval = 1 * 1000;
            this.countDownTimer.Tick += this.CountDownTimerTick;
            this.countDownTimer.Start();

            this.DataContext = this;
        }

        #endregion

        #region Public Properties

        public string BtnCancelText { get; set; }

        public string BtnOkText { get; set; }

        public string BtnSkipUpdateText { get; set; }

        public string LblCountdownText { get; set; }

        public string LblExplanationText { get; set; }

        public string TitleText { get; set; }

        private int RemainingSeconds { get; set; }

        #region Fields

        private readonly Timer countDownTimer;

        #endregion
        #endregion

        #region Public Methods and Operators

        public static bool PopupDialog()
        {
            WpfShutdownSystemTimerDlg wpfShutdownSystemTimerDlg = new WpfShutdownSystemTimerDlg();
            wpfShutdownSystemTimerDlg.ShowDialog();
            // A dialog closed without a DialogResult, for example from the title bar, counts as
            // false.
            return wpfShutdownSystemTimerDlg.DialogResult ?? false;
        }

        #endregion

        #region Methods

        protected void Localize()
        {
            this.TitleText = ResellerResources.Instance.Title;
            this.BtnOkText = ResourceStrings.GetString("BTNOK");
            this.BtnCancelText = ResourceStrings.GetString("CANCELBUTTON");
            this.LblExplanationText = ResourceStrings.GetString("SHUTDOWN_MESSAGE");
            this.LblCountdownText = ResourceStrings.GetString("SECONDS_REMAINING");
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            this.StopTimer();
            this.DialogResult = false;
            this.Close();
        }

        private void BtnOkClick(object sender, EventArgs e)
        {
            this.StopTimer();
            this.DialogResult = true;
            this.Close();
        }


        private void CountDownTimerTick(object sender, EventArgs e)
        {
            this.UpdateCountDown();
        }

        /// <summary>
        /// Unhooking Tick as well as stopping the timer means no late tick can run after the dialog
        /// closes. Exceptions are swallowed.
        /// </summary>
        private void StopTimer()
        {
            try
            {
                this.countDownTimer.Stop();
                this.countDownTimer.Tick -= this.CountDownTimerTick;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The label shows the value before it is decremented. Starting at 30, the first tick shows
        /// 30 and leaves 29, and the thirtieth tick shows 1 and leaves 0. The thirty-first tick,
        /// about 31 seconds after opening, then confirms with DialogResult true and closes.
        /// </summary>
        private void UpdateCountDown()
        {
            try
            {
                if (this.RemainingSeconds > 0)
                {
                    this.LblTime.Dispatcher.Invoke(new Action(this.UpdateSecondsLeft));
                    this.RemainingSeconds -= 1;
                }
                else
                {
                    this.DialogResult = true;
                    this.StopTimer();
                    this.Close();
                }
            }
            catch
            {
                // ignored
            }
        }

        private void UpdateSecondsLeft()
        {
            this.LblTime.Content =this.RemainingSeconds.ToString(CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
