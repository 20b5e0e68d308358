/*
 * Presents the SQL Server part of the backup options. It merges the instances saved in
 * RemoteServiceSettings with those listed in the local registry, shows them in a checked list, and
 * edits each instance's selection, credentials and integrated-security flag. The shared state is
 * sqlServers, which is also the list's DataSource. The handlers change its objects, set
 * SQLSettingsChanged only when a stored value really changes, and then call OnOptionsChanged,
 * which writes the list back into the settings as an array. A one-item list acts as a check-all
 * box and is kept in step with the per-instance checks.
 */
namespace GarneVio.Client.Facade.Options
{
    using GarneVio.Client.WpfForms.SimpleControls;
    using GarneVio.Entities.Settings;
    using GarneVio.KnownObjects;
    using GarneVio.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using sysForms = System.Windows.Forms;

    public class SqlServerSettings : BaseOptionsForm
    {
        /// <summary>
        /// Text of the single check-all item; Localize replaces this default.
        /// </summary>
        private string checkAllString = "All";
        private IContainer components;
        /// <summary>
        /// Working list of instances, bound to lstSqlServer, so index i in this list is item i in
        /// that control; GetServers rebuilds it on every load.
        /// </summary>
        private List<GarneVio.Entities.Settings.SqlServerSettings> sqlServers;
        private sysForms.Panel pnlMain;
        private sysForms.Label lblSqlServer;
        private sysForms.CheckBox chkActivateSqlServer;
        private sysForms.Panel pnlOptionsBox;
        private sysForms.Label lblPassword;
        private sysForms.Integration.ElementHost tbSqlPasswordHost;
        private sysForms.Integration.ElementHost tbSqlUserHost;
        private sysForms.CheckBox chkUseIntegratedSecurity;
        private sysForms.Label lblUser;
        private sysForms.Panel pnlAvailableServers;
        private sysForms.TableLayoutPanel tableLayoutPanelAvailableServers;
        private sysForms.Label lblSqlServerLocations;
        private sysForms.CheckedListBox lstSqlServer;
        private sysForms.Label lblNoServerSelected;
        private sysForms.CheckedListBox lstCheckAll;
        private SqlVerifiedConnectionMessage sqlVerifiedConnectionMessage;
        private sysForms.Integration.ElementHost btnTestConnectionHost;
        private sysForms.Label lblOptionsBox;
        /// <summary>
        /// These WPF controls are created with the form so the constructor can place them in their
        /// ElementHost containers once InitializeComponent has made the hosts.
        /// </summary>
        private SecondaryButton btnTestConnection = new SecondaryButton();
        private WpfTextBox tbSqlUser = new WpfTextBox();
        private WpfPasswordTextBox tbSqlPassword = new WpfPasswordTextBox();

        public SqlServerSettings()
        {
            this.InitializeComponent();
            this.btnTestConnectionHost.Child = this.btnTestConnection;
            this.tbSqlUserHost.Child = this.tbSqlUser;
            this.tbSqlUser.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.tbSqlPasswordHost.Child = this.tbSqlPassword;
            this.tbSqlPassword.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Localize runs before ApplyApplicationSettings so the check-all item gets the
            // localized text. The WPF handlers are attached only afterwards, so the initial load
            // does not run them.
            this.Localize();
            this.ApplyApplicationSettings();
            this.btnTestConnection.OnClick += new EventHandler(this.TestConnectionClick);
            this.tbSqlUser.TextChanged += new EventHandler(this.SqlUserTextChanged);
            this.tbSqlPassword.TextChanged += new EventHandler(this.SqlPasswordTextChanged);
            // SetStyle runs last so the shared style fonts and colors replace those set in
            // InitializeComponent.
            this.SetStyle();
        }

