/*
 * Holds the advanced tab's bindable state. Two dependency properties, the truncate-logs flag and
 * the full-backup type, are read and written by the control when it loads and saves a task. Plain
 * string properties hold the localized labels. The strings raise no change notification, so they
 * are filled once in the constructor, before the control sets this object as its DataContext.
 */
using System.Windows;
using GarneVio.DomainObjects;
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Backup
{
    public class AdvancedTabUserControlViewModel : DependencyObject
    {
        public bool TruncatedLogsChecked
        {
            get { return (bool)GetValue(TruncatedLogsCheckedDependencyProperty); }
            set { SetValue(TruncatedLogsCheckedDependencyProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the value is false until the control sets it.
        /// </summary>
        public static readonly DependencyProperty TruncatedLogsCheckedDependencyProperty =
            DependencyProperty.Register("TruncatedLogsChecked", typeof(bool), typeof(AdvancedTabUserControlViewModel));
        
        public ForceFullBackupType ForceFullBackupType
        {
            get { return (ForceFullBackupType)GetValue(ForceFullBackupTypeDependencyProperty); }
            set { SetValue(ForceFullBackupTypeDependencyProperty, value); }
        }

        /// <summary>
        /// No metadata is given, so until the control loads a task the value is the enum's default.
        /// </summary>
        public static readonly DependencyProperty ForceFullBackupTypeDependencyProperty =
            DependencyProperty.Register("ForceFullBackupType", typeof(ForceFullBackupType), typeof(AdvancedTabUserControlViewModel));
        /// <summary>
        /// Label properties are plain get/set without change notification; values changed after
        /// binding will not reach the view.
        /// </summary>
        public string OnlyTheFollowingExtentionsAreAllowed { get; set; }
        public string ContinueIfPreScriptFails { get; set; }
        public string PreScript { get; set; }
        public string PostScript { get; set; }
        public string PreScriptButtonText { get; set; }
        public string PostScriptButtonText { get; set; }
        public string EnableVolumeShawodCopy { get; set; }
        public string ForceFullBackupAlways { get; set; }
        public string ForceFullBackupAuto { get; set; }
        public string ForceFullBackupNever { get; set; }
        public string TrancateLogs { get; set; }
        
        public string AdvancedTabCaption { get; set; }
        public string Script { get; set; }
        public string CreateFullBackupOfMsExchangeStore { get; set; }
        public string CreateFullBackupOfMsSqlDatabase { get; set; }
        public string VolumeShadowCopy { get; set; }

        public AdvancedTabUserControlViewModel()
        {
            Localize();
        }

        /// <summary>
        /// Looks up every label by resource key; some keys differ from the property names, such as
        /// TrancateLogs reading EXCH_COPYMODE_OPTION.
        /// </summary>
        private void Localize()
        {
            AdvancedTabCaption = ResourceStrings.GetString("ADVANCED_TAB_TEXT");
            string sAllowedFilesWarning = ResourceStrings.GetString("ALLOWED_FILES_WARNING");

            // Inserts the allowed script extensions, joined with a comma and space, into the
            // warning format; for example, extensions .bat and .cmd give ".bat, .cmd".
            OnlyTheFollowingExtentionsAreAllowed = string.Format(sAllowedFilesWarning, string.Join(", ", RemoteServiceSettings.Settings.AllowedScriptExtensions));
            ContinueIfPreScriptFails = ResourceStrings.GetString("CHK_CONTINUE_EXECUTING");
            PreScript = ResourceStrings.GetString("LBLPRESCRIPT_TITLE");
            PostScript = ResourceStrings.GetString("LBLPOSTSCRIPT_TITLE");
            // Both browse buttons share the same resource text.
            PreScriptButtonText = ResourceStrings.GetString("BROWSEBUTTON");
            PostScriptButtonText = ResourceStrings.GetString("BROWSEBUTTON");
            EnableVolumeShawodCopy = ResourceStrings.GetString("VSS_ENABLED_OPTION");
            ForceFullBackupAlways = ResourceStrings.GetString("FORCE_FULL_BACKUP_ALWAYS");
            ForceFullBackupAuto = ResourceStrings.GetString("FORCE_FULL_BACKUP_AUTO");
            ForceFullBackupNever = ResourceStrings.GetString("FORCE_FULL_BACKUP_NEVER");
            TrancateLogs = ResourceStrings.GetString("EXCH_COPYMODE_OPTION");
            Script = ResourceStrings.GetString("SCRIPTS");
            CreateFullBackupOfMsExchangeStore = ResourceStrings.GetString("CREATE_FULL_BACKUP_OF_MS_EXCHANGE_STORE");
            CreateFullBackupOfMsSqlDatabase = ResourceStrings.GetString("CREATE_FULL_BACKUP_OF_MS_SQL_STORE");
            VolumeShadowCopy = ResourceStrings.GetString("VOLUME_SHADOW_COPY");
        }
    }
}
