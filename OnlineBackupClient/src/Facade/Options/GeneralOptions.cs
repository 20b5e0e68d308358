/*
 * Builds the general options page and keeps its controls in step with two settings stores: the
 * client settings engine and RemoteServiceSettings. The constructor runs in a fixed order. It
 * attaches the WPF children, sets the texts, loads the stored values and only then wires the
 * change handlers, so loading never writes settings back or raises OnOptionsChanged. After that,
 * each checkbox or combo-box handler writes one value to its store and calls OnOptionsChanged. The
 * start-with-Windows option is disabled for users who are not administrators.
 */
namespace GarneVio.Client.Facade.Options
{
    using System;
    using System.Security.Principal;
    using System.Windows.Forms;
    using GarneVio.Client.Forms;
    using GarneVio.Client.Wpf.Facade.Dialogs;
    using GarneVio.Client.WpfForms.SimpleControls;
    using GarneVio.Entities.Settings;
    using GarneVio.Resources;
    using ElementHost = System.Windows.Forms.Integration.ElementHost;
    using Framework = GarneVio.KnownObjects.Framework;

    [GarneVio.Client.Options.Attributes.OptionsView("flowLayoutPanel1")]
    public partial class GeneralOptions : BaseOptionsForm
    {
        public GeneralOptions()
        {
            this.InitializeComponent();
            // The designer leaves both ElementHost children null. This attaches the
            // field-initialised WPF combo box and button, so it must follow InitializeComponent.
            this.InitWpfControls();

            // Localize runs before ApplyApplicationSettings because Localize puts the caption
            // string into lblUserName, and only the later call replaces it with the real account
            // name.
            this.Localize();
            this.ApplyApplicationSettings();
            // Subscribing after the settings are loaded matters: WinForms raises CheckedChanged
            // when Checked changes, so loading with handlers attached would call every handler and
            // OnOptionsChanged during construction.
            this.SubscribeEvents();

            this.FillLanguageSettings();
            this.SelectLanguageSettings();
            this.ScaleControls();
            
            // If there is no identity, the role check is skipped and the checkbox stays enabled.
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            if (identity != null)
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);

                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    this.chkLaunchOnStartup.Enabled = false;
                }
            }

            // The language handler is attached only after the list is filled and the stored
            // language is selected, so that initial selection cannot set LanguageChanged.
            this.cbLanguage.SelectedIndexChanged += this.CbxLanguageSelectedIndexChanged;
            // Runs last so these style fonts and colours replace the fonts set in
            // InitializeComponent.
            this.SetStyle();
        }

        protected void Localize()
        {
            this.lblLanguage.Text = ResourceStrings.GetString("LANGBOX");
            this.chkLaunchOnStartup.Text = ResourceStrings.GetString("LAUNCHONSTARTUP");
            this.chkSendBakupStatusReport.Text = ResourceStrings.GetString("SENDBAKUPSTATUSREPORT");
            this.chkSendRestoreStatusReport.Text = ResourceStrings.GetString("SENDRESTORESTATUSREPORT");
            this.chkUpdateAutomatically.Text = ResourceStrings.GetString("UPDATEAUTOMATICALLY");
            this.lblUserNameCaption.Text = ResourceStrings.GetString("LBLUSERNAME");
            this.lblUserName.Text = ResourceStrings.GetString("LBLUSERNAME");
            this.btnChangePassword.Text = ResourceStrings.GetString("CHANGEPASSWORD");
            this.lblAccountInformation.Text = ResourceStrings.GetString("SHOWACCOUNTINFORMATION");
            this.lblGeneral.Text = ResourceStrings.GetString("GENERAL_TEXT");
            this.chkShowHiddenFiles.Text = ResourceStrings.GetString("SHOW_HIDDEN_FILES_TEXT");
            this.chkMinimizeToTray.Text = ResourceStrings.GetString("MINIMIZE_TO_TRAY");
            this.chkBoxMinimizeOnStart.Text = ResourceStrings.GetString("MINIMIZE_TO_TRAY_ON_START");
            // The change-password button is shown or hidden through its host, not the WPF button
            // itself.
            this.btnChangePasswordHost.Visible = ResellerResources.Instance.ChangePassword;
        }

        /// <summary>
        /// Sets the style.
        /// </summary>
        private void SetStyle()
        {
            // Filling style
            this.lblGeneral.Font = Style.H1Font;
            this.lblGeneral.ForeColor = Style.CustomColor;
            this.lblAccountInformation.Font = Style.H1Font;
            this.lblAccountInformation.ForeColor = Style.CustomColor;

            this.lblLanguage.Font = Style.TextFont;
            this.lblLanguage.ForeColor = Style.TextColor;
            this.chkLaunchOnStartup.Font = Style.TextFont;
            this.chkLaunchOnStartup.ForeColor = Style.TextColor;
            this.chkUpdateAutomatically.Font = Style.TextFont;
            this.chkUpdateAutomatically.ForeColor = Style.TextColor;
            this.chkSendBakupStatusReport.Font = Style.TextFont;
            this.chkSendBakupStatusReport.ForeColor = Style.TextColor;
            this.chkSendRestoreStatusReport.Font = Style.TextFont;
            this.chkSendRestoreStatusReport.ForeColor = Style.TextColor;
            this.chkShowHiddenFiles.Font = Style.TextFont;
            this.chkShowHiddenFiles.ForeColor = Style.TextColor;
            this.chkMinimizeToTray.Font = Style.TextFont;
            this.chkMinimizeToTray.ForeColor = Style.TextColor;
            this.chkBoxMinimizeOnStart.Font = Style.TextFont;
            this.chkBoxMinimizeOnStart.ForeColor = Style.TextColor;

            this.lblUserNameCaption.Font = Style.TextFont;
            this.lblUserNameCaption.ForeColor = Style.TextColor;

            this.lblUserName.Font = Style.TextFont;
            this.lblUserName.ForeColor = Style.TextColor;
        }

        /// <summary>
        /// Opens the password dialog modally; ShowDialog blocks until it closes, and its result is
        /// not used here.
        /// </summary>
        private void BtnChangePasswordClick(object sender, EventArgs e)
        {
            WpfChangePasswordDlg dialog = new WpfChangePasswordDlg();
            dialog.ShowDialog();
        }

        private void CbxLanguageSelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against an empty selection, for example while the list is being cleared and
            // refilled.
            if (this.cbLanguage.SelectedItem != null)
            {
                string language = ((LanguageItem)this.cbLanguage.SelectedItem).Extension;

                // The comparison means that selecting the language already stored writes nothing
                // and raises no change.
                if (Framework.Singleton<ClientSettingsEngine>.Instance.Settings.Language != language)
                {
                    Framework.Singleton<ClientSettingsEngine>.Instance.Settings.Language = language;
                    // The flag is set only when the value really differs, unlike the other
                    // handlers, which write on every CheckedChanged.
                    Framework.Singleton<ClientSettingsEngine>.Instance.Settings.LanguageChanged = true;
                    // The language goes to both stores, while every other option here goes to only
                    // one of them.
                    RemoteServiceSettings.Settings.Language = language;
                    this.OnOptionsChanged();
                }
            }
        }

        private void CheckBoxMinimizeOnStartCheckedChanged(object sender, EventArgs e)
        {
            Framework.Singleton<ClientSettingsEngine>.Instance.Settings.MinimizeToTrayOnStart = this.chkBoxMinimizeOnStart.Checked;
            this.OnOptionsChanged();
        }

        private void FillLanguageSettings()
        {
            // Clearing first lets this run more than once (the constructor calls it directly and
            // through ApplyApplicationSettings) without duplicating entries.
            this.cbLanguage.Clear();
            // The order matters: the first entry, "EN", is the fallback SelectLanguageSettings
            // picks when the stored language matches none of these.
            this.cbLanguage.Add(new LanguageItem("EN"));
            this.cbLanguage.Add(new LanguageItem("UK"));
            this.cbLanguage.Add(new LanguageItem("NL"));
            this.cbLanguage.Add(new LanguageItem("FR"));
            this.cbLanguage.Add(new LanguageItem("ES"));
            this.cbLanguage.Add(new LanguageItem("DE"));
            this.cbLanguage.Add(new LanguageItem("IT"));
            this.cbLanguage.Add(new LanguageItem("PL"));
            this.cbLanguage.Add(new LanguageItem("DK"));
            this.cbLanguage.Add(new LanguageItem("HU"));
            this.cbLanguage.Add(new LanguageItem("PT"));
            this.cbLanguage.Add(new LanguageItem("RO"));
            this.cbLanguage.Add(new LanguageItem("RU"));
            this.cbLanguage.Add(new LanguageItem("TR"));
            this.cbLanguage.Add(new LanguageItem("JA"));
            this.cbLanguage.Add(new LanguageItem("PTBR"));
            this.cbLanguage.Add(new LanguageItem("VI"));
            this.cbLanguage.Add(new LanguageItem("NO"));
        }

        private void LaunchOnStartupCheckedChanged(object sender, EventArgs e)
        {
            Framework.Singleton<ClientSettingsEngine>.Instance.Settings.LaunchOnStartup = this.chkLaunchOnStartup.Checked;
            this.OnOptionsChanged();
        }

        private void MinimizeToTrayCheckedChanged(object sender, EventArgs e)
        {
            Framework.Singleton<ClientSettingsEngine>.Instance.Settings.MinimizeToTray = this.chkMinimizeToTray.Checked;
            this.OnOptionsChanged();
        }

        /// <summary>
        /// Needs FillLanguageSettings to have run, because the fallback reads Items[0] and would
        /// fail on an empty list.
        /// </summary>
        private void SelectLanguageSettings()
        {
            int itemsCount = this.cbLanguage.Items.Count;

            for (int i = 0; i < itemsCount; i++)
            {
                // A linear search on Extension that stops at the first match. For example, a
                // stored "DE" matches index 5 and returns.
                if (((LanguageItem)this.cbLanguage.Items[i]).Extension == Framework.Singleton<ClientSettingsEngine>.Instance.Settings.Language)
                {
                    // Selects the same item object from Items, since the combo box tracks the
                    // selection by reference.
                    this.cbLanguage.SelectedItem = this.cbLanguage.Items[i];
                    return;
                }
            }

            // if language is not set select first item
            this.cbLanguage.SelectedItem = this.cbLanguage.Items[0];
        }

        private void SendBakupStatusReportCheckedChanged(object sender, EventArgs e)
        {
            // Report and update options belong to RemoteServiceSettings, while startup,
            // hidden-file and tray options go to the client settings engine.
            RemoteServiceSettings.Settings.SendBackupStatusReport = this.chkSendBakupStatusReport.Checked;
            this.OnOptionsChanged();
        }

        private void SendRestoreStatusReportCheckedChanged(object sender, EventArgs e)
        {
            RemoteServiceSettings.Settings.SendRestoreStatusReport = this.chkSendRestoreStatusReport.Checked;
            this.OnOptionsChanged();
        }

        private void ShowHiddenFilesCheckedChanged(object sender, EventArgs e)
        {
            Framework.Singleton<ClientSettingsEngine>.Instance.Settings.ShowHiddenFiles = this.chkShowHiddenFiles.Checked;
            this.OnOptionsChanged();
        }

        /// <summary>
        /// The change-password click is wired here even when Localize has hidden its host, so the
        /// handler is attached whether or not the button can be reached.
        /// </summary>
        private void SubscribeEvents()
        {
            this.chkLaunchOnStartup.CheckedChanged += this.LaunchOnStartupCheckedChanged;
            this.chkUpdateAutomatically.CheckedChanged += this.UpdateAutomaticallyCheckedChanged;
            this.chkSendBakupStatusReport.CheckedChanged += this.SendBakupStatusReportCheckedChanged;
            this.chkSendRestoreStatusReport.CheckedChanged += this.SendRestoreStatusReportCheckedChanged;
            this.chkShowHiddenFiles.CheckedChanged += this.ShowHiddenFilesCheckedChanged;
            this.chkMinimizeToTray.CheckedChanged += this.MinimizeToTrayCheckedChanged;
            this.chkBoxMinimizeOnStart.CheckedChanged += this.CheckBoxMinimizeOnStartCheckedChanged;

            this.btnChangePassword.OnClick += this.BtnChangePasswordClick;
        }

        private void UpdateAutomaticallyCheckedChanged(object sender, EventArgs e)
        {
            RemoteServiceSettings.Settings.UpdateAutomatically = this.chkUpdateAutomatically.Checked;
            this.OnOptionsChanged();
        }

        /// <summary>
        /// This is public, so it may run again after construction. By then the handlers are
        /// attached, so any checkbox whose stored value differs from its current state fires its
        /// handler, which writes the same value back and raises OnOptionsChanged.
        /// </summary>
        public void ApplyApplicationSettings()
        {
            // This overwrites the localized caption text that Localize put into lblUserName.
            this.lblUserName.Text = RemoteServiceSettings.Settings.Account.UserName;
            this.chkSendBakupStatusReport.Checked = RemoteServiceSettings.Settings.SendBackupStatusReport;
            this.chkSendRestoreStatusReport.Checked = RemoteServiceSettings.Settings.SendRestoreStatusReport;
            this.chkUpdateAutomatically.Checked = RemoteServiceSettings.Settings.UpdateAutomatically;
            this.chkLaunchOnStartup.Checked = Framework.Singleton<ClientSettingsEngine>.Instance.Settings.LaunchOnStartup;
            this.chkShowHiddenFiles.Checked = Framework.Singleton<ClientSettingsEngine>.Instance.Settings.ShowHiddenFiles;
            this.chkMinimizeToTray.Checked = Framework.Singleton<ClientSettingsEngine>.Instance.Settings.MinimizeToTray;
            this.chkBoxMinimizeOnStart.Checked = Framework.Singleton<ClientSettingsEngine>.Instance.Settings.MinimizeToTrayOnStart;
            this.FillLanguageSettings();
            this.SelectLanguageSettings();
        }

        /// <summary>
        /// Each host takes one child. Assigning a new child replaces the earlier one.
        /// </summary>
        private void InitWpfControls()
        {
            this.cbLanguageHost.Child = this.cbLanguage;
            this.btnChangePasswordHost.Child = this.btnChangePassword;
        }
    }
}