        private void SetStyle()
        {
            this.chkActivateSqlServer.Font = GarneVio.Client.Facade.Style.TextFont;
            this.chkActivateSqlServer.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lblOptionsBox.Font = GarneVio.Client.Facade.Style.H1Font;
            this.lblOptionsBox.ForeColor = GarneVio.Client.Facade.Style.CustomColor;
            this.chkUseIntegratedSecurity.Font = GarneVio.Client.Facade.Style.TextFont;
            this.chkUseIntegratedSecurity.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lblUser.Font = GarneVio.Client.Facade.Style.TextFont;
            this.lblUser.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lblPassword.Font = GarneVio.Client.Facade.Style.TextFont;
            this.lblPassword.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lblNoServerSelected.Font = GarneVio.Client.Facade.Style.TextFont;
            this.lblNoServerSelected.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lstCheckAll.Font = GarneVio.Client.Facade.Style.TextFont;
            this.lstCheckAll.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lblSqlServer.Font = GarneVio.Client.Facade.Style.H1Font;
            this.lblSqlServer.ForeColor = GarneVio.Client.Facade.Style.CustomColor;
            this.sqlVerifiedConnectionMessage.Font = GarneVio.Client.Facade.Style.TextFont;
            this.sqlVerifiedConnectionMessage.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lblSqlServerLocations.Font = GarneVio.Client.Facade.Style.TextFont;
            this.lblSqlServerLocations.ForeColor = GarneVio.Client.Facade.Style.TextColor;
            this.lstSqlServer.Font = GarneVio.Client.Facade.Style.TextFont;
            this.lstSqlServer.ForeColor = GarneVio.Client.Facade.Style.TextColor;
        }
        /// <summary>
        /// Instance behind the selected list row, or null when no row is selected. The credential
        /// and integrated-security handlers read it without a null check, so they rely on a row
        /// being selected.
        /// </summary>
        private GarneVio.Entities.Settings.SqlServerSettings CurrentServer
        {
            get
            {
                return (this.lstSqlServer.SelectedItem as GarneVio.Entities.Settings.SqlServerSettings);
            }
        }
        /// <summary>
        /// Looks up a registry instance name among the saved entries, ignoring case. The name is
        /// joined to the machine name with Path.Combine, so on host HOST the instance sqlexpress
        /// becomes HOST\SQLEXPRESS, which must equal a saved SqlServer after upper-casing. Returns
        /// null when nothing matches.
        /// </summary>
        private static GarneVio.Entities.Settings.SqlServerSettings FindSqlInstanceInServiceSettings(List<GarneVio.Entities.Settings.SqlServerSettings> sqlServers, string sqlInstanceName)
        {
            sqlInstanceName = Path.Combine(Environment.MachineName.ToUpper(), sqlInstanceName.ToUpper());
            GarneVio.Entities.Settings.SqlServerSettings settings = sqlServers.Find(server => server.SqlServer.ToUpper().Equals(sqlInstanceName));
            // The instance named MSSQLSERVER may be saved as the bare machine name, so when the
            // full name is not found this tries a saved entry equal to Environment.MachineName.
            if ((settings == null) && sqlInstanceName.EndsWith("MSSQLSERVER"))
            {
                settings = sqlServers.Find(server => server.SqlServer.ToUpper().Equals(Environment.MachineName));
            }
            return settings;
        }
        /// <summary>
        /// Reloads the page from the settings. It rebuilds the check-all item, clears the
        /// selection, rebuilds the instance list through GetServers and sets the enabled state of
        /// the controls from the activation flag.
        /// </summary>
        public void ApplyApplicationSettings()
        {
            this.pnlOptionsBox.Visible = false;
            // The check-all list must hold exactly one item before GetServers runs, because
            // SetCheckedListBoxCheckAllStatus always addresses index 0.
            this.lstCheckAll.Items.Clear();
            this.lstCheckAll.Items.Add(this.checkAllString);
            this.lstSqlServer.SelectedIndex = -1;
            this.GetServers();
            // If this changes the box, ActivateSqlServerCheckedChanged runs. The new value then
            // equals the stored flag, so that handler does not set SQLSettingsChanged.
            this.chkActivateSqlServer.Checked = RemoteServiceSettings.Settings.ActivateSQLServer;
            this.chkUseIntegratedSecurity.Enabled = this.chkActivateSqlServer.Checked;
            this.tbSqlUserHost.Enabled = this.chkActivateSqlServer.Checked;
            this.tbSqlPasswordHost.Enabled = this.chkActivateSqlServer.Checked;
            this.btnTestConnection.Enabled = this.chkActivateSqlServer.Checked;
            this.pnlAvailableServers.Enabled = this.chkActivateSqlServer.Checked;
            this.lblNoServerSelected.Enabled = this.chkActivateSqlServer.Checked && (this.sqlServers.Count > 0);
            // These two lines run after the activation lines above, so the user and password hosts
            // are enabled only when backup is active and integrated security is off.
            this.tbSqlUserHost.Enabled = this.chkActivateSqlServer.Checked && !this.chkUseIntegratedSecurity.Checked;
            this.tbSqlPasswordHost.Enabled = this.chkActivateSqlServer.Checked && !this.chkUseIntegratedSecurity.Checked;
        }

