/*
 * Shows an automatic-update prompt that counts down from 30 seconds and accepts the update by
 * itself when the count runs out. A WinForms timer ticks every 1000 ms, and each tick calls
 * UpdateCountDown, which shows the remaining value and decrements it. At zero it sets DialogResult
 * to true and closes. PopupDialog must set the static VersionNumber before it constructs the
 * window, because the constructor's Localize call puts the version into the title. The buttons and
 * the Closed handler stop the timer and unhook Tick.
 */
using System;
using System.Globalization;
using System.Windows;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Logging;
using GarneVio.Resources;
using DWindows = System.Windows.Forms;

namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for WpfAutomaticUpdateDlg.xaml
    /// </summary>
    public sealed partial class WpfAutomaticUpdateDlg : BaseWindow
    {
        /// <summary>
        /// This is a dependency property so that each countdown change reaches the bound label; the
        /// plain string properties would not notify the label.
        /// </summary>
        public static readonly DependencyProperty LblTimeTextProperty = DependencyProperty.Register("LblTimeText", typeof(string), typeof(WpfAutomaticUpdateDlg));

        #region constructors
        /// <summary>
        /// Creates an instance of WpfAutomaticUpdateDlg
        /// </summary>
        public WpfAutomaticUpdateDlg()
        {
            InitializeComponent();
            Localize();
            DataContext = this;
            // Example: the label shows 30 at first; tick 1 shows 30 and leaves 29, tick 30 shows 1
            // and leaves 0, and tick 31 closes the window, about 31 seconds after it opened.
            RemainingSeconds = 30;
            tmrCountDown.Tick += TmrCountDownTick;
            // The timer is stopped and disposed however the window closes, including through the
            // title bar, where no button handler runs.
            Closed += (sender, e) =>
            {
                StopTimer();
                tmrCountDown.Dispose();
            };
            tmrCountDown.Start();
            LblTimeText = RemainingSeconds.ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region public methods
        #region overridden methods
        public override void Localize()
        {
            // VersionNumber is static and is read here, so it must be assigned before the instance
            // is created.
            TitleText = ResourceStrings.GetString("AUTOMATICUPDATE_DLGTITLE") + " - " + VersionNumber;
            BtnOkText = ResourceStrings.GetString("BTNOK");
            BtnCancelText = ResourceStrings.GetString("CANCELBUTTON");
            BtnSkipUpdateText = ResourceStrings.GetString("AUTOMATICUPDATE_SKIPUPDATE");
            LblExplanationText = ResourceStrings.GetString("AUTOMATICUPDATE_EXPLANATION");
            LblCountdownText = ResourceStrings.GetString("AUTOMATICUPDATE_COUNTDOWN");
        }

        #endregion overridden methods

        /// <summary>
        /// The value is shared across instances; the most recent PopupDialog call decides what
        /// every later title shows.
        /// </summary>
        private static string VersionNumber { get; set; }
        private int RemainingSeconds { get; set; }
        /// <summary>
        /// A System.Windows.Forms timer raises Tick through the message loop of the thread that
        /// created it, here the dialog's UI thread.
        /// </summary>
        private readonly DWindows.Timer tmrCountDown = new DWindows.Timer { Interval = 1000 };

        private void StopTimer()
        {
            // Exceptions are swallowed so that StopTimer can run more than once, for example from
            // a button handler and then again from the Closed handler.
            try
            {
                tmrCountDown.Stop();
                tmrCountDown.Tick -= TmrCountDownTick;
            }
            catch (Exception)
            {
            }
        }

        private void UpdateCountDown()
        {
            try
            {
                if (RemainingSeconds > 0)
                {
                    // The label is updated before the decrement, so the value shown is the count
                    // before this tick.
                    LblTime.Dispatcher.Invoke(new Action(() => LblTimeText = RemainingSeconds.ToString(CultureInfo.InvariantCulture)));
                    RemainingSeconds--;
                }
                else
                {
                    // Running out of time counts as confirming the update, the same result as
                    // pressing OK.
                    DialogResult = true;
                    StopTimer();
                    Dispatcher.Invoke(new Action(Close));
                }
            }
            catch (Exception ex)
            {
                // On an error the countdown stops but the window stays open, waiting for a button.
                LoggerService.LogError(ex);
                StopTimer();
            }
        }

        private void TmrCountDownTick(object sender, EventArgs e)
        {
            UpdateCountDown();
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            StopTimer();
            DialogResult = false;
            Close();
        }

        private void BtnOkClick(object sender, EventArgs e)
        {
            DialogResult = true;
            StopTimer();
            Close();
        }

        private void BtnSkipUpdateClick(object sender, EventArgs e)
        {
            StopTimer();
            // Skip shows the update-link message first, then returns false like Cancel.
            MessageBox.Show(ResourceStrings.GetString("AUTOMATICUPDATE_UPDATELINK"));
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Popup the Dialog.
        /// </summary>
        /// <returns>true when user confirmed, false when user doesn't confirmed, null for other button pressed.</returns>
        public static bool? PopupDialog(string version)
        {
            // The version is set on the static property before construction because Localize reads
            // it inside the constructor.
            VersionNumber = version;
            var dlg = new WpfAutomaticUpdateDlg();
            dlg.ShowDialog();

            // True after OK or after the countdown ends; false after Cancel or Skip.
            return dlg.DialogResult;
        }
        #endregion

        #region public properties
        public string TitleText { get; set; }
        public string BtnOkText { get; set; }
        public string BtnCancelText { get; set; }
        public string BtnSkipUpdateText { get; set; }
        public string LblExplanationText { get; set; }
        public string LblCountdownText { get; set; }

        public string LblTimeText
        {
            get { return GetValue(LblTimeTextProperty).ToString(); }
            set { SetValue(LblTimeTextProperty, value); }
        }
        #endregion
    }
}
