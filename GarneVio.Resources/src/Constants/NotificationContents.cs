/*
 * Defines the string keys that identify notification messages for backup, counting, restore,
 * Exchange store and SQL database work, scheduler changes, zipping, indexing, scripts, network
 * sources, VSS snapshots and deletion. Each constant is a compile-time literal with no behaviour
 * of its own. Because C# copies const values into each assembly that uses them, changing a value
 * takes effect only in assemblies that are rebuilt. The values mix hyphens and underscores, so
 * they have to be copied exactly as written.
 */
namespace GarneVio.Resources.Constants {
    /// <summary>
    /// Holds the keys for the resources of a notification.
    /// </summary>
    public class NotificationContents {
        /// <summary>
        /// The value is the literal "client-message-recieved"; anything matching on it must use
        /// this exact spelling.
        /// </summary>
        public const string REPORT_ADDED_NOTIFICATION = "report-item-added";
        public const string CLIENT_MESSAGE_NOTIFICATION = "client-message-recieved";

        /// <summary>
        /// Keys for the overall backup run, from the busy state through request, start and finish.
        /// </summary>
        public const string ONLINEBACKUPSERVICE_NOTIFICATION = "online-backup-service-busy";
        public const string BACKUP_REQUEST_NOTIFICATION = "backup-requested";
        public const string BACKUP_STARTED_NOTIFICATION = "backup-started";
        public const string BACKUP_FINISHED_NOTIFICATION = "backup-finished";

        /// <summary>
        /// Counting keys come in two pairs; the "restorecounting" pair is separate from the plain
        /// counting pair.
        /// </summary>
        public const string RESTORECOUNTING_STARTED_NOTIFICATION = "restorecounting-started";
        public const string COUNTING_STARTED_NOTIFICATION = "counting-started";
        public const string COUNTING_FINISHED_NOTIFICATION = "counting-finished";
        public const string RESTORECOUNTING_FINISHED_NOTIFICATION = "restorecounting-finished";

        /// <summary>
        /// Per-file and per-folder backup progress keys. New, patched and unchanged files each have
        /// their own key.
        /// </summary>
        public const string FILE_BACKUP_NOTEXIST = "backup-file-notexist";
        public const string NO_FOLDER_BACKUP_NEEDED_NOTIFICATION = "backup-folder-skipped";
        public const string FOLDER_BACKUP_NOTEXIST = "backup-folder-notexist";
        public const string BACKUPED_NEWFILE_NOTIFICATION = "backuped-newfile";
        public const string BACKUPED_PATCHFILE_NOTIFICATION = "backuped-patchfile";
        public const string BACKUPED_UNCHANGEDFILE_NOTIFICATION = "backuped-unchangedfile";
        public const string BACKUPED_FOLDER_NOTIFICATION = "backuped-folder";
        public const string REPORT_BACKUPED_FOLDER_NOTIFICATION = "report-backuped-folder";
        public const string BACKUPING_FILE_NOTIFICATION = "backuping-file";
        public const string PATCHING_FILE_NOTIFICATION = "patching-file";
        public const string REPATCHING_FILE_NOTIFICATION = "repatching-file";
        public const string BACKUPING_FOLDER_NOTIFICATION = "backuping-folder";
        public const string COUNTING_FILE_NOTIFICATION = "counting-file";
        public const string COUNTING_FOLDER_NOTIFICATION = "counting-folder";
        public const string PREPARING_DATA = "preparing-data";

        /// <summary>
        /// The restoring and restored keys here have the values "restoring-store" and
        /// "restored-store", which do not contain "exchange".
        /// </summary>
        public const string BACKUPING_EXCHANGE_STORE_NOTIFICATION = "backuping-exchange-store";
        public const string BACKUPED_EXCHANGE_STORE_NOTIFICATION = "backuped-exchange-store";
        public const string RESTORING_EXCHANGE_STORE_NOTIFICATION = "restoring-store";
        public const string RESTORED_EXCHANGE_STORE_NOTIFICATION = "restored-store";

        /// <summary>
        /// MAPI_ITEM_NOT_FOUND sits with the SQL keys, but its value refers to a MAPI item.
        /// </summary>
        public const string BACKUPING_SQL_DATABASE_NOTIFICATION = "backuping-sql-database";
        public const string BACKUPED_SQL_DATABASE_NOTIFICATION = "backuped-sql-database";
        public const string MAPI_ITEM_NOT_FOUND = "mapi-item-not-found";