        /// <summary>
        /// Stores the activation flag and marks the SQL settings changed only when the flag differs
        /// from the stored value. It then enables or disables the instance controls; with no
        /// instances, those controls are left as they are.
        /// </summary>
        private void ActivateSqlServerCheckedChanged(object sender, EventArgs e)
        {
            if (RemoteServiceSettings.Settings.ActivateSQLServer != this.chkActivateSqlServer.Checked)
            {
                RemoteServiceSettings.Settings.ActivateSQLServer = this.chkActivateSqlServer.Checked;
                RemoteServiceSettings.Settings.SQLSettingsChanged = true;
            }
            if (this.sqlServers.Count > 0)
            {
                this.pnlAvailableServers.Enabled = this.chkActivateSqlServer.Checked;
                this.lstSqlServer.Enabled = this.chkActivateSqlServer.Checked;
                this.lblNoServerSelected.Enabled = this.chkActivateSqlServer.Checked;
                this.chkUseIntegratedSecurity.Enabled = this.chkActivateSqlServer.Checked;
                this.tbSqlUserHost.Enabled = this.chkActivateSqlServer.Checked;
                this.tbSqlPasswordHost.Enabled = this.chkActivateSqlServer.Checked;
                this.btnTestConnection.Enabled = this.chkActivateSqlServer.Checked;
                // Hides any earlier connection-test result, which no longer matches the new state.
                this.sqlVerifiedConnectionMessage.Visible = false;
                // With backup active, the user and password fields are open only without
                // integrated security; with backup off they stay disabled from the lines above.
                if (this.chkUseIntegratedSecurity.Checked && this.chkActivateSqlServer.Checked)
                {
                    this.tbSqlUserHost.Enabled = false;
                    this.tbSqlPasswordHost.Enabled = false;
                }
                else if (!this.chkUseIntegratedSecurity.Checked && this.chkActivateSqlServer.Checked)
                {
                    this.tbSqlUserHost.Enabled = true;
                    this.tbSqlPasswordHost.Enabled = true;
                }
            }
            this.OnOptionsChanged();
        }

        private void ActivateSqlServerClick(object sender, EventArgs e)
        {
            this.OnOptionsChanged();
        }

        /// <summary>
        /// Applies the check-all box's new state to every instance row and to every IsChecked flag;
        /// an Indeterminate state counts as not checked for the flags.
        /// </summary>
        private void CheckedListBoxCheckAllItemCheck(object sender, sysForms.ItemCheckEventArgs e)
        {
            // Acts only while the check-all list has a selected item;
            // CheckedListBoxSqlServerMouseClick clears that selection when an instance row is
            // clicked.
            if ((sender is sysForms.CheckedListBox) && ((sysForms.CheckedListBox)sender).SelectedItem != null)
            {
                for (int i = 0; i < this.lstSqlServer.Items.Count; i++)
                {
                    // Each call raises CheckedListBoxSqlServerItemCheck, which acts only if an
                    // instance row is selected; the loop below sets every flag in any case.
                    this.lstSqlServer.SetItemCheckState(i, e.NewValue);
                }
                foreach (GarneVio.Entities.Settings.SqlServerSettings settings in this.sqlServers)
                {
                    settings.IsChecked = e.NewValue == sysForms.CheckState.Checked;
                }
                RemoteServiceSettings.Settings.SQLSettingsChanged = true;
                this.OnOptionsChanged();
            }
        }

