/*
 * Lets the user switch whole-store and per-folder mail backup on or off, and lets the per-folder
 * backup run against a named machine instead of the local one. Every choice is written straight
 * into the shared RemoteServiceSettings.Settings object, and OnOptionsChanged is raised when a
 * value really changes. At load, registry probes decide whether the mail options can be used at
 * all. CheckMapiConfiguration is the single gate for per-folder backup: it runs the wrapper's
 * prerequisite checks, registers the remote machine, and on failure unchecks boxes and fills the
 * info box. EnableRemoteFolderControls recomputes the dependent enable states after each change.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;

using Diag = GarneVio.Diagnostics;
using Ent = GarneVio.Entities;
using Serv = GarneVio.RemoteServices;
using SysCore = GarneVio.Client.Shared.SystemCore;
using Com = GarneVio.Client.Shared;
using GarneVio.Diagnostics.Interfaces;
using System.Windows.Controls;

using MapiWrapper = MAPIPlugin.Wrapper.Mapi33Wrapper;
using GarneVio.Entities.Settings;
using GarneVio.Client.Explorer;
using GarneVio.Client.Facade.Options;

using GarneVio.Resources;


namespace GarneVio.Client.Facade.Options
{
    public partial class ExchangeSettings : BaseOptionsForm
    {
        /// <summary>
        /// WPF controls placed inside the designer's ElementHost containers; they are created at
        /// field initialization, so they exist when the constructor assigns them as children and
        /// when Localize sets the button text.
        /// </summary>
        private WpfForms.SimpleControls.SecondaryButton btnTestConnection = new WpfForms.SimpleControls.SecondaryButton();
        private WpfForms.SimpleControls.WpfTextBox tbRemoteExchangeServer = new WpfForms.SimpleControls.WpfTextBox();

        /// <summary>
        /// Order matters: InitializeComponent creates the hosts, and the children are attached
        /// before Localize and SetStyle. The checkbox handlers are already wired by the designer,
        /// so the Checked assignments in ApplyApplicationSettings fire them, but each handler
        /// compares against the stored setting and does nothing when the values already match.
        /// </summary>
        public ExchangeSettings()
        {
            InitializeComponent();

            btnTestConnectionHost.Child = this.btnTestConnection;
            tbRemoteExchangeServerHost.Child = this.tbRemoteExchangeServer;
            Localize();
            ApplyApplicationSettings();
            SetStyle();

            // The WPF handlers are attached only after settings are applied, so loading the server
            // name from settings does not run RemoteExchangeServerTextChanged.
            btnTestConnection.OnClick += TestConnectionClick;
            tbRemoteExchangeServer.TextChanged += RemoteExchangeServerTextChanged;
        }

        /// <summary>
        /// Replaces the designer's fixed fonts and colors with the shared Style values: headings
        /// get H1Font and the checkboxes get TextFont.
        /// </summary>
        private void SetStyle()
        {
            lblExchangeServer.Font = Style.H1Font;
            lblExchangeServer.ForeColor = Style.CustomColor;
            lblFolderLevel.Font = Style.H1Font;
            lblFolderLevel.ForeColor = Style.CustomColor;
            chkActivateExchange.Font = Style.TextFont;
            chkActivateExchange.ForeColor = Style.TextColor;
            chkActivateMapiBackup.Font = Style.TextFont;
            chkActivateMapiBackup.ForeColor = Style.TextColor;
            chkPluginExchangeAutoFinalize.Font = Style.TextFont;
            chkPluginExchangeAutoFinalize.ForeColor = Style.TextColor;
            chkRemoteMapi.Font = Style.TextFont;
            chkRemoteMapi.ForeColor = Style.TextColor;
        }

        /// <summary>
        /// Apply settings from active RemoteConfiguration
        /// </summary>
        public void ApplyApplicationSettings()
        {
            bool mapiKeyFound;
            // Mail options count as available if any of three version keys exists under HKLM.
            using (RegistryKey mapiKey2013 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ExchangeServer\\v15"))
            using (RegistryKey mapiKey2010 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ExchangeServer\\v14"))
            // The third key is only probed when the OS is neither of the two versions named in the
            // enum; on those two it stays null and cannot enable the options.
            using (RegistryKey mapiKey2007 = (!SysCore.Win32.Win32Helper.GetOSVersion().Equals(SysCore.Enums.OSVersion.Win2008)
                                        && !SysCore.Win32.Win32Helper.GetOSVersion().Equals(SysCore.Enums.OSVersion.Win2008R2)) ? 
                                      Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Exchange\\v8.0") : null)
            {
                mapiKeyFound = mapiKey2007 != null || mapiKey2010 != null || mapiKey2013 != null;
            }

            if (mapiKeyFound)
            {
                chkActivateExchange.Checked = RemoteServiceSettings.Settings.ActivateExchange;
                chkActivateMapiBackup.Checked = RemoteServiceSettings.Settings.ActivateMAPI;
                chkRemoteMapi.Checked = RemoteServiceSettings.Settings.RemoteMAPI;
                // EnableRemoteFolderControls at the end recomputes this enable state, adding the
                // condition that the folder-level box is also enabled.
                chkRemoteMapi.Enabled = chkActivateMapiBackup.Checked;
                tbRemoteExchangeServer.Text = RemoteServiceSettings.Settings.RemoteExchangeServer;
                // Auto-finalize is always unchecked and disabled here, whatever the stored setting
                // holds.
                chkPluginExchangeAutoFinalize.Checked = false;
                chkPluginExchangeAutoFinalize.Enabled = false;
                if (chkActivateMapiBackup.Checked)
                {
                    // Re-runs the prerequisite check at load. A failure can uncheck the
                    // folder-level box and show the info box before the page is displayed.
                    CheckMapiConfiguration(chkRemoteMapi.Checked, tbRemoteExchangeServer.Text);
                }
                else
                {
                    grpInfoBox.Visible = false;
                }
            }
            else
            {
                // No version key found, so both mail options are cleared and locked. The remote
                // box is only cleared here off-domain, but the final EnableRemoteFolderControls
                // call disables it in every case, because the folder-level box is now disabled.
                chkActivateExchange.Checked = false;
                chkActivateExchange.Enabled = false;
                chkPluginExchangeAutoFinalize.Enabled = false;
                chkPluginExchangeAutoFinalize.Checked = false;
                chkActivateMapiBackup.Checked = false;
                chkActivateMapiBackup.Enabled = false;
                grpInfoBox.Visible = false;
                if (!SysCore.Win32.Win32Helper.IsInDomain())
                {
                    chkRemoteMapi.Enabled = false;
                    chkRemoteMapi.Checked = false;
                    tbRemoteExchangeServer.IsEnabled = chkRemoteMapi.Enabled;
                }
            }
            EnableRemoteFolderControls();
        }

        /// <summary>
        /// Enable chain: the folder-level box, enabled and checked, enables the remote box; the
        /// remote box, enabled and checked, enables the text box and the test button. For example,
        /// folder-level checked with remote unchecked leaves the text box and button disabled.
        /// </summary>
        private void EnableRemoteFolderControls()
        {
            chkRemoteMapi.Enabled = chkActivateMapiBackup.Enabled
                                    && chkActivateMapiBackup.Checked;
            btnTestConnection.IsEnabled = chkRemoteMapi.Enabled && chkRemoteMapi.Checked;
            tbRemoteExchangeServer.IsEnabled = chkRemoteMapi.Enabled && chkRemoteMapi.Checked;
        }

        /// <summary>
        /// Writes back only on a real change, which makes the load-time Checked assignment a no-op.
        /// The tip appears only when the option is turned on.
        /// </summary>
        private void ActivateExchangeCheckedChanged(object sender,
                                                    EventArgs e)
        {
            Ent.Settings.ServiceSettings serviceSettings = RemoteServiceSettings.Settings;
            if (serviceSettings.ActivateExchange != chkActivateExchange.Checked)
            {
                serviceSettings.ActivateExchange = chkActivateExchange.Checked;
                serviceSettings.ExchangeSettingsChanged = true;
                if (chkActivateExchange.Checked)
                {
                    SysCore.MessageDialogs.ShowWarningMessage(ResourceStrings.GetString("EXCH_MESSAGE_BOX_TIP"));
                }
                OnOptionsChanged();
            }
        }

        /// <summary>
        /// Because of short-circuiting, the check runs only when the box differs from the stored
        /// value. When the box is unchecked, CheckMapiConfiguration itself clears ActivateMAPI and
        /// returns false, and the captured unchecked state still lets the flag and the event below run.
        /// </summary>
        private void ActivateMapiBackupCheckCheckedChanged(object sender,
                                                           EventArgs e)
        {
            Ent.Settings.ServiceSettings serviceSettings = RemoteServiceSettings.Settings;
            bool mapiBackupChecked = chkActivateMapiBackup.Checked;
            if (serviceSettings.ActivateMAPI != chkActivateMapiBackup.Checked
                && (CheckMapiConfiguration(chkRemoteMapi.Checked, tbRemoteExchangeServer.Text) || !mapiBackupChecked))
            {
                serviceSettings.ActivateMAPI = chkActivateMapiBackup.Checked;
                serviceSettings.MAPISettingsChanged = true;
                OnOptionsChanged();
            }
            EnableRemoteFolderControls();
        }

        private void ActiveExchangeServerFolderLevelClick(object sender,
                                                        EventArgs e)
        {
            OnOptionsChanged();
        }

        /// <summary>
        /// Returns true only when the folder-level box is checked, neither wrapper check throws,
        /// and, for remote, registering the machine succeeds. Besides returning a result, it writes
        /// ActivateMAPI and the remote settings and changes checkbox and info-box state.
        /// </summary>
        private bool CheckMapiConfiguration(bool remote,
                                            string exchangeServer)
        {
            Ent.Settings.ServiceSettings serviceSettings = RemoteServiceSettings.Settings;
            bool configurationSucceeded = false;
            if (chkActivateMapiBackup.Checked)
            {
                string message = string.Empty;
                try
                {
                    // The wrapper takes the stored admin account and batch size. Its checks report
                    // failure by throwing, and the using block disposes it either way.
                    using (MapiWrapper mapiWrapper = new MapiWrapper(RemoteServiceSettings.Settings.Exchange2007AdminAccount,
                                                                     RemoteServiceSettings.Settings.FolderLevelMailBatchSize))
                    {
                        // CompatibilityTest
                        mapiWrapper.CheckFor64Bits();
                        mapiWrapper.CheckPrerequisites(remote, exchangeServer);
                    }
                }
                catch (MAPIPlugin.Helpers.MapiException ex)
                {
                    // Example: a CustomMessage of "A" and a Message of "B" give "A - B"; an empty
                    // CustomMessage gives just "B".
                    if (ex.CustomMessage.Length > 0)
                    {
                        message = ex.CustomMessage + " - ";
                    }
                    message += ex.Message;
                    // The logged text is prefixed with the current thread's name and the exception
                    // kind.
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error,
                                                                new object[] { }, System.Threading.Thread.CurrentThread.Name + " - MapiException: " + message);
                }
                catch (MAPIPlugin.Helpers.MapiConfigurationException ex)
                {
                    if (ex.CustomMessage.Length > 0)
                    {
                        message = ex.CustomMessage + " - ";
                    }
                    message += ex.Message;
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error,
                                                                new object[] { }, System.Threading.Thread.CurrentThread.Name + " - MapiConfigurationException: " + message);
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error,
                                                                new object[] { }, System.Threading.Thread.CurrentThread.Name + " - Exception: " + message);
                }

                // A non-empty message means one of the catches ran.
                if (message.Length > 0)
                {
                    // Unchecking the folder-level box here re-enters
                    // ActivateMapiBackupCheckCheckedChanged, whose nested check hides the info
                    // box. The lines below then show it again, so they must stay after these
                    // assignments.
                    if (chkRemoteMapi.Checked)
                    {
                        chkActivateMapiBackup.Checked = false;
                        chkRemoteMapi.Checked = false;
                        chkRemoteMapi.Enabled = false;
                        tbRemoteExchangeServer.IsEnabled = false;
                        btnTestConnection.IsEnabled = false;
                    }

                    // The error text goes into the label inside the info box.
                    grpInfoBox.Text = ResourceStrings.GetString("INFORMATION");
                    lblMapiComment.Text = message;
                    grpInfoBox.Visible = true;
                    return false;
                }
                else
                {
                    serviceSettings.ActivateMAPI = true;
                    // The remote settings are stored before registration is tried. If registration
                    // fails, only ActivateMAPI and the controls are rolled back.
                    if (remote)
                    {
                        serviceSettings.RemoteMAPI = chkRemoteMapi.Checked;
                        serviceSettings.RemoteExchangeServer = this.tbRemoteExchangeServer.Text;

                      
                        try
                        {

                            RegistrationWizardModel registrationModel= new RegistrationWizardModel();
                            // Registers the machine name exactly as typed, which
                            // RemoteExchangeServerTextChanged has already upper-cased and trimmed.
                            registrationModel.AddComputer(this.tbRemoteExchangeServer.Text);
                        }
                        catch (Exception ex)
                        {
                            // This failure text replaces the info box caption, not lblMapiComment.
                            grpInfoBox.Text = "Failed to register computer: " + ex.Message;
                            grpInfoBox.Visible = true;
                            serviceSettings.ActivateMAPI = false;
                            chkActivateMapiBackup.Checked = false;
                            chkRemoteMapi.Checked = false;
                            chkRemoteMapi.Enabled = false;
                            tbRemoteExchangeServer.IsEnabled = false;
                            return false;   
                        }
                       

                    }
                    grpInfoBox.Visible = false;
                    return true;
                }
            }
            else
            {
                // Box unchecked: MAPI is cleared, and the method falls through to return false.
                serviceSettings.ActivateMAPI = false;
                grpInfoBox.Visible = false;
            }
            return configurationSucceeded;
        }

        private void ExchangeSettingsClick(object sender,
                                           EventArgs e)
        {
            OnOptionsChanged();
        }

        /// <summary>
        /// Overwrites the designer's placeholder texts with resource strings, including the WPF
        /// button's caption.
        /// </summary>
        private void Localize()
        {
            chkPluginExchangeAutoFinalize.Text = ResourceStrings.GetString("EXCH_AUTOCOMPLETE_OPTION");
            chkActivateExchange.Text = ResourceStrings.GetString("ACTIVATEEXCHANGE");
            chkActivateMapiBackup.Text = ResourceStrings.GetString("ACTIVATE_MAPI_BACKUP");
            grpInfoBox.Text = ResourceStrings.GetString("INFORMATION");

            lblExchangeServer.Text = ResourceStrings.GetString("MAILSTORE_TEXT");
            lblFolderLevel.Text = ResourceStrings.GetString("FOLDER_LEVEL");
            chkRemoteMapi.Text = ResourceStrings.GetString("REMOTE_MAPI_BACKUP");
            this.btnTestConnection.Text = ResourceStrings.GetString("VERIFY_CONNECTION_EXCHANGE");
        }

        private void PluginExchangeAutoFinalizeCheckedChanged(object sender,
                                                              EventArgs e)
        {
            Ent.Settings.ServiceSettings serviceSettings = RemoteServiceSettings.Settings;
            // Any mismatch forces the stored value to false, whichever way the box moved.
            if (serviceSettings.PluginExchangeAutoFinalize != chkPluginExchangeAutoFinalize.Checked)
            {
                serviceSettings.PluginExchangeAutoFinalize = false;
            }
        }

        private void PluginExchangeAutoFinalizeClick(object sender,
                                                     EventArgs e)
        {
            OnOptionsChanged();
        }

        private void RemoteExchangeServerTextChanged(object sender,
                                                     EventArgs e)
        {
            // The button state is computed from the text before trimming, so a name made only of
            // spaces still enables it.
            btnTestConnection.IsEnabled = tbRemoteExchangeServer.Text
                                          != string.Empty;
            // Normalizes the name; for example, " srv1 " becomes "SRV1". The caret is then moved
            // to the end, and the normalized value is saved immediately.
            tbRemoteExchangeServer.Text = tbRemoteExchangeServer.Text.ToUpper().Trim();
            tbRemoteExchangeServer.CaretIndex = int.MaxValue;
            RemoteServiceSettings.Settings.RemoteExchangeServer = tbRemoteExchangeServer.Text;
        }

        private void RemoteMapiCheckCheckedChanged(object sender,
                                                   EventArgs e)
        {
            // The change flag is set on every toggle, even when the stored value already matches,
            // while OnOptionsChanged only fires on a real difference.
            RemoteServiceSettings.Settings.MAPISettingsChanged = true;
            Ent.Settings.ServiceSettings serviceSettings = RemoteServiceSettings.Settings;
            if (serviceSettings.RemoteMAPI != chkRemoteMapi.Checked)
            {
                serviceSettings.RemoteMAPI = chkRemoteMapi.Checked;
                serviceSettings.MAPISettingsChanged = true;
                OnOptionsChanged();
            }
            EnableRemoteFolderControls();
        }

        /// <summary>
        /// On success, this stores all four MAPI values and raises the change. On failure, the
        /// check has already updated the info box, and only a generic failure message is shown.
        /// </summary>
        private void TestConnectionClick(object sender,
                                         EventArgs e)
        {
            Ent.Settings.ServiceSettings serviceSettings = RemoteServiceSettings.Settings;
            if (CheckMapiConfiguration(chkRemoteMapi.Checked,
                                       tbRemoteExchangeServer.Text))
            {
                serviceSettings.MAPISettingsChanged = true;
                serviceSettings.ActivateMAPI = true;
                serviceSettings.RemoteMAPI = chkRemoteMapi.Checked;
                serviceSettings.RemoteExchangeServer = tbRemoteExchangeServer.Text;
                OnOptionsChanged();

                MessageBox.Show(ResourceStrings.GetString("EXH_VERIFY_CONNECTION_SUCCESS"),
                                ResellerResources.Instance.Title,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
            }
            else
            {
                MessageBox.Show(ResourceStrings.GetString("EXH_VERIFY_CONNECTION_FAILED"),
                                ResellerResources.Instance.Title,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Hand,
                                MessageBoxDefaultButton.Button1);
            }
        }

    }
}
