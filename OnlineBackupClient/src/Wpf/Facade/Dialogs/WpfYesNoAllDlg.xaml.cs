using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using GarneVio.Business.Common;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Client.WpfForms.Style;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Resources;
using Timer = System.Windows.Forms.Timer;

namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for WpfYesNoAllDlg.xaml
    /// </summary>
    public sealed partial class WpfYesNoAllDlg : BaseWindow
    {
        #region Fields (7) 

        public static readonly DependencyProperty LblRemainingSecondsTextProperty = DependencyProperty.Register("LblRemainingSecondsText", typeof(string), typeof(WpfYesNoAllDlg));

        private readonly Timer remainingTimer = new Timer { Interval = 1000 };
        /// <summary>
        /// state
        /// </summary>
        private OverwriteState stateValue;

        #endregion Fields 

        #region Properties (9) 

        private int RemainingSeconds { get; set; }

        public string LblRemainingSecondsText
        {
            get { return (string)GetValue(LblRemainingSecondsTextProperty); }
            set { SetValue(LblRemainingSecondsTextProperty, value); }
        }



        public string ChkApplyToAllText { get; set; }

        public string BtnOverwriteText { get; set; }

        public string BtnRenameText { get; set; }

        public string BtnSkipText { get; set; }

        /// <summary>
        /// Gets or sets the Title text.
        /// </summary>
        /// <value>The Title text.</value>
        public string TitleText { get; set; }

        /// <summary>
        /// Gets or sets the query.
        /// </summary>
        /// <value>The query.</value>
        public TextBlock Query
        {
            get { return LblQuery; }
        }

        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="WpfYesNoAllDlg"/> class.
        /// </summary>
        public WpfYesNoAllDlg()
        {
            InitializeComponent();
            Localize();
            DataContext = this;
        }

        #endregion Constructors 

        #region Methods (12) 

        // Public Methods (3) 

        /// <summary>
        /// Localizes the controls and other GUI elements to the current culture.
        /// </summary>
        public override void Localize()
        {
            ChkApplyToAllText = ResourceStrings.GetString("APPLYTOALL");
            BtnOverwriteText = ResourceStrings.GetString("OVERWRITE");
            BtnRenameText = ResourceStrings.GetString("RENAME");
            BtnSkipText = ResourceStrings.GetString("SKIP");
        }

        /// <summary>
        /// ans query (with Wait).
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="query">The query.</param>
        /// <returns>result</returns>
        public void DoQueryStatus(ref OverwriteState state, string query, string caption)
        {
            stateValue = state;
            TitleText = caption;
            Query.Text = query;
            Tag = 0;
            UpdateView();
            Topmost = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeTimer();
            ShowDialog();
            state = stateValue;
        }

        /// <summary>
        /// Inits the timer.
        /// </summary>
        private void InitializeTimer()
        {
            RemainingSeconds = SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.ServiceTimeOut / 10000;

            remainingTimer.Tick += TimerTick;
            remainingTimer.Start();

            LblRemainingSecondsText = string.Format("{0} ({1})", BtnRenameText, RemainingSeconds.ToString(CultureInfo.InvariantCulture));
            RemainingSeconds -= 1;
        }

        /// <summary>
        /// Each second, decrement the remaining seconds variable.
        /// When it's zero, stop the timer and close the window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                LblRemainingSecondsText = string.Format("{0} ({1})", BtnRenameText, RemainingSeconds.ToString(CultureInfo.InvariantCulture));

                if (RemainingSeconds > 0)
                {
                    RemainingSeconds -= 1;
                    return;
                }

                StopTimer();
                Dispatcher.Invoke(new Action(Close));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        private void StopTimer()
        {
            try
            {
                remainingTimer.Stop();
                remainingTimer.Tick -= TimerTick;
            }
            catch
            {
            }
        }

        /// <summary>
        /// A helper method to query a status, which in turn creates a new window and runs it in a modal way
        /// i.e it will arrest the current thread until the user closes the created window,interacts with the intended message
        /// Example usage would be
        /// GarneVio.Client.Wpf.Facade.Dialogs.WpfYesNoAllDlg.QueryStatus(ref status, " ", ResourceStrings.GetString("OVERWRITE"));
        /// </summary>
        /// <param name="status">A reference object of OverwriteStatus to be manipulated by the user</param>
        /// <param name="query">The query message to be displayed to the user</param>
        /// <param name="caption"></param>
        public static void QueryStatus(ref OverwriteState status, string query, string caption)
        {
            //Instantiate the YesNoAllDlg
            var dialog = new WpfYesNoAllDlg();
            dialog.DoQueryStatus(ref status, query, caption);
        }
        // Private Methods (9) 

        /// <summary>
        /// Does the close.
        /// </summary>
        private void DoClose()
        {
            StopTimer();

            // Set apply to all value
            stateValue.ApplyToAll = (ChkApplyToAll.IsChecked.HasValue && ChkApplyToAll.IsChecked.Value);

            // Set dialog result
            DialogResult = true;
        }

        /// <summary>
        /// Updates View Controls from State instance
        /// </summary>
        private void UpdateView()
        {
            //Update Check Box to Apply to all
            ChkApplyToAll.IsChecked = stateValue.ApplyToAll;

            //Set the focus according to the state
            switch (stateValue.Status)
            {
                case OverwriteStatus.Rename://according to current status to set focus
                    BtnRename.Focus();
                    break;
                case OverwriteStatus.Skip:
                    BtnSkip.Focus();
                    break;
                default:
                    BtnOverwrite.Focus();
                    break;
            }
            ChangeButtonStyles();
        }

        /// <summary>
        /// Changes the button styles.
        /// </summary>
        private void ChangeButtonStyles()
        {
            var whiteStyle = ColorHelper.GetStyle("ButtonStyleWhite") as Style;
            var customColorStyle = ColorHelper.GetStyle("CustomColorButton") as Style;

            if (whiteStyle == null || customColorStyle == null)
            {
                return;
            }

            BtnRename.Style = BtnRename.IsFocused ? customColorStyle : whiteStyle;
            BtnSkip.Style = BtnSkip.IsFocused ? customColorStyle : whiteStyle;
            BtnOverwrite.Style = BtnOverwrite.IsFocused ? customColorStyle : whiteStyle;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <param name="buttonName">Name of the button.</param>
        /// <returns></returns>
        private string GetStatus(string buttonName)
        {
            if (buttonName.StartsWith("Btn"))
            {
                buttonName = buttonName.Replace("Btn", string.Empty);
            }

            return buttonName;
        }

        // Event handling 

        /// <summary>
        /// Handles the Click event of the BtnOverwrite control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnOverwriteClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;

            if (button == null)
            {
                return;
            }

            string buttonName = GetStatus(button.Name);

            stateValue.Status = (OverwriteStatus)Enum.Parse(typeof(OverwriteStatus), buttonName, true);

            DoClose();
        }

        #endregion Methods 
    }
}
