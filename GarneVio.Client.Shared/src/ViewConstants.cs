/*
 * Holds the string keys that name the client's screens and introductory wizard pages, so every
 * part of the client refers to a view through one shared constant instead of repeating the
 * literal.
 */
namespace GarneVio.Client.Shared
{
    public class ViewConstants
    {
        public const string HOME_VIEW = "home";
        /// <summary>
        /// Backup uses the key local and restore uses remote, so keys do not follow the constant
        /// names.
        /// </summary>
        public const string BACKUP_VIEW = "local";
        public const string TASK_DATA = "task-data";
        public const string RESTORE_VIEW = "remote";
        public const string REPORTS_VIEW = "reports";
        public const string LOGSANDREPORTS_VIEW = "logs-reports"; 
        public const string REPORT_VIEW = "logs";
        public const string SUPPORT_VIEW = "help";
        public const string TASK_VIEW = "task";
        public const string OPTIONS_VIEW = "options";
        public const string ABOUT_VIEW = "about";
        public const string SCHEDULE_TASKS_VIEW = "schedule";
        public const string SCHEDULE_TASK_VIEW = "schedule-task";
        public const string SCHEDULE_FILTER_VIEW = "schedule-filter";
        public const string SCHEDULE_LOCALBACKUP_VIEW = "schedule-localbackup";
        
        /// <summary>
        /// Every introductory wizard page key starts with intro-.
        /// </summary>
        public const string INTRODUCTORY_WIZARD_VIEW = "intro-start";
        public const string INTRODUCTORY_WIZARD_SERVER_VIEW = "intro-server";
        public const string INTRODUCTORY_WIZARD_ACCOUNT_VIEW = "intro-account";
        public const string INTRODUCTORY_WIZARD_SECURITY_KEY_VIEW = "intro-security-key";  
        public const string INTRODUCTORY_WIZARD_SCHEDULE_VIEW = "intro-schedule";
        public const string INTRODUCTORY_WIZARD_COMPLETE_VIEW = "intro-complete";     

        public const string BACKUP_TAB_VIEW = "backuptabview";        
    }
}