        /// <summary>
        /// The value of RESOURCE_NOT_EXIST_NOTIFICATION uses underscores and the spelling "exixt";
        /// matching needs that exact text.
        /// </summary>
        public const string BACKUP_WARNING_NOTIFICATION = "backup-warning";
        public const string BACKUP_RETRYRESOURCE_NOTIFICATION = "retry-resource";
        public const string RESOURCE_NOT_EXIST_NOTIFICATION = "resource_not_exixt";
        public const string BACKUP_MESSAGE_NOTIFICATION = "backup-message";
        public const string SHADOW_COPY_NOTIFICATION = "shadow-copy";

        /// <summary>
        /// Restore keys. Files restored for the console have a separate key from ordinary restored
        /// files.
        /// </summary>
        public const string RESTORE_REQUEST_NOTIFICATION = "restore-requested";
        public const string RESTORE_STARTED_NOTIFICATION = "restore-started";
        public const string RESTORE_FINISHED_NOTIFICATION = "restore-finished";
        public const string RESTORED_FILE_NOTIFICATION = "restored-file";
        public const string RESTORED_FILE_NOTIFICATION_FOR_CONSOLE = "restored-file-console";
        public const string RESTORED_FOLDER_NOTIFICATION = "restored-folder";
        public const string RESTORING_FILE_NOTIFICATION = "restoring-file";
        public const string RESTORING_FOLDER_NOTIFICATION = "restoring-folder";
        public const string RESTORE_WARNING_NOTIFICATION = "restore-warning";
        public const string RESTORE_FILENEWERTHANDATE_NOTIFICATION = "restore-file-too-new";
        public const string GIVE_VERSIONS_NOTIFICATION = "give-versions";
        public const string OVERWRITE_FILE_NOTIFICATION = "file-overwrite";
        public const string QUERY_TASK_INTERVAL_NOTIFICATION = "task-interval";
        public const string NEWACCOUNTUSEDSIZE_AVAILABLE_NOTIFICATION = "new-account-usedsize";

        /// <summary>
        /// Each scheduler task change (add, delete, load, rename) has its own key.
        /// </summary>
        public const string SCHEDULER_TASKS_ADDED_NOTIFICATION = "scheduler-tasks-added";
        public const string SCHEDULER_TASKS_DELETED_NOTIFICATION = "scheduler-tasks-deleted";
        public const string SCHEDULER_TASKS_LOADED_NOTIFICATION = "scheduler-tasks-loaded";
        public const string SCHEDULER_TASKS_RENAMED_NOTIFICATION = "scheduler-tasks-renamed";

        public const string RELOAD_APPLICATION_SETTINGS_NOTIFICATION = "application-settings-reload";

        public const string BLOCK_UPLOADED_NOTIFICATION = "block-uploaded";

        /// <summary>
        /// Zipping and indexing each have a per-file key and a progress key.
        /// </summary>
        public const string ZIPPING_FILE_NOTIFICATION = "zipping-file";
        public const string ZIPPING_PROGRESS_NOTIFICATION = "zipping-progress";

        public const string INDEXING_FILE_NOTIFICATION= "indexing-file";
        public const string INDEXING_PROGRESS_NOTIFICATION = "indexing-progress";

        public const string UNZIPPING_NOTIFICATION = "unzipping-notification";
        public const string NEWVERSIONAVAILABLE_NOTIFICATION = "newversion-available";

        /// <summary>
        /// Keys for running pre and post scripts, with underscores as separators.
        /// </summary>
        public const string PRE_SCRIPT_RUNNING_NOTIFICATION = "pre_script_running";
        public const string POST_SCRIPT_RUNNING_NOTIFICATION = "post_script_running";

        /// <summary>
        /// Network source mapping and VSS service and snapshot keys, all with underscores as
        /// separators.
        /// </summary>
        public const string MAP_NETWORK_SOURCE = "map_network_source";
        public const string UNMAP_NETWORK_SOURCE = "unmap_network_source";
        public const string VSS_SERVICE_START = "vss_service_start";
        public const string VSS_SNAPSHOT_CREATE = "vss_snapshot_create";
        public const string VSS_SNAPSHOT_DELETE = "vss_snapshot_delete";

        /// <summary>
        /// Deletion keys cover a single folder, a single file and several items.
        /// </summary>
        public const string DELETING_FOLDER = "deleting_folder";
        public const string DELETING_FILE = "deleting_file";
        public const string DELETING_MULTIPLE = "deleting_multiple";
    }
}