        /// <summary>
        /// Clicking the check-all item clears the instance selection, which hides the connection
        /// settings through CheckedListBoxSqlServerSelectedIndexChanged.
        /// </summary>
        private void CheckedListBoxCheckAllMouseClick(object sender, sysForms.MouseEventArgs e)
        {
            if (this.lstCheckAll.SelectedIndex != -1)
            {
                this.lstSqlServer.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Copies one row's new check state into the selected instance. It acts only when the list
        /// has a selected row, so the SetItemChecked loop in GetServers, which runs with the
        /// selection cleared, does not count as a user change.
        /// </summary>
        private void CheckedListBoxSqlServerItemCheck(object sender, sysForms.ItemCheckEventArgs e)
        {
            if ((sender is sysForms.CheckedListBox) && ((sysForms.CheckedListBox)sender).SelectedItem != null)
            {
                // ItemCheck reports the state before it is applied, so e.NewValue is used rather
                // than the row's current check.
                if (this.CurrentServer != null)
                {
                    this.CurrentServer.IsChecked = e.NewValue == sysForms.CheckState.Checked;
                }
                RemoteServiceSettings.Settings.SQLSettingsChanged = true;
                this.OnOptionsChanged();
                // Refreshes the check-all box after the flag is stored, since it reads IsChecked
                // from the items.
                this.SetCheckedListBoxCheckAllStatus();
            }
        }

        /// <summary>
        /// Clicking an instance row clears the check-all selection, so the check-all handler stops
        /// acting on that list's state changes.
        /// </summary>
        private void CheckedListBoxSqlServerMouseClick(object sender, sysForms.MouseEventArgs e)
        {
            if (this.lstSqlServer.SelectedIndex != -1)
            {
                this.lstCheckAll.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Fills the connection settings from the selected instance, or shows the no-selection hint
        /// when nothing is selected; any earlier test result is hidden first.
        /// </summary>
        private void CheckedListBoxSqlServerSelectedIndexChanged(object sender, EventArgs e)
        {
            this.sqlVerifiedConnectionMessage.Visible = false;
            if (this.lstSqlServer.SelectedIndex != -1)
            {
                this.pnlOptionsBox.Visible = true;
                // Setting the integrated-security box can raise
                // UseIntegratedSecurityCheckedChanged before the text boxes are filled from this
                // instance.
                this.chkUseIntegratedSecurity.Checked = this.CurrentServer.UseIntegratedSecurity;
                this.tbSqlUser.Text = this.CurrentServer.SqlUser;
                this.tbSqlPassword.Password = this.CurrentServer.SqlPassword;
                this.lblNoServerSelected.Visible = false;
                // The heading is rebuilt from the CONNECTION_SETTINGS format and ServerName only
                // when it does not already contain the instance's SqlServer text.
                if (!this.lblOptionsBox.Text.Contains(this.CurrentServer.SqlServer))
                {
                    this.lblOptionsBox.Text = string.Format(ResourceStrings.GetString("CONNECTION_SETTINGS"), this.CurrentServer.ServerName);
                }
            }
            else
            {
                this.pnlOptionsBox.Visible = false;
                this.lblNoServerSelected.Visible = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rebuilds sqlServers from the saved entries plus the instances in the local registry,
        /// stores it back, binds it to the list and restores each row's check. Both registry keys
        /// are read; an instance listed under both is added once, because the second lookup finds
        /// the entry made by the first.
        /// </summary>
        public void GetServers()
        {
            this.sqlServers = new List<GarneVio.Entities.Settings.SqlServerSettings>();
            if (RemoteServiceSettings.Settings.SqlServers != null)
            {
                this.sqlServers.AddRange(RemoteServiceSettings.Settings.SqlServers);
            }
            // A missing key, or a key without an InstalledInstances string array, is skipped.
            List<string> registryKeyPaths = new List<string> { @"SOFTWARE\Microsoft\Microsoft SQL Server", @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server" };
            foreach (string keyPath in registryKeyPaths)
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath);
                if (key != null)
                {
                    string[] instanceNames = (string[])key.GetValue("InstalledInstances");
                    if ((instanceNames != null) && (instanceNames.Length > 0))
                    {
                        foreach (string instanceName in instanceNames)
                        {
                            GarneVio.Entities.Settings.SqlServerSettings settings = FindSqlInstanceInServiceSettings(this.sqlServers, instanceName);
                            // An unknown instance gets a new entry named machine\instance. A saved
                            // entry marked WindowsCluster that is found locally becomes LocalNode,
                            // so the RemoveAll below keeps it.
                            if (settings == null)
                            {
                                string sqlServerName = Path.Combine(Environment.MachineName, instanceName);
                                this.sqlServers.Add(new GarneVio.Entities.Settings.SqlServerSettings(sqlServerName));
                            }
                            else if (settings.Type == GarneVio.Entities.Settings.SqlServerType.WindowsCluster)
                            {
                                settings.Type = GarneVio.Entities.Settings.SqlServerType.LocalNode;
                            }
                        }
                    }
                    key.Close();
                }
            }
            // Saved cluster entries that were not found in the registry are dropped here.
            this.sqlServers.RemoveAll(sqlServer => sqlServer.Type == GarneVio.Entities.Settings.SqlServerType.WindowsCluster);
            // The settings are overwritten only when at least one instance remains, so an empty
            // result leaves the stored array untouched.
            if (this.sqlServers.Count != 0)
            {
                RemoteServiceSettings.Settings.SqlServers = this.sqlServers.ToArray();
            }
            this.lstSqlServer.DataSource = this.sqlServers;
            this.lstSqlServer.DisplayMember = "ServerName";
            if (this.lstSqlServer.SelectedIndex == -1)
            {
                this.lblNoServerSelected.Visible = true;
                this.pnlOptionsBox.Visible = true;
            }
            if (this.sqlServers.Count == 0)
            {
                this.tableLayoutPanelAvailableServers.Enabled = false;
                this.lblNoServerSelected.Enabled = false;
                this.pnlOptionsBox.Visible = false;
            }
            // Null user names and passwords become empty strings, so the text boxes and the
            // text-change comparisons work with text rather than null.
            this.sqlServers.ForEach(delegate(GarneVio.Entities.Settings.SqlServerSettings sqServer)
            {
                sqServer.SqlUser = sqServer.SqlUser ?? string.Empty;
                sqServer.SqlPassword = sqServer.SqlPassword ?? string.Empty;
            });
            // The selection is cleared before the checks are restored, so
            // CheckedListBoxSqlServerItemCheck ignores the SetItemChecked calls. The loop relies
            // on item i being sqlServers[i].
            this.lstSqlServer.SelectedIndex = -1;
            for (int i = 0; i < this.sqlServers.Count; i++)
            {
                this.lstSqlServer.SetItemChecked(i, this.sqlServers[i].IsChecked);
            }
            this.SetCheckedListBoxCheckAllStatus();
        }

        private void Localize()
        {
            this.lblOptionsBox.Text = ResourceStrings.GetString("CONNECTION_SETTINGS");
            this.chkUseIntegratedSecurity.Text = ResourceStrings.GetString("INTEGRATEDSECURITY");
            this.chkActivateSqlServer.Text = ResourceStrings.GetString("ACTIVATESQLSERVER");
            this.lblUser.Text = ResourceStrings.GetString("DBUSER");
            this.lblPassword.Text = ResourceStrings.GetString("DBPASSWORD");
            this.lblSqlServer.Text = ResourceStrings.GetString("SQLSETTINGS_TAB_TEXT");
            // The format argument is a newline, so the hint text breaks into two lines at its
            // placeholder.
            this.lblNoServerSelected.Text = string.Format(ResourceStrings.GetString("SQL_NO_SERVER_SELECTED"), "\n");
            this.lblSqlServerLocations.Text = ResourceStrings.GetString("SQL_SERVER_LOCATIONS");
            this.btnTestConnection.Text = ResourceStrings.GetString("SQL_VERIFY_CONNECTION");
            this.checkAllString = ResourceStrings.GetString("SQL_CHECKEDLISTBOX_CHECK_ALL");
        }

        /// <summary>
        /// After the base notification, writes a new array of the current instances into the
        /// settings. The array holds the same objects as sqlServers, so edits made through the list
        /// show up in the settings.
        /// </summary>
        protected override void OnOptionsChanged()
        {
            base.OnOptionsChanged();
            RemoteServiceSettings.Settings.SqlServers = this.sqlServers.ToArray();
        }

        /// <summary>
        /// Sets the check-all box from the instance flags: all checked gives Checked, a mix gives
        /// Indeterminate, and none or an empty list gives Unchecked. With three instances of which
        /// two are checked, both flags end true and the box becomes Indeterminate.
        /// </summary>
        private void SetCheckedListBoxCheckAllStatus()
        {
            bool anyChecked = false;
            bool anyUnchecked = false;
            foreach (GarneVio.Entities.Settings.SqlServerSettings server in this.lstSqlServer.Items)
            {
                if (server.IsChecked)
                {
                    anyChecked = true;
                }
                else
                {
                    anyUnchecked = true;
                }
            }
            if (anyChecked)
            {
                this.lstCheckAll.SetItemCheckState(0, sysForms.CheckState.Checked);
                if (anyUnchecked)
                {
                    this.lstCheckAll.SetItemCheckState(0, sysForms.CheckState.Indeterminate);
                }
            }
            else
            {
                this.lstCheckAll.SetItemCheckState(0, sysForms.CheckState.Unchecked);
            }
        }

        /// <summary>
        /// Stores a changed password for the selected instance; the comparison keeps a repeated
        /// event with an equal value from marking the settings changed.
        /// </summary>
        private void SqlPasswordTextChanged(object sender, EventArgs e)
        {
            if (this.CurrentServer.SqlPassword != this.tbSqlPassword.Password)
            {
                this.CurrentServer.SqlPassword = this.tbSqlPassword.Password;
                RemoteServiceSettings.Settings.SQLSettingsChanged = true;
                this.OnOptionsChanged();
            }
        }

        /// <summary>
        /// Same pattern as the password handler, for the user name.
        /// </summary>
        private void SqlUserTextChanged(object sender, EventArgs e)
        {
            if (this.CurrentServer.SqlUser != this.tbSqlUser.Text)
            {
                this.CurrentServer.SqlUser = this.tbSqlUser.Text;
                RemoteServiceSettings.Settings.SQLSettingsChanged = true;
                this.OnOptionsChanged();
            }
        }

        /// <summary>
        /// Tests the typed user and password and the integrated-security box against the selected
        /// instance's Hostname, not the stored values, and shows the result as Successful or
        /// Failed.
        /// </summary>
        private void TestConnectionClick(object sender, EventArgs e)
        {
            GarneVio.Plugins.SQLServer.SQLServerBackend backend = new GarneVio.Plugins.SQLServer.SQLServerBackend();
            this.sqlVerifiedConnectionMessage.MessageType = backend.TestConnection(this.CurrentServer.Hostname, this.tbSqlUser.Text, this.tbSqlPassword.Password, this.chkUseIntegratedSecurity.Checked) ? SqlVerifiedConnectionMessageTypeEnum.Successful : SqlVerifiedConnectionMessageTypeEnum.Failed;
            this.sqlVerifiedConnectionMessage.Visible = true;
        }

        /// <summary>
        /// Stores a changed integrated-security flag and marks the settings changed. When the box
        /// is checked, the user and password boxes are emptied; they are then enabled only when the
        /// stored flag is off.
        /// </summary>
        private void UseIntegratedSecurityCheckedChanged(object sender, EventArgs e)
        {
            if (this.CurrentServer.UseIntegratedSecurity != this.chkUseIntegratedSecurity.Checked)
            {
                this.CurrentServer.UseIntegratedSecurity = this.chkUseIntegratedSecurity.Checked;
                RemoteServiceSettings.Settings.SQLSettingsChanged = true;
                this.OnOptionsChanged();
            }
            if (this.chkUseIntegratedSecurity.Checked)
            {
                this.tbSqlUser.Text = string.Empty;
                this.tbSqlPassword.Password = string.Empty;
            }
            this.tbSqlUserHost.Enabled = !this.CurrentServer.UseIntegratedSecurity;
            this.tbSqlPasswordHost.Enabled = !this.CurrentServer.UseIntegratedSecurity;
        }

        /// <summary>
        /// Copies the box state into the selected instance on click without setting
        /// SQLSettingsChanged; the CheckedChanged handler, raised before Click, has already set it
        /// when the value differed.
        /// </summary>
        private void UseIntegratedSecurityClick(object sender, EventArgs e)
        {
            this.CurrentServer.UseIntegratedSecurity = this.chkUseIntegratedSecurity.Checked;
            this.OnOptionsChanged();
        }

        /// <summary>
        /// Builds the designer layout. The instance list sits on the left in a three-row table
        /// under its caption and the check-all row, and the connection settings panel is on the
        /// right. The ElementHost children stay null here and are set by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMain = new sysForms.Panel();
            this.lblNoServerSelected = new sysForms.Label();
            this.pnlAvailableServers = new sysForms.Panel();
            this.tableLayoutPanelAvailableServers = new sysForms.TableLayoutPanel();
            this.lstSqlServer = new sysForms.CheckedListBox();
            this.lblSqlServerLocations = new sysForms.Label();
            this.lstCheckAll = new sysForms.CheckedListBox();
            this.lblSqlServer = new sysForms.Label();
            this.chkActivateSqlServer = new sysForms.CheckBox();
            this.pnlOptionsBox = new sysForms.Panel();
            this.lblOptionsBox = new sysForms.Label();
            this.btnTestConnectionHost = new sysForms.Integration.ElementHost();
            this.lblPassword = new sysForms.Label();
            this.sqlVerifiedConnectionMessage = new SqlVerifiedConnectionMessage();
            this.tbSqlPasswordHost = new sysForms.Integration.ElementHost();
            this.tbSqlUserHost = new sysForms.Integration.ElementHost();
            this.chkUseIntegratedSecurity = new sysForms.CheckBox();
            this.lblUser = new sysForms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlAvailableServers.SuspendLayout();
            this.tableLayoutPanelAvailableServers.SuspendLayout();
            this.pnlOptionsBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.Controls.Add(this.lblNoServerSelected);
            this.pnlMain.Controls.Add(this.pnlAvailableServers);
            this.pnlMain.Controls.Add(this.lblSqlServer);
            this.pnlMain.Controls.Add(this.chkActivateSqlServer);
            this.pnlMain.Controls.Add(this.pnlOptionsBox);
            this.pnlMain.Dock = sysForms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(537, 451);
            this.pnlMain.TabIndex = 5;
            // 
            // lblNoServerSelected
            // 
            this.lblNoServerSelected.AutoSize = true;
            this.lblNoServerSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblNoServerSelected.Location = new System.Drawing.Point(274, 173);
            this.lblNoServerSelected.Name = "lblNoServerSelected";
            this.lblNoServerSelected.Size = new System.Drawing.Size(116, 26);
            this.lblNoServerSelected.TabIndex = 41;
            this.lblNoServerSelected.Text = "Select a SQL instance \nin the list on the left ";
            this.lblNoServerSelected.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlAvailableServers
            // 
            this.pnlAvailableServers.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlAvailableServers.BorderStyle = sysForms.BorderStyle.FixedSingle;
            this.pnlAvailableServers.Controls.Add(this.tableLayoutPanelAvailableServers);
            this.pnlAvailableServers.Location = new System.Drawing.Point(11, 75);
            this.pnlAvailableServers.Name = "pnlAvailableServers";
            this.pnlAvailableServers.Size = new System.Drawing.Size(155, 274);
            this.pnlAvailableServers.TabIndex = 40;
            // 
            // tableLayoutPanelAvailableServers
            // 
            this.tableLayoutPanelAvailableServers.ColumnCount = 1;
            this.tableLayoutPanelAvailableServers.ColumnStyles.Add(new sysForms.ColumnStyle(sysForms.SizeType.Percent, 100F));
            this.tableLayoutPanelAvailableServers.Controls.Add(this.lstSqlServer, 0, 2);
            this.tableLayoutPanelAvailableServers.Controls.Add(this.lblSqlServerLocations, 0, 0);
            this.tableLayoutPanelAvailableServers.Controls.Add(this.lstCheckAll, 0, 1);
            this.tableLayoutPanelAvailableServers.Dock = sysForms.DockStyle.Fill;
            this.tableLayoutPanelAvailableServers.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelAvailableServers.Margin = new sysForms.Padding(0);
            this.tableLayoutPanelAvailableServers.Name = "tableLayoutPanelAvailableServers";
            this.tableLayoutPanelAvailableServers.RowCount = 3;
            this.tableLayoutPanelAvailableServers.RowStyles.Add(new sysForms.RowStyle(sysForms.SizeType.Absolute, 30F));
            this.tableLayoutPanelAvailableServers.RowStyles.Add(new sysForms.RowStyle(sysForms.SizeType.Absolute, 20F));
            this.tableLayoutPanelAvailableServers.RowStyles.Add(new sysForms.RowStyle());
            this.tableLayoutPanelAvailableServers.Size = new System.Drawing.Size(153, 272);
            this.tableLayoutPanelAvailableServers.TabIndex = 0;
            // 
            // lstSqlServer
            // 
            this.lstSqlServer.BorderStyle = sysForms.BorderStyle.None;
            this.lstSqlServer.Dock = sysForms.DockStyle.Fill;
            this.lstSqlServer.FormattingEnabled = true;
            this.lstSqlServer.Location = new System.Drawing.Point(0, 50);
            this.lstSqlServer.Margin = new sysForms.Padding(0);
            this.lstSqlServer.Name = "lstSqlServer";
            this.lstSqlServer.Size = new System.Drawing.Size(153, 222);
            this.lstSqlServer.TabIndex = 42;
            this.lstSqlServer.ItemCheck += new sysForms.ItemCheckEventHandler(this.CheckedListBoxSqlServerItemCheck);
            this.lstSqlServer.MouseClick += new sysForms.MouseEventHandler(this.CheckedListBoxSqlServerMouseClick);
            this.lstSqlServer.SelectedIndexChanged += new EventHandler(this.CheckedListBoxSqlServerSelectedIndexChanged);
            // 
            // lblSqlServerLocations
            // 
            this.lblSqlServerLocations.Dock = sysForms.DockStyle.Fill;
            this.lblSqlServerLocations.Location = new System.Drawing.Point(3, 0);
            this.lblSqlServerLocations.Name = "lblSqlServerLocations";
            this.lblSqlServerLocations.Size = new System.Drawing.Size(147, 30);
            this.lblSqlServerLocations.TabIndex = 40;
            this.lblSqlServerLocations.Text = "SQL Server locations";
            this.lblSqlServerLocations.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lstCheckAll
            // 
            this.lstCheckAll.BorderStyle = sysForms.BorderStyle.None;
            this.lstCheckAll.Dock = sysForms.DockStyle.Fill;
            this.lstCheckAll.FormattingEnabled = true;
            this.lstCheckAll.Location = new System.Drawing.Point(0, 30);
            this.lstCheckAll.Margin = new sysForms.Padding(0);
            this.lstCheckAll.Name = "lstCheckAll";
            this.lstCheckAll.Size = new System.Drawing.Size(153, 20);
            this.lstCheckAll.TabIndex = 43;
            this.lstCheckAll.ItemCheck += new sysForms.ItemCheckEventHandler(this.CheckedListBoxCheckAllItemCheck);
            this.lstCheckAll.MouseClick += new sysForms.MouseEventHandler(this.CheckedListBoxCheckAllMouseClick);
            // 
            // lblSqlServer
            // 
            this.lblSqlServer.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblSqlServer.Location = new System.Drawing.Point(5, 15);
            this.lblSqlServer.Name = "lblSqlServer";
            this.lblSqlServer.Size = new System.Drawing.Size(120, 25);
            this.lblSqlServer.TabIndex = 33;
            this.lblSqlServer.Text = "SQL Server";
            // 
            // chkActivateSqlServer
            // 
            this.chkActivateSqlServer.FlatStyle = sysForms.FlatStyle.Flat;
            this.chkActivateSqlServer.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.chkActivateSqlServer.ImeMode = sysForms.ImeMode.NoControl;
            this.chkActivateSqlServer.Location = new System.Drawing.Point(11, 45);
            this.chkActivateSqlServer.Name = "chkActivateSqlServer";
            this.chkActivateSqlServer.Size = new System.Drawing.Size(304, 20);
            this.chkActivateSqlServer.TabIndex = 1;
            this.chkActivateSqlServer.Text = "Activate SQL Server Backup";
            this.chkActivateSqlServer.CheckedChanged += new EventHandler(this.ActivateSqlServerCheckedChanged);
            this.chkActivateSqlServer.Click += new EventHandler(this.ActivateSqlServerClick);
            // 
            // pnlOptionsBox
            // 
            this.pnlOptionsBox.Controls.Add(this.lblOptionsBox);
            this.pnlOptionsBox.Controls.Add(this.btnTestConnectionHost);
            this.pnlOptionsBox.Controls.Add(this.lblPassword);
            this.pnlOptionsBox.Controls.Add(this.sqlVerifiedConnectionMessage);
            this.pnlOptionsBox.Controls.Add(this.tbSqlPasswordHost);
            this.pnlOptionsBox.Controls.Add(this.tbSqlUserHost);
            this.pnlOptionsBox.Controls.Add(this.chkUseIntegratedSecurity);
            this.pnlOptionsBox.Controls.Add(this.lblUser);
            this.pnlOptionsBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(163)));
            this.pnlOptionsBox.Location = new System.Drawing.Point(177, 62);
            this.pnlOptionsBox.Name = "pnlOptionsBox";
            this.pnlOptionsBox.Size = new System.Drawing.Size(359, 300);
            this.pnlOptionsBox.TabIndex = 27;
            this.pnlOptionsBox.Text = "Connection Settings";
            // 
            // lblOptionsBox
            // 
            this.lblOptionsBox.AutoSize = true;
            this.lblOptionsBox.Location = new System.Drawing.Point(4, 7);
            this.lblOptionsBox.Name = "lblOptionsBox";
            this.lblOptionsBox.Size = new System.Drawing.Size(38, 13);
            this.lblOptionsBox.TabIndex = 40;
            this.lblOptionsBox.Text = "label1";
            // 
            // btnTestConnectionHost
            // 
            this.btnTestConnectionHost.Location = new System.Drawing.Point(8, 146);
            this.btnTestConnectionHost.Name = "btnTestConnectionHost";
            this.btnTestConnectionHost.Size = new System.Drawing.Size(175, 30);
            this.btnTestConnectionHost.TabIndex = 39;
            this.btnTestConnectionHost.Text = "elementHost1";
            this.btnTestConnectionHost.Child = null;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblPassword.Location = new System.Drawing.Point(13, 95);
            this.lblPassword.MaximumSize = new System.Drawing.Size(162, 0);
            this.lblPassword.MinimumSize = new System.Drawing.Size(162, 30);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(162, 30);
            this.lblPassword.TabIndex = 34;
            this.lblPassword.Text = "Database password:Database password:q";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sqlVerifiedConnectionMessage
            // 
            this.sqlVerifiedConnectionMessage.AutoSize = true;
            this.sqlVerifiedConnectionMessage.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.sqlVerifiedConnectionMessage.Location = new System.Drawing.Point(8, 188);
            this.sqlVerifiedConnectionMessage.Margin = new sysForms.Padding(0);
            this.sqlVerifiedConnectionMessage.MaximumSize = new System.Drawing.Size(349, 0);
            this.sqlVerifiedConnectionMessage.MessageType = SqlVerifiedConnectionMessageTypeEnum.Successful;
            this.sqlVerifiedConnectionMessage.Name = "sqlVerifiedConnectionMessage";
            this.sqlVerifiedConnectionMessage.Padding = new sysForms.Padding(2);
            this.sqlVerifiedConnectionMessage.Size = new System.Drawing.Size(349, 30);
            this.sqlVerifiedConnectionMessage.TabIndex = 38;
            this.sqlVerifiedConnectionMessage.Visible = false;
            // 
            // tbSqlPasswordHost
            // 
            this.tbSqlPasswordHost.Location = new System.Drawing.Point(187, 95);
            this.tbSqlPasswordHost.Name = "tbSqlPasswordHost";
            this.tbSqlPasswordHost.Size = new System.Drawing.Size(170, 30);
            this.tbSqlPasswordHost.TabIndex = 5;
            this.tbSqlPasswordHost.TextChanged += new EventHandler(this.SqlPasswordTextChanged);
            this.tbSqlPasswordHost.Child = null;
            // 
            // tbSqlUserHost
            // 
            this.tbSqlUserHost.Location = new System.Drawing.Point(187, 61);
            this.tbSqlUserHost.Name = "tbSqlUserHost";
            this.tbSqlUserHost.Size = new System.Drawing.Size(170, 30);
            this.tbSqlUserHost.TabIndex = 4;
            this.tbSqlUserHost.TextChanged += new EventHandler(this.SqlUserTextChanged);
            this.tbSqlUserHost.Child = null;
            // 
            // chkUseIntegratedSecurity
            // 
            this.chkUseIntegratedSecurity.AutoSize = true;
            this.chkUseIntegratedSecurity.FlatStyle = sysForms.FlatStyle.Flat;
            this.chkUseIntegratedSecurity.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.chkUseIntegratedSecurity.ImeMode = sysForms.ImeMode.NoControl;
            this.chkUseIntegratedSecurity.Location = new System.Drawing.Point(8, 33);
            this.chkUseIntegratedSecurity.Name = "chkUseIntegratedSecurity";
            this.chkUseIntegratedSecurity.Size = new System.Drawing.Size(142, 17);
            this.chkUseIntegratedSecurity.TabIndex = 3;
            this.chkUseIntegratedSecurity.Text = "Use Integrated Security";
            this.chkUseIntegratedSecurity.CheckedChanged += new EventHandler(this.UseIntegratedSecurityCheckedChanged);
            this.chkUseIntegratedSecurity.Click += new EventHandler(this.UseIntegratedSecurityClick);
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblUser.Location = new System.Drawing.Point(13, 60);
            this.lblUser.MaximumSize = new System.Drawing.Size(162, 0);
            this.lblUser.MinimumSize = new System.Drawing.Size(162, 30);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(162, 30);
            this.lblUser.TabIndex = 31;
            this.lblUser.Text = "Database user:";
            this.lblUser.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SqlServerSettings
            // 
            this.Controls.Add(this.pnlMain);
            this.Name = "SqlServerSettings";
            this.Size = new System.Drawing.Size(537, 451);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlAvailableServers.ResumeLayout(false);
            this.tableLayoutPanelAvailableServers.ResumeLayout(false);
            this.pnlOptionsBox.ResumeLayout(false);
            this.pnlOptionsBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
