/*
 * Binds the service's advanced settings to a mix of WinForms and hosted WPF controls, reading
 * RemoteServiceSettings.Settings once at construction and writing back one value per user change.
 * Every handler writes straight into the shared RemoteServiceSettings.Settings object and then
 * calls OnOptionsChanged, and some also raise a matching ...Changed flag. The constructor's order
 * matters: the WPF children must be attached to the designer's hosts before they are localized or
 * filled, and the handlers wired in SubscribeEvents are attached only after the initial values are
 * loaded. The temporary folder can only be set through the Browse button, which rejects drive
 * roots and folders under the desktop.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Wpf.Facade.Options;
using GarneVio.Client.WpfForms.SimpleControls;
using GarneVio.Diagnostics;
using GarneVio.Logging;
using GarneVio.Resources;


namespace GarneVio.Client.Facade.Options
{
    /// <summary>
    ///   Displays options related with BackupService
    /// </summary>
    [GarneVio.Client.Options.Attributes.OptionsView("pnlAdvanceSettings")]
    public partial class AdvancedServiceOptions : BaseOptionsForm
    {
        #region Restrictions for temp folder enum

        /// <summary>
        ///   Temp folder restrictions
        /// </summary>
        private enum TempFolderRestriction
        {
            /// <summary>
            ///   None
            /// </summary>
            None,

            /// <summary>
            ///   Same folder
            /// </summary>
            SameFolder,

            /// <summary>
            ///   Desktop
            /// </summary>
            Desktop,

            /// <summary>
            ///   Root folder
            /// </summary>
            Root
        }

        #endregion

        #region WpfControls
        private readonly SecondaryButton btnBrowse = new SecondaryButton();
        private readonly WpfTextBox tbTempDirectory = new WpfTextBox();
        private readonly SecondaryButton btnCompressionSettings = new SecondaryButton();
        private readonly ButtonSpinner spnBandwidthUsage = new ButtonSpinner(10, 100, 10); 
        #endregion
        /// <summary>
        ///   Initializes a new instance of the <see cref = "AdvancedServiceOptions" /> class.
        /// </summary>
        public AdvancedServiceOptions()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it assigns the WPF controls as children of
            // the ElementHost instances created there.
            InitializeWpfControls();
            Localize();
            ApplyApplicationSettings();
            // Runs after ApplyApplicationSettings, so loading the saved values does not pass
            // through the handlers wired here and does not write them back or raise
            // OnOptionsChanged.
            SubscribeEvents();
            ScaleControls();
            chkDiagnostics.Checked = RemoteServiceSettings.Settings.Diagnostics;
            ApplyStyle();
        }

        /// <summary>
        /// Initialize WPF controls
        /// </summary>
        private void InitializeWpfControls()
        {
            // Each ElementHost from the designer starts with a null Child, so the hosted WPF
            // control appears only after this assignment.
            spnBandwidthUsageHost.Child = spnBandwidthUsage;

            spnBandwidthUsage.ReadOnly = true;

            btnBrowseHost.Child = btnBrowse;

            // In this class, the folder text changes only in ApplyApplicationSettings and in
            // BtnBrowseClick, after the IsTempFolderAllowed check.
            tbTempDirectory.ReadOnly = true;

            tbTempDirectoryHost.Child = tbTempDirectory;

            btnCompressionSettingsHost.Child = btnCompressionSettings;
            // This handler is wired here rather than in SubscribeEvents, so it is attached before
            // the constructor loads any settings.
            btnCompressionSettings.OnClick +=new EventHandler(BtnCompressionSettingsClick);

        }

        /// <summary>
        /// Apply style
        /// </summary>
        private void ApplyStyle()
        {
            lblAdvanced.Font = Style.H1Font;
            lblAdvanced.ForeColor = Style.CustomColor;

            lblConnectionText.Font = Style.H1Font;
            lblConnectionText.ForeColor = Style.CustomColor;

            lblCompression.Font = Style.H1Font;
            lblCompression.ForeColor = Style.CustomColor;

            lblBandwidthUsage.Font = Style.TextFont;
            lblBandwidthUsage.ForeColor = Style.TextColor;

            lblTempFolder.Font = Style.TextFont;
            lblTempFolder.ForeColor = Style.TextColor;

            chkDiagnostics.Font = Style.TextFont;
            chkDiagnostics.ForeColor = Style.TextColor;

            chkLogReports.Font = Style.TextFont;
            chkLogReports.ForeColor = Style.TextColor;

            chkUseBandwidthOnlyInWorkingHours.Font = Style.TextFont;
            chkUseBandwidthOnlyInWorkingHours.ForeColor = Style.TextColor;

            chkUsePrivileges.Font = Style.TextFont;
            chkUsePrivileges.ForeColor = Style.TextColor;

            lblCompressSettLabel.Font = Style.TextFont;
            lblCompressSettLabel.ForeColor = Style.TextColor;
        }

        #region Overridable methods

        /// <summary>
        ///   Applies settings from configuration
        /// </summary>
        public void ApplyApplicationSettings()
        {
            // Copies every stored value into its control. If this runs again after construction,
            // the handlers attached by then are raised for any value that differs from the
            // control's current one.
            chkUsePrivileges.Checked = RemoteServiceSettings.Settings.UsePrivileges;
            chkLogReports.Checked = RemoteServiceSettings.Settings.LogReports;
            chkDiagnostics.Checked = RemoteServiceSettings.Settings.Diagnostics;
            tbTempDirectory.Text = RemoteServiceSettings.Settings.TempDirectory;
            spnBandwidthUsage.Value = RemoteServiceSettings.Settings.BandwidthUsage;
            chkUseBandwidthOnlyInWorkingHours.Checked =
                RemoteServiceSettings.Settings.LimitBandwidthUsageDuringOfficeHoursOnly;
            // Ends the load by refreshing the shared ServiceManager instance.
            UpdateServiceStatus();
        }



        /// <summary>
        ///   Perform form controls renaming
        /// </summary>
        protected void Localize()
        {
            lblTempFolder.Text = ResourceStrings.GetString("LBLTEMPFOLDER");
            btnBrowse.Text = ResourceStrings.GetString("BROWSEBUTTON");
            chkLogReports.Text = ResourceStrings.GetString("LBLLOGREPORTS");
            chkUsePrivileges.Text = ResourceStrings.GetString("LBLUSEPRIVILEGES");
            chkDiagnostics.Text = ResourceStrings.GetString("LBLDIAGNOSTICS");
            lblBandwidthUsage.Text = ResourceStrings.GetString("LBLBANDWIDTHUSAGE");
            lblAdvanced.Text = ResourceStrings.GetString("ADVANCE_TAB_TEXT");
            lblConnectionText.Text = ResourceStrings.GetString("CONNECTION_TEXT");
            lblCompressSettLabel.Text = ResourceStrings.GetString("LBLCOMPRESSSETT");
            btnCompressionSettings.Text = ResourceStrings.GetString("COMPRESSION_SETTINGS");
            lblCompression.Text = ResourceStrings.GetString(Resources.Constants.Messages.COMPRESSION_TEXT);
            lblCompression.Text = ResourceStrings.GetString("COMPRESSION");

            // The office start and end hours are stored as invariant time strings and are shown in
            // the user's culture.
            string timeFrom = ConvertToCultureSpecificTime(RemoteServiceSettings.Settings.BandwidthUsageLimitationOfficeStartHour);
            string timeTo = ConvertToCultureSpecificTime(RemoteServiceSettings.Settings.BandwidthUsageLimitationOfficeEndHour);

            // timeFrom and timeTo become the first and second arguments of the localized format
            // string. Localize runs before ApplyApplicationSettings, so the label uses the hours
            // held in settings at that moment.
            chkUseBandwidthOnlyInWorkingHours.Text = string.Format(ResourceStrings.GetString("BANDWIDTH_LIMITATION_WORKING_HOURS"), timeFrom, timeTo);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Parses with the invariant culture and formats with the current one. For example, "17:00"
        /// comes back as "5:00 PM" under en-US. A null or unparseable string is returned unchanged.
        /// </summary>
        private string ConvertToCultureSpecificTime(string invariantTime)
        {
            string result = invariantTime;
            DateTime time;

            if (DateTime.TryParse(invariantTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                result = time.ToShortTimeString();
            }

            return result;
        }

        /// <summary>
        /// Open Compression settings WPF Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCompressionSettingsClick(object sender, EventArgs e)
        {
            WpfCompressionSettings compressionSettingsWindow = new WpfCompressionSettings();
            // Opens a modal window, so this page is blocked until the compression window is
            // closed.
            compressionSettingsWindow.ShowDialog();
        }

        /// <summary>
        /// Subscribes to events
        /// </summary>
        private void SubscribeEvents()
        {
            chkUsePrivileges.CheckedChanged += ChkUsePrivilegesCheckedChanged;
            spnBandwidthUsage.ValueChanged += BtnBandwidthUsageValueChanged;
            chkDiagnostics.CheckedChanged += ChkDiagnosticsCheckedChanged;
            chkLogReports.CheckedChanged += ChkLogReportsCheckedChanged;
            tbTempDirectory.TextChanged += TbTempDirectoryTextChanged;
            // The browse button is wired here, after the settings load, unlike the compression
            // button.
            btnBrowse.OnClick += BtnBrowseClick;
        }

        /// <summary>
        /// Sends analytics data about bandwidth limitations during office hours being activated or deactivated
        /// </summary>
        /// <param name="activated"></param>
        private void SendDataToDeskmetrics(bool activated)
        {
            // Creates a new logger for every toggle. Start is called before TrackEvent, and
            // SendDataAsync is not awaited, so the page does not wait for the send to finish.
            AnalyticsLogger analyticsLogger = new AnalyticsLogger();
            analyticsLogger.Start();
            analyticsLogger.TrackEvent(AnalyticsEvents.Application,
                activated ? "Activated" : "Deactivated");
            analyticsLogger.SendDataAsync();
        }

        /// <summary>
        ///   Updates service status
        /// </summary>
        private void UpdateServiceStatus()
        {
            // Also called from AdvancedServiceOptionsLayout, so the refresh repeats on every
            // layout pass of this control.
            ServiceManager.Instance.Refresh();
        }

        /// <summary>
        ///   Updates service status on layout
        /// </summary>
        /// <param name = "sender">Event sender</param>
        /// <param name = "e">Event arguments</param>
        private void AdvancedServiceOptionsLayout(object sender, LayoutEventArgs e)
        {
            UpdateServiceStatus();
        }

        /// <summary>
        ///   Performs handling of BandwidthUsage changes
        /// </summary>
        /// <param name = "newValue">New bandwidth usage value</param>
        private void BtnBandwidthUsageValueChanged(int newValue)
        {
            // The guard skips the write and the OnOptionsChanged call when the spinner reports the
            // value already held in settings.
            if (RemoteServiceSettings.Settings.BandwidthUsage != newValue)
            {
                RemoteServiceSettings.Settings.BandwidthUsage = spnBandwidthUsage.Value;
                OnOptionsChanged();
            }
        }

        /// <summary>
        ///   Browses folder
        /// </summary>
        /// <param name = "sender">Event sender</param>
        /// <param name = "e">Event agruments</param>
        private void BtnBrowseClick(object sender, EventArgs e)
        {
            string folder = Win32Helper.BrowseForFolder(ResourceStrings.GetString("SELECT_FOLDER"));

            // An empty or null result from the folder dialog ends the method with no change.
            if (string.IsNullOrEmpty(folder)) return;

            if (!Directory.Exists(folder)) return;

            // Only None is accepted. SameFolder reaches the else branch and matches neither
            // warning, so choosing the folder already shown is ignored without a message.
            TempFolderRestriction restriction = IsTempFolderAllowed(folder);
            if (restriction == TempFolderRestriction.None)
            {
                // The TempDirectoryChanged flag is set before the text changes, and only for a
                // folder that passed every check.
                RemoteServiceSettings.Settings.TempDirectoryChanged = true;
                tbTempDirectory.Text = folder;
                OnOptionsChanged();
            }
            else
            {
                if (restriction == TempFolderRestriction.Root)
                {
                    MessageDialogs.ShowWarningMessage(ResourceStrings.GetString("SELECT_FOLDER_NOROOT"));
                }

                if (restriction == TempFolderRestriction.Desktop)
                {
                    MessageDialogs.ShowWarningMessage(ResourceStrings.GetString("DESKTOP_CANNOT_BE_TEMP"));
                }
            }
        }

        /// <summary>
        ///   Performs handling of diagnostics changes
        /// </summary>
        /// <param name = "sender">Event sender</param>
        /// <param name = "e">Event argument</param>
        private void ChkDiagnosticsCheckedChanged(object sender, EventArgs e)
        {
            // Diagnostics and LogReports each set a matching ...Changed flag. UsePrivileges and
            // the bandwidth settings set no such flag.
            RemoteServiceSettings.Settings.Diagnostics = chkDiagnostics.Checked;
            RemoteServiceSettings.Settings.DiagnosticsChanged = true;
            OnOptionsChanged();
        }

        /// <summary>
        ///   Performs handling of LogReports changes
        /// </summary>
        /// <param name = "sender">Event sender</param>
        /// <param name = "e">Event argument</param>
        private void ChkLogReportsCheckedChanged(object sender, EventArgs e)
        {
            RemoteServiceSettings.Settings.LogReports = chkLogReports.Checked;
            RemoteServiceSettings.Settings.LogReportsChanged = true;
            OnOptionsChanged();
        }

        /// <summary>
        /// Perform handling of LimitBandwidthUsageDuringOfficeHoursOnly changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChkUseBandwidthOnlyInWorkingHoursCheckedChanged(object sender, EventArgs e)
        {
            // Analytics are sent on every toggle, in both directions, and before the new value is
            // stored.
            SendDataToDeskmetrics(chkUseBandwidthOnlyInWorkingHours.Checked);
            RemoteServiceSettings.Settings.LimitBandwidthUsageDuringOfficeHoursOnly =
                chkUseBandwidthOnlyInWorkingHours.Checked;
            OnOptionsChanged();
        }

        /// <summary>
        ///   Performs handling of UsePrivileges changes
        /// </summary>
        /// <param name = "sender">Event sender</param>
        /// <param name = "e">Event argument</param>
        private void ChkUsePrivilegesCheckedChanged(object sender, EventArgs e)
        {
            // Only CheckState.Checked counts as true, so an indeterminate state is stored as
            // false.
            RemoteServiceSettings.Settings.UsePrivileges = chkUsePrivileges.CheckState == CheckState.Checked;
            OnOptionsChanged();
        }

        /// <summary>
        ///   Checks if temp folder is allowed
        /// </summary>
        /// <param name = "folder">Folder to check</param>
        private TempFolderRestriction IsTempFolderAllowed(string folder)
        {
            // The checks run in order and do not return early, so a later match overwrites an
            // earlier one. The precedence is Desktop, then Root, then SameFolder.
            TempFolderRestriction restriction = TempFolderRestriction.None;

            // This comparison is exact and case-sensitive, unlike the desktop check below.
            if (tbTempDirectory.Text == folder)
            {
                restriction = TempFolderRestriction.SameFolder;
            }

            // GetDirectoryRoot(@"C:\Data") gives @"C:\", so only a path that is itself a drive
            // root, such as @"C:\", is marked Root.
            if (folder == Directory.GetDirectoryRoot(folder))
            {
                restriction = TempFolderRestriction.Root;
            }

            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // An IndexOf result of 0 means the folder path starts with the desktop path, ignoring
            // case. The desktop itself and any folder under it are both marked Desktop.
            if (folder.ToUpper().IndexOf(desktop.ToUpper(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                restriction = TempFolderRestriction.Desktop;
            }

            return restriction;
        }

        /// <summary>
        ///   Performs handling of the TempDirectory changes
        /// </summary>
        /// <param name = "sender">Event sender</param>
        /// <param name = "e">Event argument</param>
        private void TbTempDirectoryTextChanged(object sender, EventArgs e)
        {
            // Every text change is copied into settings and reported through OnOptionsChanged. No
            // further validation is done here, since the checks happen in BtnBrowseClick.
            RemoteServiceSettings.Settings.TempDirectory = tbTempDirectory.Text;
            OnOptionsChanged();
        }

        #endregion
    }
}
