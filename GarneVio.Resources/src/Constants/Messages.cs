/*
 * Maps each user-facing text to a string key, grouped into editor regions by screen or feature,
 * with a small tree of option-page addresses beside the keys. Nearly every field's value is its
 * own name spelled exactly, so the string a caller sends is the identifier it wrote; the few
 * fields whose value differs are marked where they appear. The MONTH_ and DAY_ prefixes let a
 * caller build a key from a number instead of naming a field. Nothing here holds changing state or
 * depends on call order, but most members are compile-time constants while a handful are static
 * fields read at run time.
 */
namespace GarneVio.Resources.Constants
{
    /// <summary>
    /// All members are reached through the type name, as in Messages.START_NOW; no instance is ever
    /// needed. A const value is copied into each assembly that references it when that assembly is
    /// compiled, so editing one here reaches another assembly only after that assembly is rebuilt.
    /// The few static string fields further down are read at run time instead. Regions only fold
    /// text in the editor, so every field name must be unique across the whole class whatever
    /// region it sits in.
    /// </summary>
    public class Messages
    {
        #region CONSOLE

        /// <summary>
        /// The help text and its caption are two distinct keys that differ only by suffix, so each
        /// is looked up on its own and a caller showing both needs two lookups.
        /// </summary>
        public const string CONSOLE_HELP_MESSAGE = "CONSOLE_HELP_MESSAGE";
        public const string CONSOLE_HELP_CAPTION = "CONSOLE_HELP_CAPTION";

        /// <summary>
        /// Value and field name match letter for letter, as they do for nearly every field in this
        /// class. Renaming the field alone leaves the key sent unchanged, while editing the string
        /// changes the key every caller sends.
        /// </summary>
        public const string CONSOLE_CANT_CONNECT_TO_THE_SERVER = "CONSOLE_CANT_CONNECT_TO_THE_SERVER";
        public const string CONSOLE_CANT_FIND_THE_TASK = "CONSOLE_CANT_FIND_THE_TASK";

        #endregion

        #region APPLICATION
        /// <summary>
        /// NO_SETTINGS_MESSAGE and SETTINGS_CHANGED are separate keys, so a missing settings store
        /// and a changed one each get their own wording.
        /// </summary>
        public const string NO_SETTINGS_MESSAGE = "NO_SETTINGS_MESSAGE";
        public const string SETTINGS_CHANGED = "SETTINGS_CHANGED";

        /// <summary>
        /// Reminder and password outcomes each have their own key, failure and success kept apart,
        /// so no caller has to build a message by joining strings.
        /// </summary>
        public const string REMINDER_NOTMATCH_KEY = "REMINDER_NOTMATCH_KEY";
        public const string STORING_REMINDER_FAILED = "STORING_REMINDER_FAILED";
        public const string PASSWORD_MISMATCH = "PASSWORD_MISMATCH";
        public const string PASSWORD_CHANGED = "PASSWORD_CHANGED";

        /// <summary>
        /// These three keys share no prefix with one another; each stands alone, and nothing in
        /// this class links them to a shared message.
        /// </summary>
        public const string REMOTE_SESSION = "REMOTE_SESSION";
        public const string BACKUP_SKIPPED_DUETOACCOUNT = "BACKUP_SKIPPED_DUETOACCOUNT";
        public const string CANNOT_DELETE_SOURCEFILE = "CANNOT_DELETE_SOURCEFILE";

        /// <summary>
        /// Service and environment keys; CANT_START_SERVICE and WINDOWS_SERVICE_IS_BUSY are
        /// separate strings, so each condition picks its own text rather than one shared service
        /// error.
        /// </summary>
        public const string CANT_START_SERVICE = "CANT_START_SERVICE";
        public const string WINDOWS_SERVICE_IS_BUSY = "WINDOWS_SERVICE_IS_BUSY";
        public const string NO_ADMINISTRATOR = "NO_ADMINISTRATOR";
        public const string NO_TEMPFOLDER = "NO_TEMPFOLDER";

        /// <summary>
        /// Three not-found keys whose values all differ, so a missing path, a missing service file
        /// and a missing client file each resolve to their own text.
        /// </summary>
        public const string SETTINGS_PATH_NOT_FOUND = "SETTINGS_PATH_NOT_FOUND";
        public const string SERVICE_SETTINGS_FILE_NOT_FOUND = "SERVICE_SETTINGS_FILE_NOT_FOUND";
        public const string CLIENT_SETTINGS_FILE_NOT_FOUND = "CLIENT_SETTINGS_FILE_NOT_FOUND";

        #endregion

        #region REGSET

        /// <summary>
        /// Opens the REGSET region, which nests a PLUGINS region and ends after START_NOW; the
        /// nesting is editor-only and has no effect on how the fields are reached.
        /// </summary>
        public const string TASK_DESCRIPTION = "TASK_DESCRIPTION";

        // View Content
        public const string STORAGE_LOCATION_OF_THE_BACKUP = "STORAGE_LOCATION_OF_THE_BACKUP";
        /// <summary>
        /// As with every numbered key here, the value equals the field name, so any entry holding
        /// the wording must be filed under exactly this string.
        /// </summary>
        public const string SHOW_ADVANCED_OPTIONS = "SHOW_ADVANCED_OPTIONS";

        /// <summary>
        /// EXCLUSION_RULES and the plugin-filter note are separate keys, so the heading and its
        /// note can be worded and placed apart.
        /// </summary>
        public const string EXCLUSION_RULES = "EXCLUSION_RULES";
        public const string THE_FILTER_DOES_NOT_APPLY_TO_PLUGINS = "THE_FILTER_DOES_NOT_APPLY_TO_PLUGINS";

        /// <summary>
        /// HIDDEN_FILES is a distinct string from FILTER_HIDDENFILES, INCLUDE_HIDDEN_FILES and
        /// SHOW_HIDDEN_FILES_TEXT further down, so each resolves to its own entry even where the
        /// wording matches.
        /// </summary>
        public const string HIDDEN_FILES = "HIDDEN_FILES";
        public const string SCRIPTS = "SCRIPTS";

        // ADVANCED OPTIONS
        public const string VOLUME_SHADOW_COPY = "VOLUME_SHADOW_COPY";

        #region PLUGINS

        /// <summary>
        /// The two full-backup keys differ only in the store named inside them, so adding another
        /// store means adding another constant; nothing here builds such keys from parts.
        /// </summary>
        public const string CREATE_FULL_BACKUP_OF_MS_EXCHANGE_STORE = "CREATE_FULL_BACKUP_OF_MS_EXCHANGE_STORE";
        public const string CREATE_FULL_BACKUP_OF_MS_SQL_STORE = "CREATE_FULL_BACKUP_OF_MS_SQL_STORE";
        #endregion

        // Buttons
        public const string START_NOW = "START_NOW";
        #endregion

        #region COMMON
        /// <summary>
        /// Start of the COMMON region, which in this class runs on through many nested regions;
        /// their end markers close only after the EVENTLOG block.
        /// </summary>
        public const string INFORMATION = "INFORMATION";
        public const string CONFIRMATION = "CONFIRMATION";

        /// <summary>
        /// STEP and STEPS are separate keys for singular and plural; nothing in this class picks
        /// between them, so the code showing a count must choose, for example STEP for 1 and STEPS
        /// for 3.
        /// </summary>
        public const string CLICK_HERE = "CLICK_HERE";
        public const string STEP = "STEP";
        public const string STEPS = "STEPS";

        public const string REMOVE = "REMOVE";
        public const string ADD = "ADD";

        /// <summary>
        /// UNKNOWN is a different key from UNKNOWN_ACCOUNT and TASKSIZE_UNKNOWN, so a generic
        /// unknown value and those specific cases never share one entry.
        /// </summary>
        public const string UNKNOWN = "UNKNOWN";
        public const string PERMANENT = "PERMANENT";
        /// <summary>
        /// DAY is the bare string without a trailing underscore, so it never collides with
        /// DAY_PREFIX or with keys built from it such as "DAY_1"; DAY and DAYS again split singular
        /// from plural.
        /// </summary>
        public const string DAY = "DAY";
        public const string DAYS = "DAYS";

        /// <summary>
        /// Connection and SQL keys; none of these fields holds a connection setting itself, only
        /// the key for the text shown next to one.
        /// </summary>
        public const string CONNECTION_SETTINGS = "CONNECTION_SETTINGS";
        public const string INTEGRATEDSECURITY = "INTEGRATEDSECURITY";
        public const string ACTIVATESQLSERVER = "ACTIVATESQLSERVER";
        public const string DBUSER = "DBUSER";
        public const string DBPASSWORD = "DBPASSWORD";
        public const string SQLSERVER = "SQLSERVER";
        /// <summary>
        /// A base key followed by success, failure and no-server keys, so each outcome of a
        /// connection check resolves to its own text instead of one message with a flag.
        /// </summary>
        public const string SQL_VERIFY_CONNECTION = "SQL_VERIFY_CONNECTION";
        public const string SQL_VERIFY_CONNECTION_SUCSESS = "SQL_VERIFY_CONNECTION_SUCSESS";
        public const string SQL_VERIFY_CONNECTION_FAILED = "SQL_VERIFY_CONNECTION_FAILED";
        public const string SQL_NO_SERVER_SELECTED = "SQL_NO_SERVER_SELECTED";
        /// <summary>
        /// RESTORELOCATION_SQL_INSTANCE sits in this SQL group but has no SQL_ prefix; code
        /// filtering keys by prefix would miss it.
        /// </summary>
        public const string SQL_SERVER_LOCATIONS = "SQL_SERVER_LOCATIONS";
        public const string SQL_CHECKEDLISTBOX_CHECK_ALL = "SQL_CHECKEDLISTBOX_CHECK_ALL";
        public const string RESTORELOCATION_SQL_INSTANCE = "RESTORELOCATION_SQL_INSTANCE";

        /// <summary>
        /// Unlike the other fields this value is only a fragment: appending a number gives a full
        /// key, so "MONTH_" + 7 produces "MONTH_7", which equals MONTH_7 below.
        /// </summary>
        public const string MONTH_PREFIX = "MONTH_";
        /// <summary>
        /// Only numbers 1 through 12 have a constant. Building from a zero-based index without
        /// adding one gives "MONTH_0" for the first entry, and 13 gives "MONTH_13"; neither matches
        /// any field here.
        /// </summary>
        public const string MONTH_1 = "MONTH_1";
        public const string MONTH_2 = "MONTH_2";
        public const string MONTH_3 = "MONTH_3";
        public const string MONTH_4 = "MONTH_4";
        public const string MONTH_5 = "MONTH_5";
        public const string MONTH_6 = "MONTH_6";
        public const string MONTH_7 = "MONTH_7";
        public const string MONTH_8 = "MONTH_8";
        public const string MONTH_9 = "MONTH_9";
        public const string MONTH_10 = "MONTH_10";
        public const string MONTH_11 = "MONTH_11";
        public const string MONTH_12 = "MONTH_12";

        /// <summary>
        /// Same scheme as MONTH_PREFIX with a seven-key range: "DAY_" + 3 gives "DAY_3". Note it
        /// differs from DAY, which has no underscore.
        /// </summary>
        public const string DAY_PREFIX = "DAY_";
        /// <summary>
        /// Only DAY_1 to DAY_7 exist. The .NET DayOfWeek enum has integer values 0 to 6, so
        /// appending that value without an offset yields "DAY_0" for one of them, a key with no
        /// field here; nothing in this class says which day each number stands for.
        /// </summary>
        public const string DAY_1 = "DAY_1";
        public const string DAY_2 = "DAY_2";
        public const string DAY_3 = "DAY_3";
        public const string DAY_4 = "DAY_4";
        public const string DAY_5 = "DAY_5";
        public const string DAY_6 = "DAY_6";
        public const string DAY_7 = "DAY_7";

        public const string OPTIONS_PATH = "options://Opties";
        /// <summary>
        /// The three first-level pages add one segment each to the root; for example,
        /// BACKUPRESTOREOPTIONS_PATH is the root followed by "/BackupRestore".
        /// </summary>
        public const string GENERALOPTIONS_PATH = "options://Opties/Algemeen";
        public const string BACKUPRESTOREOPTIONS_PATH = "options://Opties/BackupRestore";
        public const string ACCOUNTOPTIONS_PATH = "options://Opties/Account";

        public const string VERSIONSOPTIONS_PATH = "options://Opties/BackupRestore/Versies";
        public const string CONNECTIONOPTIONS_PATH = "options://Opties/Geavanceerd/Connection";
        public const string RESTOREOPTIONS_PATH = "options://Opties/BackupRestore/Herstellen";

        /// <summary>
        /// Both account pages extend ACCOUNTOPTIONS_PATH. The password page's last segment contains
        /// a space, so any code splitting these paths on spaces instead of slashes would cut it in
        /// two.
        /// </summary>
        public const string PASSWORDOPTIONS_PATH = "options://Opties/Account/Wijzig Wachtwoord";
        public const string ENCRYPTIONOPTIONS_PATH = "options://Opties/Account/Encryptie";

        /// <summary>
        /// A first-level page, the parent of CONNECTIONOPTIONS_PATH declared above.
        /// </summary>
        public const string ADVANCEDOPTIONS_PATH = "options://Opties/Geavanceerd";

        /// <summary>
        /// Four more children of BACKUPRESTOREOPTIONS_PATH, giving that branch six children in
        /// total. Only MAPI_OPTIONS_PATH puts an underscore in its field name; its path segment
        /// "MAPI" does not.
        /// </summary>
        public const string SQLOPTIONS_PATH = "options://Opties/BackupRestore/SQL";
        public const string EXCHANGEOPTIONS_PATH = "options://Opties/BackupRestore/Exchange";
        public const string VSSOPTIONS_PATH = "options://Opties/BackupRestore/VSS";
        public const string MAPI_OPTIONS_PATH = "options://Opties/BackupRestore/MAPI";

        /// <summary>
        /// Each of these fourteen keys shares its stem with one _PATH constant above; for example,
        /// SQLOPTIONS pairs with SQLOPTIONS_PATH and MAPI_OPTIONS with MAPI_OPTIONS_PATH. The
        /// pairing exists only in the names; nothing here links them.
        /// </summary>
        public const string OPTIONS = "OPTIONS";
        public const string GENERALOPTIONS = "GENERALOPTIONS";
        public const string BACKUPRESTOREOPTIONS = "BACKUPRESTOREOPTIONS";
        public const string ACCOUNTOPTIONS = "ACCOUNTOPTIONS";
        public const string RESTOREOPTIONS = "RESTOREOPTIONS";

        public const string PASSWORDOPTIONS = "PASSWORDOPTIONS";
        public const string ENCRYPTIONOPTIONS = "ENCRYPTIONOPTIONS";
        public const string VERSIONSOPTIONS = "VERSIONSOPTIONS";
        public const string CONNECTIONOPTIONS = "CONNECTIONOPTIONS";
        public const string ADVANCEDOPTIONS = "ADVANCEDOPTIONS";

        public const string SQLOPTIONS = "SQLOPTIONS";
        public const string EXCHANGEOPTIONS = "EXCHANGEOPTIONS";
        public const string VSSOPTIONS = "VSSOPTIONS";
        public const string MAPI_OPTIONS = "MAPI_OPTIONS";

        /// <summary>
        /// Three account keys with a common prefix; ACCOUNT_FULL is a different string from
        /// APPSTATE_FULL, so the two states never share an entry.
        /// </summary>
        public const string ACCOUNT_USAGE = "ACCOUNT_USAGE";
        public const string ACCOUNT_FULL = "ACCOUNT_FULL";
        public const string ACCOUNT_UNLIMITED = "ACCOUNT_UNLIMITED";

        /// <summary>
        /// APP_STATUS is also the prefix of APP_STATUS_SUCCESSFULLY_COMPLETED, so a starts-with
        /// test on "APP_STATUS" matches both keys.
        /// </summary>
        public const string APP_STATUS = "APP_STATUS";
        public const string APP_STATUS_SUCCESSFULLY_COMPLETED = "APP_STATUS_SUCCESSFULLY_COMPLETED";

        /// <summary>
        /// Separate from UNKNOWN and from the ACCOUNT_ keys above; the underscore position keeps it
        /// out of a search for the "ACCOUNT_" prefix.
        /// </summary>
        public const string UNKNOWN_ACCOUNT = "UNKNOWN_ACCOUNT";

        /// <summary>
        /// Show, hide and exit each have their own key, so the three tray entries can be reworded
        /// one at a time.
        /// </summary>
        public const string TRAY_MENU_SHOW = "TRAY_MENU_SHOW";
        public const string TRAY_MENU_HIDE = "TRAY_MENU_HIDE";
        public const string TRAY_MENU_EXIT = "TRAY_MENU_EXIT";

        /// <summary>
        /// UPDATE_QUERY stands apart from the UPDATEPROGRESS_ family that follows, whose four keys
        /// share a prefix that a starts-with test can select.
        /// </summary>
        public const string UPDATE_QUERY = "UPDATE_QUERY";
        public const string UPDATEPROGRESS_TITLE = "UPDATEPROGRESS_TITLE";
        public const string UPDATEPROGRESS_INIT = "UPDATEPROGRESS_INIT";
        public const string UPDATEPROGRESS_DOWNLOAD_FORMAT = "UPDATEPROGRESS_DOWNLOAD_FORMAT";
        public const string UPDATEPROGRESS_UNPACK = "UPDATEPROGRESS_UNPACK";

        /// <summary>
        /// Log keys; LASTLOG_MESSAGE and FIRSTLOG_MESSAGE differ only in their first word, so each
        /// end of the log gets its own text.
        /// </summary>
        public const string LOG_TASK_NOT_ASSOCIATED = "LOG_TASK_NOT_ASSOCIATED";
        public const string LOG_DATE_TIME = "LOG_DATE_TIME";
        public const string CLEAR_LOG_QUERY = "CLEAR_LOG_QUERY";
        public const string LASTLOG_MESSAGE = "LASTLOG_MESSAGE";
        public const string FIRSTLOG_MESSAGE = "FIRSTLOG_MESSAGE";

        /// <summary>
        /// RESOURCE is the shared start of FOLDER_RESOURCE? No: it is only the start of
        /// RESOURCE_NOT_EXIST and RESOURCE_NOT_SUPPORTED, because the folder and file keys put
        /// their qualifier first.
        /// </summary>
        public const string RESOURCE = "RESOURCE";
        public const string FOLDER_RESOURCE = "FOLDER_RESOURCE";
        public const string FILE_RESOURCE = "FILE_RESOURCE";
        public const string RESOURCE_NOT_EXIST = "RESOURCE_NOT_EXIST";
        public const string RESOURCE_NOT_SUPPORTED = "RESOURCE_NOT_SUPPORTED";

        /// <summary>
        /// The value repeats the field name exactly, with the same letters, so any entry holding
        /// this text must be filed under that same spelling.
        /// </summary>
        public const string FOLDER_ACESSDENIED = "FOLDER_ACESSDENIED";

        /// <summary>
        /// SELECT_FOLDER is a prefix of SELECT_FOLDER_NOROOT, so the two keys differ only by their
        /// trailing suffix.
        /// </summary>
        public const string SELECT_FOLDER = "SELECT_FOLDER";
        public const string SELECT_FOLDER_NOROOT = "SELECT_FOLDER_NOROOT";

        /// <summary>
        /// One failure key per server or list action, so each failed operation can name itself in
        /// its own text instead of sharing one generic error.
        /// </summary>
        public const string REMOVE_RESOURCE_QUERY = "REMOVE_RESOURCE_QUERY";
        public const string COMPUTER_LIST_FAILED = "COMPUTER_LIST_FAILED";
        public const string SERVER_FOLDER_LIST_FAILED = "SERVER_FOLDER_LIST_FAILED";
        public const string SERVER_FILE_LIST_FAILED = "SERVER_FILE_LIST_FAILED";
        public const string DELETE_SERVER_FILE_FAILED = "DELETE_SERVER_FILE_FAILED";
        public const string DELETE_SERVER_FOLDER_FAILED = "DELETE_SERVER_FOLDER_FAILED";
        public const string VERSION_DOWNLOAD_FAILED = "VERSION_DOWNLOAD_FAILED";
        /// <summary>
        /// FILE_NOT_EXISTS, RESOURCE_NOT_EXIST, PATH_NOT_EXIST and RESOURCE_DOESNT_EXIST further
        /// down are four distinct strings; choosing one selects its own text, and none falls back
        /// to another.
        /// </summary>
        public const string FILE_NOT_EXISTS = "FILE_NOT_EXISTS";

        /// <summary>
        /// Report keys, separate from the REPORT_ header and count keys further down, even though
        /// they share the prefix.
        /// </summary>
        public const string REPORT_RESOURCES_NOT_EXIST = "REPORT_RESOURCES_NOT_EXIST";
        public const string REPORT_EXTRAMESSAGES = "REPORT_EXTRAMESSAGES";

        /// <summary>
        /// Startup failure and already-running conditions each have a key; SHADOW_COPY is a
        /// different string from VOLUME_SHADOW_COPY and the VSS_ keys.
        /// </summary>
        public const string INITIALIZATION_FAILED = "INITIALIZATION_FAILED";
        public const string APP_ALREADY_STARTED = "APP_ALREADY_STARTED";
        public const string SHADOW_COPY = "SHADOW_COPY";

        /// <summary>
        /// COUNTING and RESTORECOUNTING differ by prefix, and COUNTING_RESOURCE by suffix; none is
        /// derived from the others.
        /// </summary>
        public const string COUNTING = "COUNTING";
        public const string RESTORECOUNTING = "RESTORECOUNTING";
        public const string COUNTING_RESOURCE = "COUNTING_RESOURCE";
        public const string RESTORING_RESOURCE = "RESTORING_RESOURCE";
        public const string BACKUPING_RESOURCE = "BACKUPING_RESOURCE";
        public const string PATCHING_RESOURCE = "PATCHING_RESOURCE";
        public const string REPATCHING_RESOURCE = "REPATCHING_RESOURCE";
        /// <summary>
        /// One of the few fields whose value is not its name: Messages.INDEXING_FILES sends
        /// "INDEXING_FILE", without the final S. Any entry must be filed under the string, not
        /// under the field name.
        /// </summary>
        public const string INDEXING_FILES = "INDEXING_FILE";
        /// <summary>
        /// Also differs from its name: Messages.ZIPPING_FILES sends "ZIPPING_FILE". The next line,
        /// UNZIPPING_FILE, matches its name, so the pair is not symmetric.
        /// </summary>
        public const string ZIPPING_FILES = "ZIPPING_FILE";
        public const string UNZIPPING_FILE = "UNZIPPING_FILE";
        public const string UPLOADING_BATCHFILES = "UPLOADING_BATCHFILES";
        public const string DOWNLOADING_BATCHFILES = "DOWNLOADING_BATCHFILES";

        /// <summary>
        /// Placeholder and total keys for the progress view; NO_FILE_PROCESSING and
        /// NO_BACKUP_RESTORE_PROGRESS are distinct strings.
        /// </summary>
        public const string NO_BACKUP_RESTORE_PROGRESS = "NO_BACKUP_RESTORE_PROGRESS";
        public const string NO_FILE_PROCESSING = "NO_FILE_PROCESSING";
        public const string TOTAL_PROGRESS = "TOTAL_PROGRESS";

        /// <summary>
        /// The general overwrite prompt and the database one are separate keys, so a database
        /// overwrite never falls back to the file wording.
        /// </summary>
        public const string PROMPT_OVERWRITE = "PROMPT_OVERWRITE";
        public const string PROMPT_OVERWRITE_SQL_DATABASE = "PROMPT_OVERWRITE_SQL_DATABASE";
        public const string FILE_TRANSFER_ERROR = "FILE_TRANSFER_ERROR";
        public const string FILE_TOO_LARGE = "FILE_TOO_LARGE";
        public const string BATCH_TOO_LARGE = "BATCH_TOO_LARGE";
        /// <summary>
        /// Three title keys followed by three matching _DESC keys in the same order (file backup,
        /// database backup, file restore); a dialog needing both parts makes two lookups.
        /// </summary>
        public const string FILE_BACKUP_FAILED_TITLE = "FILE_BACKUP_FAILED_TITLE";
        public const string DB_BACKUP_FAILED_TITLE = "DB_BACKUP_FAILED_TITLE";
        public const string FILE_RESTORE_FAILED_TITLE = "FILE_RESTORE_FAILED_TITLE";
        public const string FILE_BACKUP_FAILED_DESC = "FILE_BACKUP_FAILED_DESC";
        public const string DB_BACKUP_FAILED_DESC = "DB_BACKUP_FAILED_DESC";
        public const string FILE_RESTORE_FAILED_DESC = "FILE_RESTORE_FAILED_DESC";
        public const string FILE_CHECKSUM_FAILED = "FILE_CHECKSUM_FAILED";
        /// <summary>
        /// BACKUP_FAILED, RESTORE_FAILED and LOCALRESTORE_FAILED are separate strings, so a local
        /// restore failure has its own text apart from the general restore one.
        /// </summary>
        public const string BACKUP_FAILED = "BACKUP_FAILED";
        public const string RESTORE_FAILED = "RESTORE_FAILED";
        public const string LOCALRESTORE_FAILED = "LOCALRESTORE_FAILED";
        public const string CURRUPTED_FILE = "CURRUPTED_FILE";
        public const string BACKUPING_EXCHANGE_STORE = "BACKUPING_EXCHANGE_STORE";
        public const string BACKUPING_SQL_DATABASE = "BACKUPING_SQL_DATABASE";
        /// <summary>
        /// The value matches the field name exactly, so the key sent is "BACKUP_PERFORM_TASK" with
        /// no formatting applied here.
        /// </summary>
        public const string BACKUP_PERFORM_TASK = "BACKUP_PERFORM_TASK";
        public const string LOOP_DURING_BACKUP = "LOOP_DURING_BACKUP";
        public const string FOLDER_ALREADY_BACKEDUP_RP = "FOLDER_ALREADY_BACKEDUP_RP";
        /// <summary>
        /// ACTION_CANCELED is the shared prefix of the three _BY_ variants, so a starts-with test
        /// on "ACTION_CANCELED" matches all four keys.
        /// </summary>
        public const string ACTION_CANCELED = "ACTION_CANCELED";
        public const string ACTION_CANCELED_BY_USER = "ACTION_CANCELED_BY_USER";
        public const string ACTION_CANCELED_BY_CONNECTION = "ACTION_CANCELED_BY_CONNECTION";
        public const string ACTION_CANCELED_BY_TERMINATION = "ACTION_CANCELED_BY_TERMINATION";
        /// <summary>
        /// Per-plugin error keys; the MAPI pair uses "PLUGIN_BACKUP_ERROR" with an extra
        /// underscore, so a prefix test for "PLUGIN_BACKUPERROR" matches only the first three.
        /// </summary>
        public const string PLUGIN_BACKUPERROR_EXCH = "PLUGIN_BACKUPERROR_EXCH";
        public const string PLUGIN_BACKUPERROR_SQL = "PLUGIN_BACKUPERROR_SQL";
        public const string PLUGIN_BACKUPERROR_SS = "PLUGIN_BACKUPERROR_SS";
        public const string PLUGIN_BACKUP_ERROR_MAPI = "PLUGIN_BACKUP_ERROR_MAPI";
        public const string PLUGIN_RESTORE_ERROR_MAPI = "PLUGIN_RESTORE_ERROR_MAPI";

        /// <summary>
        /// Folder, file and multiple deletions each have a key, so the count of items being deleted
        /// picks which one applies.
        /// </summary>
        public const string DELETING_FOLDER = "DELETING_FOLDER";
        public const string DELETING_FILE = "DELETING_FILE";
        public const string DELETING_MULTIPLE = "DELETING_MULTIPLE";
        public const string PREPARING_DATA = "PREPARING_DATA";

        /// <summary>
        /// Three restore-folder keys for choosing, a default that was picked, and a question; each
        /// is a distinct string.
        /// </summary>
        public const string SELECT_RESTORE_FOLDER = "SELECT_RESTORE_FOLDER";
        public const string DEFAULT_RESTORE_FOLDER_SELECTED = "DEFAULT_RESTORE_FOLDER_SELECTED";
        public const string SELECT_RESTORE_FOLDER_QUERY = "SELECT_RESTORE_FOLDER_QUERY";

        /// <summary>
        /// Two root-node keys with the shared prefix "ROOT_", separate from the MANAGETASKS_ node
        /// keys below.
        /// </summary>
        public const string ROOT_RESOURCES_NODE = "ROOT_RESOURCES_NODE";
        public const string ROOT_LOCALBACKUP_NODE = "ROOT_LOCALBACKUP_NODE";

        /// <summary>
        /// Failure keys for adding a computer, deleting a folder and deleting a version;
        /// FOLDER_DELETE_ERROR is a different string from DELETE_SERVER_FOLDER_FAILED above.
        /// </summary>
        public const string ADD_COMPUTER_FAILED = "ADD_COMPUTER_FAILED";
        public const string FOLDER_DELETE_ERROR = "FOLDER_DELETE_ERROR";
        public const string DELETE_VERSION_FAILED = "DELETE_VERSION_FAILED";

        /// <summary>
        /// COPY_TO_DESKTOP_QUERY and RESTORE_FINISHED are unrelated keys that happen to sit
        /// together; neither is built from the other.
        /// </summary>
        public const string COPY_TO_DESKTOP_QUERY = "COPY_TO_DESKTOP_QUERY";
        public const string RESTORE_FINISHED = "RESTORE_FINISHED";

        /// <summary>
        /// Both are query keys; REMOVE_NONEXISTINGRESOURCES_QUERY is distinct from
        /// REMOVE_RESOURCE_QUERY above.
        /// </summary>
        public const string SCHEDULE_TASK_EDITED_QUERY = "SCHEDULE_TASK_EDITED_QUERY";
        public const string REMOVE_NONEXISTINGRESOURCES_QUERY = "REMOVE_NONEXISTINGRESOURCES_QUERY";

        /// <summary>
        /// VERSION is the bare string, distinct from VERSIONHEADER, VERSIONING and the VERSION_
        /// keys further down.
        /// </summary>
        public const string BACKUP_AGENT_LOGO = "BACKUP_AGENT_LOGO";
        public const string VERSION = "VERSION";

        /// <summary>
        /// Success and failure of sending mail are separate keys.
        /// </summary>
        public const string EMAIL_SEND_SUCCESS = "EMAIL_SEND_SUCCESS";
        public const string EMAIL_SEND_FAILED = "EMAIL_SEND_FAILED";

        public const string PATH_NOT_EXIST = "PATH_NOT_EXIST";
        /// <summary>
        /// DETAILS and HIDE_DETAILS are two keys, so toggling between showing and hiding swaps
        /// which key is looked up.
        /// </summary>
        public const string DETAILS = "DETAILS";
        public const string HIDE_DETAILS = "HIDE_DETAILS";

        /// <summary>
        /// Three header keys, then account and source keys; each report line has its own key rather
        /// than one template.
        /// </summary>
        public const string REPORT_ACCOUNTHEADER = "REPORT_ACCOUNTHEADER";
        public const string REPORT_BACKUPTASKHEADER = "REPORT_BACKUPTASKHEADER";
        public const string REPORT_RESULTHEADER = "REPORT_RESULTHEADER";
        public const string REPORT_ACCOUNT = "REPORT_ACCOUNT";
        public const string REPORT_SELECTEDSOURCES = "REPORT_SELECTEDSOURCES";
        public const string REPORT_UNAVAILABLESOURCES = "REPORT_UNAVAILABLESOURCES";

        /// <summary>
        /// Count and size keys come in pairs for new and patched files, so each figure's label can
        /// be worded on its own.
        /// </summary>
        public const string REPORT_NEWFILES = "REPORT_NEWFILES";
        public const string REPORT_NEWFILESSIZE = "REPORT_NEWFILESSIZE";
        public const string REPORT_PATCHFILES = "REPORT_PATCHFILES";
        public const string REPORT_PATCHFILESSIZE = "REPORT_PATCHFILESSIZE";
        public const string REPORT_UNCHANGEDFILES = "REPORT_UNCHANGEDFILES";
        /// <summary>
        /// REPORT_DATE and RESTOREREPORT_DATE are separate strings, so backup and restore reports
        /// can label their dates differently.
        /// </summary>
        public const string REPORT_DATE = "REPORT_DATE";
        public const string RESTOREREPORT_DATE = "RESTOREREPORT_DATE";
        public const string REPORT_OS = "REPORT_OS";
        public const string REPORT_FILES = "REPORT_FILES";
        public const string REPORT_FOLDERS = "REPORT_FOLDERS";
        public const string REPORT_SKIPPED_FILES = "REPORT_SKIPPED_FILES";
        public const string REPORT_START = "REPORT_START";
        public const string REPORT_END = "REPORT_END";
        public const string REPORT_DURATION = "REPORT_DURATION";
        /// <summary>
        /// Total, changed, uploaded and downloaded sizes each have a key; REPORT_RESTORESIZETOTAL
        /// differs from REPORT_SIZETOTAL.
        /// </summary>
        public const string REPORT_FILETOTAL = "REPORT_FILETOTAL";
        public const string REPORT_SIZETOTAL = "REPORT_SIZETOTAL";
        public const string REPORT_FILECHANGED = "REPORT_FILECHANGED";
        public const string REPORT_SIZECHANGED = "REPORT_SIZECHANGED";
        public const string REPORT_SIZEUPLOADED = "REPORT_SIZEUPLOADED";
        public const string REPORT_SIZEDOWNLOADED = "REPORT_SIZEDOWNLOADED";
        public const string REPORT_RESTORESIZETOTAL = "REPORT_RESTORESIZETOTAL";

        /// <summary>
        /// DEFAULT_SCHEDULER_TASK and SCHEDULER_TASK are distinct; the plural and singular delete
        /// queries are separate keys.
        /// </summary>
        public const string DEFAULT_SCHEDULER_TASK = "DEFAULT_SCHEDULER_TASK";
        public const string SCHEDULER_TASK = "SCHEDULER_TASK";
        public const string DELETE_SCHEDULER_TASKS_QUERY = "DELETE_SCHEDULER_TASKS_QUERY";
        public const string DELETE_SCHEDULER_TASK_QUERY = "DELETE_SCHEDULER_TASK_QUERY";

        /// <summary>
        /// One query key per schedule unit, plus a key for requiring at least one day; each
        /// validation case resolves to its own text.
        /// </summary>
        public const string TASK_HOUR_QUERY = "TASK_HOUR_QUERY";
        public const string TASK_DAY_QUERY = "TASK_DAY_QUERY";
        public const string TASK_ONEDAY_REQUIRED = "TASK_ONEDAY_REQUIRED";
        public const string TASK_WEEK_QUERY = "TASK_WEEK_QUERY";
        /// <summary>
        /// TASK_LASTSTART_NEVER is distinct from TASKLASTSTARTDATE_NOTRUN further down; the
        /// underscore placement differs.
        /// </summary>
        public const string TASK_LASTSTART_NEVER = "TASK_LASTSTART_NEVER";
        public const string TASK_ACTIVE = "TASK_ACTIVE";
        public const string TASK_INACTIVE = "TASK_INACTIVE";
        /// <summary>
        /// Scheduler and restore outcome keys are interleaved here; each outcome has a SCHEDULER_
        /// and a RESTORE_ form except plain SCHEDULER_SUCCEEDED.
        /// </summary>
        public const string SCHEDULER_SUCCEEDED = "SCHEDULER_SUCCEEDED";
        public const string SCHEDULER_SUCCEEDEDWITHERRORS = "SCHEDULER_SUCCEEDEDWITHERRORS";
        public const string RESTORE_SUCCEEDEDWITHERRORS = "RESTORE_SUCCEEDEDWITHERRORS";
        public const string SCHEDULER_UNSUCCESSFULLY = "SCHEDULER_UNSUCCESSFULLY";
        public const string RESTORE_UNSUCCESSFULLY = "RESTORE_UNSUCCESSFULLY";
        /// <summary>
        /// Continuation keys; SCHEDULER_TASK_CONTINUED and SCHEDULER_TASK_CONTINUE_POINT differ
        /// only at the end.
        /// </summary>
        public const string SCHEDULER_TASK_CONTINUED = "SCHEDULER_TASK_CONTINUED";
        public const string SCHEDULER_TASK_CONTINUE_POINT = "SCHEDULER_TASK_CONTINUE_POINT";
        public const string SCHEDULE_TASK_NOT_EXISTS = "SCHEDULE_TASK_NOT_EXISTS";

        /// <summary>
        /// Four report status keys with the shared prefix "REPORT_STATUS_", distinct from the
        /// SCHEDULER_ outcome keys above.
        /// </summary>
        public const string REPORT_STATUS_SUCCEED = "REPORT_STATUS_SUCCEED";
        public const string REPORT_STATUS_FAILED = "REPORT_STATUS_FAILED";
        public const string REPORT_STATUS_SKIPPEDFILES = "REPORT_STATUS_SKIPPEDFILES";
        public const string REPORT_STATUS_USERCANCELLED = "REPORT_STATUS_USERCANCELLED";

        /// <summary>
        /// Validation keys for an empty resource list and for a missing time entry; each is a
        /// separate string.
        /// </summary>
        public const string NO_RESOURCES_SELECTED = "NO_RESOURCES_SELECTED";
        public const string NO_TIMEITEM_SPECIFIED = "NO_TIMEITEM_SPECIFIED";

        public const string START_TASK_IMMEDIATELY = "START_TASK_IMMEDIATELY";

        /// <summary>
        /// One key per log entry kind, sharing the suffix "_LOG_TYPE".
        /// </summary>
        public const string INFORMATION_LOG_TYPE = "INFORMATION_LOG_TYPE";
        public const string ERROR_LOG_TYPE = "ERROR_LOG_TYPE";
        public const string WARNING_LOG_TYPE = "WARNING_LOG_TYPE";

        /// <summary>
        /// Three service failure keys sharing the prefix "SERVICE_", which also matches
        /// SERVICE_IS_NOT_ACCESSIBLE, SERVICE_SETTINGS_FILE_NOT_FOUND and the running and stopped
        /// keys further down.
        /// </summary>
        public const string SERVICE_NOT_REGISTERED = "SERVICE_NOT_REGISTERED";
        public const string SERVICE_START_FAILED = "SERVICE_START_FAILED";
        public const string SERVICE_STOP_FAILED = "SERVICE_STOP_FAILED";

        /// <summary>
        /// Sign-in keys; each failure reason has its own SIGN_IN_ key instead of one message with a
        /// reason inserted.
        /// </summary>
        public const string ACCOUNT_INACTIVE = "ACCOUNT_INACTIVE";
        public const string USERNAME_QUERY = "USERNAME_QUERY";
        public const string PASSWORD_QUERY = "PASSWORD_QUERY";
        public const string SIGN_IN_FAILED = "SIGN_IN_FAILED";
        public const string SIGN_IN_NOCONNECTION = "SIGN_IN_NOCONNECTION";
        public const string SIGN_IN_WRONGTIME = "SIGN_IN_WRONGTIME";
        public const string SIGN_IN_WRONG_USERNAME_OR_PASSWORD = "SIGN_IN_WRONG_USERNAME_OR_PASSWORD";

        /// <summary>
        /// LOGERROR_CONNECTION_FAILED and CONNECTION_FAILED are different strings, so one wording
        /// can serve the log and the other the screen.
        /// </summary>
        public const string LOGERROR_CONNECTION_FAILED = "LOGERROR_CONNECTION_FAILED";
        public const string CONNECTION_FAILED = "CONNECTION_FAILED";
        public const string CONNECTION_SUCCESSFUL = "CONNECTION_SUCCESSFUL";

        /// <summary>
        /// Validation keys for server version, Windows version and user name;
        /// INVALID_WINDOWSVERSION has no underscore between its words.
        /// </summary>
        public const string INVALID_SERVER_VERSION = "INVALID_SERVER_VERSION";
        public const string INVALID_WINDOWSVERSION = "INVALID_WINDOWSVERSION";
        public const string INVALID_USERNAME = "INVALID_USERNAME";
        public const string WARNING_GROUP_LOGIN = "WARNING_GROUP_LOGIN";
        public const string ERROR_REGISTRATION_GENERAL_ERROR = "ERROR_REGISTRATION_GENERAL_ERROR";
        public const string REMINDER_EMPTY_VALIDATION_MESSAGE = "REMINDER_EMPTY_VALIDATION_MESSAGE";

        /// <summary>
        /// The value matches the field name; the key itself carries no restart action.
        /// </summary>
        public const string APPLICATION_WILL_NOW_RESTART = "APPLICATION_WILL_NOW_RESTART";

        /// <summary>
        /// Five task description keys ending in "_TASK_DESCRIPTION"; TASK_DESCRIPTION at the top of
        /// REGSET is a separate string.
        /// </summary>
        public const string RESTORE_AGAIN_TASK_DESCRIPTION = "RESTORE_AGAIN_TASK_DESCRIPTION";
        public const string CORRUPTED_FILE_TASK_DESCRIPTION = "CORRUPTED_FILE_TASK_DESCRIPTION";
        public const string BACKUP_AGAIN_TASK_DESCRIPTION = "BACKUP_AGAIN_TASK_DESCRIPTION";
        public const string BACKUP_NEW_TASK_DESCRIPTION = "BACKUP_NEW_TASK_DESCRIPTION";
        public const string SEND_EMAIL_AGAIN_TASK_DESCRIPTION = "SEND_EMAIL_AGAIN_TASK_DESCRIPTION";

        /// <summary>
        /// One skipped key per plugin; the MAPI one puts an underscore after MAPI, so a pattern
        /// built from the other two would not match it.
        /// </summary>
        public const string EXCHANGERESOURCES_SKIPPED = "EXCHANGERESOURCES_SKIPPED";
        public const string SQLRESOURCES_SKIPPED = "SQLRESOURCES_SKIPPED";
        public const string MAPI_RESOURCES_SKIPPED = "MAPI_RESOURCES_SKIPPED";

        /// <summary>
        /// Six state keys with the prefix "APPSTATE_"; APPSTATE_FULL below shares that prefix.
        /// </summary>
        public const string APPSTATE_ONLINE = "APPSTATE_ONLINE";
        public const string APPSTATE_OFFLINE = "APPSTATE_OFFLINE";
        public const string APPSTATE_INITIALIZING = "APPSTATE_INITIALIZING";
        public const string APPSTATE_RESTORING = "APPSTATE_RESTORING";
        public const string APPSTATE_BACKUPING = "APPSTATE_BACKUPING";
        public const string APPSTATE_INACTIVE = "APPSTATE_INACTIVE";

        public const string APPSTATE_FULL = "APPSTATE_FULL";

        /// <summary>
        /// Query and success keys for notification reports; each resolves independently.
        /// </summary>
        public const string NOTIFICATION_REPORT_QUERY = "NOTIFICATION_REPORT_QUERY";
        public const string NOTIFICATION_REPORT_SUCCESS = "NOTIFICATION_REPORT_SUCCESS";

        public const string CERTIFICATE_ABSENT = "CERTIFICATE_ABSENT";

        /// <summary>
        /// Secret key outcome keys; each store result has its own key, so success, unnecessary,
        /// failure and duplicate never share text.
        /// </summary>
        public const string SECRET_KEY_STORE_SUCCEEDED = "SECRET_KEY_STORE_SUCCEEDED";
        public const string SECRET_KEY_STORE_UNNECESSARY = "SECRET_KEY_STORE_UNNECESSARY";
        public const string SECRET_KEY_STORE_FAILED = "SECRET_KEY_STORE_FAILED";
        public const string SECRET_KEY_STORE_DUBLICATE = "SECRET_KEY_STORE_DUBLICATE";
        public const string SECRET_KEY_VERIFICATION_FAILED = "SECRET_KEY_VERIFICATION_FAILED";
        public const string SECRET_KEY_QUERY = "SECRET_KEY_QUERY";
        public const string SECRET_KEY_NOTPOSSIBLE = "SECRET_KEY_NOTPOSSIBLE";
        /// <summary>
        /// Three length checks each have a key, so a key that is too short, too long or of the
        /// wrong length is reported with different text.
        /// </summary>
        public const string SECRET_KEY_TOOSHORT = "SECRET_KEY_TOOSHORT";
        public const string SECRET_KEY_TOOLONG = "SECRET_KEY_TOOLONG";
        public const string SECRET_KEY_WRONGLENGTH = "SECRET_KEY_WRONGLENGTH";

        public const string INVALID_PATCH_BLOCK = "INVALID_PATCH_BLOCK";

        /// <summary>
        /// Exit and cancel keys; APPLICATION_EXIT_WHEN_RESTORING is separate from
        /// APPLICATION_EXIT_QUERY.
        /// </summary>
        public const string APPLICATION_EXIT_QUERY = "APPLICATION_EXIT_QUERY";
        public const string APPLICATION_EXIT_WHEN_RESTORING = "APPLICATION_EXIT_WHEN_RESTORING";
        public const string CANCEL_PROCESS = "CANCEL_PROCESS";
        public const string SERVICE_IS_NOT_ACCESSIBLE = "SERVICE_IS_NOT_ACCESSIBLE";

        #region DETAIL AND REPORT DIALOGS
        /// <summary>
        /// Control-label keys named after the control they label; LBLDATE here is distinct from
        /// HOME_LBLDATE and DATELABEL.
        /// </summary>
        public const string BTNCLOSE = "BTNCLOSE";
        public const string LBLREPORT = "LBLREPORT";
        public const string LBLDATE = "LBLDATE";
        public const string LBLMESSAGE = "LBLMESSAGE";
        public const string LBLTYPE = "LBLTYPE";
        public const string LBLFOLDERS = "LBLFOLDERS";

        /// <summary>
        /// Three dialog title keys sharing the suffix "_DLGTITLE".
        /// </summary>
        public const string BACKUPREPORT_DLGTITLE = "BACKUPREPORT_DLGTITLE";
        public const string RESTOREREPORT_DLGTITLE = "RESTOREREPORT_DLGTITLE";
        public const string EVENTLOG_DLGTITLE = "EVENTLOG_DLGTITLE";

        #endregion

        #region FILEVIEW
        /// <summary>
        /// One key per file view column, all starting with "FILEVIEW_" and ending with "_COLUMN".
        /// </summary>
        public const string FILEVIEW_NAME_COLUMN = "FILEVIEW_NAME_COLUMN";
        public const string FILEVIEW_SIZE_COLUMN = "FILEVIEW_SIZE_COLUMN";
        public const string FILEVIEW_TYPE_COLUMN = "FILEVIEW_TYPE_COLUMN";
        public const string FILEVIEW_CREATION_DATE_COLUMN = "FILEVIEW_CREATION_DATE_COLUMN";
        public const string FILEVIEW_MODIFICATION_DATE_COLUMN = "FILEVIEW_MODIFICATION_DATE_COLUMN";
        public const string FILEVIEW_VERSIONS_COLUMN = "FILEVIEW_VERSIONS_COLUMN";
        #endregion

        #region RESOURCEBROWSER
        /// <summary>
        /// First of two RESOURCEBROWSER regions; the second one below adds more keys, and since
        /// region names do not scope fields, names in both must still differ.
        /// </summary>
        public const string NEWSCHEDULEMENUITEM = "NEWSCHEDULEMENUITEM";
        public const string VIEWTYPEMENUITEM = "VIEWTYPEMENUITEM";
        public const string RETENTION_COLUMN = "RETENTION_COLUMN";
        public const string FILES_AND_FOLDERS = "FILES_AND_FOLDERS";

        #endregion

        #region BOX

        /// <summary>
        /// BTNAPPLY and BTNUNDO are distinct from UNDOBUTTON further down.
        /// </summary>
        public const string BTNAPPLY = "BTNAPPLY";
        public const string BTNUNDO = "BTNUNDO";

        public const string LBLADRESS = "LBLADRESS";

        /// <summary>
        /// Tooltip keys end in "_TT"; BACKBUTTON_TT and REFRESHBUTTON_TT differ from BACKBUTTON and
        /// REFRESHBUTTON in the second RESOURCEBROWSER region.
        /// </summary>
        public const string BACKBUTTON_TT = "BACKBUTTON_TT";
        public const string FORWARDBUTTON_TT = "FORWARDBUTTON_TT";
        public const string UPBUTTON_TT = "UPBUTTON_TT";
        public const string REFRESHBUTTON_TT = "REFRESHBUTTON_TT";

        #region DETAILBOX
        /// <summary>
        /// TASK_NBFILES and TASK_SIZE differ from TASKSIZEHEADER and NUMBER_OF_FILES elsewhere;
        /// each label has its own key.
        /// </summary>
        public const string TASK_NBFILES = "TASK_NBFILES";
        public const string TASK_SIZE = "TASK_SIZE";
        public const string MESSAGE_SYSTEMSTATE_NEEDED = "MESSAGE_SYSTEMSTATE_NEEDED";
        public const string MESSAGE_NOOUTLOOKFILE = "MESSAGE_NOOUTLOOKFILE";
        public const string MESSAGE_NOOUTLOOKEXPRESSFILE = "MESSAGE_NOOUTLOOKEXPRESSFILE";

        public const string ALTERRETENTION_TT = "ALTERRETENTION_TT";

        /// <summary>
        /// CALCULATE_FOLDERSIZE and CANCEL_CALCULATION are paired start and cancel keys; the EXP
        /// keys that follow share the suffix "TASKS".
        /// </summary>
        public const string CALCULATE_FOLDERSIZE = "CALCULATE_FOLDERSIZE";
        public const string CANCEL_CALCULATION = "CANCEL_CALCULATION";
        public const string EXPDETAILSTASKS = "EXPDETAILSTASKS";
        public const string EXPACCOUNTINFOTASKS = "EXPACCOUNTINFOTASKS";
        public const string EXPMANAGETASKS = "EXPMANAGETASKS";
        public const string EXPCOMMONTASKS = "EXPCOMMONTASKS";
        #endregion

        #region RUNPROCESSBOX
        /// <summary>
        /// Cancel and shutdown keys for the run process box; CBXSHUTDOWNCOMPUTER is distinct from
        /// SHUTDOWN_COMPUTER_POPUP and SHUTDOWN_MESSAGE.
        /// </summary>
        public const string BTNCANCELBACKUP = "BTNCANCELBACKUP";
        public const string CBXSHUTDOWNCOMPUTER = "CBXSHUTDOWNCOMPUTER";

        /// <summary>
        /// Ten keys with the prefix "BP", one per progress figure, so each counter's label is
        /// looked up on its own.
        /// </summary>
        public const string BPFILES = "BPFILES";
        public const string BPBYTES = "BPBYTES";
        public const string BPSENT = "BPSENT";
        public const string BPFULL = "BPFULL";
        public const string BPPATCH = "BPPATCH";
        public const string BPNONEED = "BPNONEED";
        public const string BPSKIPPED = "BPSKIPPED";
        public const string BPDONE = "BPDONE";
        public const string BPTOTAL = "BPTOTAL";
        public const string BPPERCDONE = "BPPERCDONE";

        /// <summary>
        /// Restore counters; LBLBYTESRECIEVED keeps its spelling as the value, so the entry must be
        /// filed under that exact string.
        /// </summary>
        public const string LBLFILESRESTORED = "LBLFILESRESTORED";
        public const string LBLBYTESRESTORED = "LBLBYTESRESTORED";
        public const string LBLBYTESRECIEVED = "LBLBYTESRECIEVED";
        public const string LBLFILESSKIPPED = "LBLFILESSKIPPED";
        public const string LBLBYTESSKIPPED = "LBLBYTESSKIPPED";

        /// <summary>
        /// Upload and download speed keys are separate, as are elapsed and estimated time.
        /// </summary>
        public const string AVGUPLSPEED = "AVGUPLSPEED";
        public const string AVGDOWNLSPEED = "AVGDOWNLSPEED";
        public const string LBLELAPSEDTIME = "LBLELAPSEDTIME";
        public const string LBLCOMPRESSION = "LBLCOMPRESSION";
        /// <summary>
        /// Value differs from the field name: Messages.BTNSHOWADVANCEDDETAILS sends
        /// "ADVANCEDDETAILS".
        /// </summary>
        public const string BTNSHOWADVANCEDDETAILS = "ADVANCEDDETAILS";
        /// <summary>
        /// Value differs from the field name: Messages.BTNHIDEADVANCEDDETAILS sends "BASICDETAILS",
        /// so the show and hide keys share no common stem.
        /// </summary>
        public const string BTNHIDEADVANCEDDETAILS = "BASICDETAILS";
        public const string FILE_PROGRESS = "FILE_PROGRESS";
        public const string LBLESTIMATEDTIME = "LBLESTIMATEDTIME";
        #endregion

        #region SCHEDULERBOX

        /// <summary>
        /// Five node keys with the prefix "MANAGETASKS_" and the suffix "NODE"; the view keys below
        /// follow the same pattern with "VIEW".
        /// </summary>
        public const string MANAGETASKS_ROOTNODE = "MANAGETASKS_ROOTNODE";
        public const string MANAGETASKS_DATANODE = "MANAGETASKS_DATANODE";
        public const string MANAGETASKS_SCHEDULENODE = "MANAGETASKS_SCHEDULENODE";
        public const string MANAGETASKS_FILTERNODE = "MANAGETASKS_FILTERNODE";
        public const string MANAGETASKS_LOCALBACKUPNODE = "MANAGETASKS_LOCALBACKUPNODE";

        /// <summary>
        /// MANAGETASK_VIEW drops the S of "MANAGETASKS_", so a prefix test for "MANAGETASKS_"
        /// misses it.
        /// </summary>
        public const string MANAGETASKS_DATAVIEW = "MANAGETASKS_DATAVIEW";
        public const string MANAGETASKS_SCHEDULEVIEW = "MANAGETASKS_SCHEDULEVIEW";
        public const string MANAGETASKS_FILTERVIEW = "MANAGETASKS_FILTERVIEW";
        public const string MANAGETASK_VIEW = "MANAGETASK_VIEW";

        /// <summary>
        /// Home label keys share the prefix "HOME_LBL".
        /// </summary>
        public const string HOME_LBLDATE = "HOME_LBLDATE";
        public const string HOME_LBLTASKNAME = "HOME_LBLTASKNAME";
        public const string HOME_LBLACTION = "HOME_LBLACTION";

        /// <summary>
        /// NOTHING_SELECTED differs from TASKNOTSELECTED and NO_TASK_TO_SELECT; each is a separate
        /// string.
        /// </summary>
        public const string NOTHING_SELECTED = "NOTHING_SELECTED";
        public const string LBL_INFO_MESSAGE_LABLE = "LBL_INFO_MESSAGE_LABLE";

        public const string SHUTDOWN_COMPUTER_POPUP = "SHUTDOWN_COMPUTER_POPUP";
        public const string LBL_INFO_BACKUPS = "LBL_INFO_BACKUPS";
        public const string STOP_TASK = "STOP_TASK";
        #endregion

        #region UPDATEBOX
        /// <summary>
        /// Update box keys; BTNSTARTACTION and LBLASSOCIATEDACTION are unrelated to STARTTASK_LINK
        /// and EXECUTEBUTTON.
        /// </summary>
        public const string TBPMAIN = "TBPMAIN";
        public const string BTNSTARTACTION = "BTNSTARTACTION";
        public const string LBLASSOCIATEDACTION = "LBLASSOCIATEDACTION";
        #endregion

        #region STARTPAGEBOX
        public const string LBLWARNING = "LBLWARNING";
        public const string LBLCOPYRIGHT = "LBLCOPYRIGHT";
        #endregion

        #region REGISTRATIONFORM
        /// <summary>
        /// BTNOK is distinct from BTNOKANDSTART further down.
        /// </summary>
        public const string BTNOK = "BTNOK";

        #endregion

        #region CHANGEPASSWORD
        /// <summary>
        /// LBLUSERNAME here differs from RW_LBLUSERNAME in the registration wizard, so the two
        /// screens can label the same field differently.
        /// </summary>
        public const string LBLUSERNAME = "LBLUSERNAME";
        public const string LBLCURRENTPASSWORD = "LBLCURRENTPASSWORD";
        public const string LBLNEWPASSWORD = "LBLNEWPASSWORD";
        public const string LBLCONFIRMPASSWORD = "LBLCONFIRMPASSWORD";
        public const string CHANGEPASSWORD = "CHANGEPASSWORD";
        public const string CHANGEPASSWORD_INFO = "CHANGEPASSWORD_INFO";
        #endregion

        #region RESOURCEBROWSER
        /// <summary>
        /// Second RESOURCEBROWSER region. BACKBUTTON and REFRESHBUTTON here are separate strings
        /// from their "_TT" tooltip keys and from RW_BACKBUTTON.
        /// </summary>
        public const string BACKBUTTON = "BACKBUTTON";
        public const string VERSIONSBUTTON = "VERSIONSBUTTON";
        public const string DOWNLOADBUTTON = "DOWNLOADBUTTON";
        public const string MOREBUTTON = "MOREBUTTON";
        public const string REFRESHBUTTON = "REFRESHBUTTON";
        public const string DELETEBUTTON = "DELETEBUTTON";

        /// <summary>
        /// Import keys; the button, warning and error each have their own key, and file and folder
        /// imports are separate.
        /// </summary>
        public const string IMPORTLOCALBACKUPBUTTON = "IMPORTLOCALBACKUPBUTTON";
        public const string IMPORTLOCALBACKUPWARNING = "IMPORTLOCALBACKUPWARNING";
        public const string IMPORTLOCALBACKUPERROR = "IMPORTLOCALBACKUPERROR";
        public const string IMPORTFROMFILE = "IMPORTFROMFILE";
        public const string IMPORTFROMFOLDER = "IMPORTFROMFOLDER";

        /// <summary>
        /// ALTERRETENTIONBUTTON is distinct from ALTERRETENTION_TT in the DETAILBOX region.
        /// </summary>
        public const string ALTERRETENTIONBUTTON = "ALTERRETENTIONBUTTON";
        #endregion

        #region BACKOFFICEALERT
        /// <summary>
        /// The value repeats the field name exactly; nothing here expands it.
        /// </summary>
        public const string LLLBASUPPORT = "LLLBASUPPORT";
        public const string LBLBATITLE = "LBLBATITLE";
        public const string LBLWLTITLE = "LBLWLTITLE";
        #endregion

        #region PASSWORDDIALOG
        /// <summary>
        /// Three keys with the prefix "WRONGPASSWORD_" for the title, information and label of one
        /// dialog.
        /// </summary>
        public const string WRONGPASSWORD_DLGTITLE = "WRONGPASSWORD_DLGTITLE";
        public const string WRONGPASSWORD_INFO = "WRONGPASSWORD_INFO";
        public const string WRONGPASSWORD_USERPASSWORDLBL = "WRONGPASSWORD_USERPASSWORDLBL";
        #endregion

        #region EVENTLOG
        /// <summary>
        /// LBLACTION and LBLSTATUS are distinct from HOME_LBLACTION and STATUSHEADER.
        /// </summary>
        public const string LBLACTION = "LBLACTION";
        public const string LBLSTATUS = "LBLSTATUS";
        #endregion

        #endregion

        #endregion

        #region MAINFORM

        /// <summary>
        /// Keys ending in "_TRIMMED" are distinct strings from any similarly named key without the
        /// suffix, such as BACKUPWIZARDLABEL below, so each needs its own entry.
        /// </summary>
        public const string HOMELABEL_TRIMMED = "HOMELABEL_TRIMMED";
        public const string LOCALSTORAGELABEL_TRIMMED = "LOCALSTORAGELABEL_TRIMMED";
        public const string BASTORAGELABEL_TRIMMED = "BASTORAGELABEL_TRIMMED";
        public const string VIEWOPTIONS_TRIMMED = "VIEWOPTIONS_TRIMMED";
        public const string VIEWABOUT_TRIMMED = "VIEWABOUT_TRIMMED";
        public const string VIEWVERSIONS_TRIMMED = "VIEWVERSIONS_TRIMMED";

        // Menu texts in the mainform
        public const string INTRODUCTORYWIZARDLABEL = "INTRODUCTORYWIZARDLABEL";
        /// <summary>
        /// BACKUPWIZARDLABEL and RESTOREWIZARDLABEL have no _TRIMMED suffix, while the view labels
        /// that follow do; the suffix is part of the key.
        /// </summary>
        public const string BACKUPWIZARDLABEL = "BACKUPWIZARDLABEL";
        public const string RESTOREWIZARDLABEL = "RESTOREWIZARDLABEL";
        public const string VIEWLOGSANDREPORTSLABEL_TRIMMED = "VIEWLOGSANDREPORTSLABEL_TRIMMED";
        public const string VIEWLOGSLABEL_TRIMMED = "VIEWLOGSLABEL_TRIMMED";
        public const string VIEWREPORTSLABEL_TRIMMED = "VIEWREPORTSLABEL_TRIMMED";
        public const string VIEWHELPLABEL_TRIMMED = "VIEWHELPLABEL_TRIMMED";

        /// <summary>
        /// On and off are separate keys, so a status flag picks one of two lookups.
        /// </summary>
        public const string STATUSON = "STATUSON";
        public const string STATUSOFF = "STATUSOFF";

        /// <summary>
        /// Last and next task start labels are separate from LASTSTART and NEXTSTART further down.
        /// </summary>
        public const string LBLLASTTASKSTART = "LBLLASTTASKSTART";
        public const string LBLNEXTTASKSTART = "LBLNEXTTASKSTART";
        public const string LBLAUTOMATICBACKUP = "LBLAUTOMATICBACKUP";
        public const string LBLAUTOMATICUPDATE = "LBLAUTOMATICUPDATE";

        /// <summary>
        /// NONEWVERSION and NEWVERSION differ only by the leading "NO"; a starts-with test on
        /// "NEWVERSION" also matches NEWVERSIONAVAILABLE_LINK and NEWVERSIONINSTALLAUTOMATICALLY.
        /// </summary>
        public const string NONEWVERSION = "NONEWVERSION";
        public const string NEWVERSION = "NEWVERSION";

        // LINKS
        public const string NEWVERSIONAVAILABLE_LINK = "NEWVERSIONAVAILABLE_LINK";
        /// <summary>
        /// Link keys end in "_LINK" except NEWVERSIONINSTALLAUTOMATICALLY, which has no suffix.
        /// </summary>
        public const string NEWVERSIONINSTALLAUTOMATICALLY = "NEWVERSIONINSTALLAUTOMATICALLY";
        public const string STARTTASK_LINK = "STARTTASK_LINK";
        public const string VIEWREPORT_LINK = "VIEWREPORT_LINK";

        // reporting
        public const string LASTRUN_HOMEHEADER = "LASTRUN_HOMEHEADER";
        /// <summary>
        /// Header keys with the suffix "_HOMEHEADER", distinct from DATEHEADER and STATUSHEADER
        /// below.
        /// </summary>
        public const string DATE_HOMEHEADER = "DATE_HOMEHEADER";
        public const string STATUS_HOMEHEADER = "STATUS_HOMEHEADER";
        public const string NOBACKUPSCHEDULED = "NOBACKUPSCHEDULED";

        // Event Log Information (buttons)
        public const string VIEWBUTTON = "VIEWBUTTON";
        /// <summary>
        /// Four button keys ending in "BUTTON"; CLEARBUTTON differs from CLEAR_LOG_QUERY.
        /// </summary>
        public const string EXECUTEBUTTON = "EXECUTEBUTTON";
        public const string SENDREPORTBUTTON = "SENDREPORTBUTTON";
        public const string CLEARBUTTON = "CLEARBUTTON";

        /// <summary>
        /// TYPEHEADER is distinct from LBLTYPE and FILEVIEW_TYPE_COLUMN.
        /// </summary>
        public const string TYPEHEADER = "TYPEHEADER";
        /// <summary>
        /// Message that we should show when there are no tasks for view or execute
        /// </summary>
        public const string NO_TASK_TO_SELECT = "NO_TASK_TO_SELECT";
        /// <summary>
        /// Column header keys ending in "HEADER"; each column has its own key.
        /// </summary>
        public const string DATEHEADER = "DATEHEADER";
        public const string TIMEHEADER = "TIMEHEADER";
        public const string MESSAGEHEADER = "MESSAGEHEADER";
        public const string STATUSHEADER = "STATUSHEADER";
        public const string DESCRIPTIONHEADER = "DESCRIPTIONHEADER";

        /// <summary>
        /// Two report type keys with the prefix "REPORTTYPE_".
        /// </summary>
        public const string REPORTTYPE_BACKUP = "REPORTTYPE_BACKUP";
        public const string REPORTTYPE_RESTORE = "REPORTTYPE_RESTORE";

        // Versions
        public const string VERSIONHEADER = "VERSIONHEADER";
        /// <summary>
        /// Version column keys; VERSIONHEADER differs from VERSION. NEXTSTART is distinct from
        /// NEXT_START_DATE.
        /// </summary>
        public const string CREATEDDATEHEADER = "CREATEDDATEHEADER";
        public const string NAMEHEADER = "NAMEHEADER";
        public const string ACTIVEHEADER = "ACTIVEHEADER";
        public const string NEXTSTART = "NEXTSTART";

        // Schedule Backup (buttons)
        public const string LASTSTART = "LASTSTART";
        /// <summary>
        /// Schedule button keys; TASKSIZE_UNKNOWN and TASKSIZEHEADER share the stem "TASKSIZE".
        /// </summary>
        public const string NEWTASKBUTTON = "NEWTASKBUTTON";
        public const string DELETETASKBUTTON = "DELETETASKBUTTON";
        public const string STARTSELECTED = "STARTSELECTED";
        public const string TASKSIZE_UNKNOWN = "TASKSIZE_UNKNOWN";
        public const string TASKSIZEHEADER = "TASKSIZEHEADER";

        public const string SELECTTASK = "SELECTTASK";
        /// <summary>
        /// Not the same key as NO_TASK_TO_SELECT above: the values differ by their underscores, so
        /// each resolves to its own text.
        /// </summary>
        public const string NOTASKTOSELECT = "NOTASKTOSELECT";
        public const string TASKNOTSELECTED = "TASKNOTSELECTED";
        public const string TASKSNOTFOUND = "TASKSNOTFOUND";

        /// <summary>
        /// The value matches the field name exactly.
        /// </summary>
        public const string LOADINGTASKS = "LOADINGTASKS";

        #endregion

        #region TASK DETAILSVIEW

        /// <summary>
        /// Task details keys; SCHEDULETASKS_LIMITED_TEXT and SCHEDULETASKS_UNLIMITED_TEXT form a
        /// limited or unlimited pair.
        /// </summary>
        public const string SCHEDULE_BACKUP_TASK = "SCHEDULE_BACKUP_TASK";
        public const string SET_RETENTION = "SET_RETENTION";
        public const string SCHEDULETASKS_LIMITED_TEXT = "SCHEDULETASKS_LIMITED_TEXT";
        public const string SCHEDULETASKS_UNLIMITED_TEXT = "SCHEDULETASKS_UNLIMITED_TEXT";

        /// <summary>
        /// Four filter keys with the prefix "FILTER_"; FILTER_SHOWHIDDEN differs from
        /// FILTER_HIDDENFILES below.
        /// </summary>
        public const string FILTER_ALLFILES = "FILTER_ALLFILES";
        public const string FILTER_ONLYFILES = "FILTER_ONLYFILES";
        public const string FILTER_EXCEPTFILES = "FILTER_EXCEPTFILES";
        public const string FILTER_SHOWHIDDEN = "FILTER_SHOWHIDDEN";

        // Filter tab
        public const string FILTER_TITLE = "FILTER_TITLE";
        /// <summary>
        /// FILTER_TITLE and FILTER_TITLEHOME are separate keys; the folder and file comments are
        /// separate as well.
        /// </summary>
        public const string FILTER_TITLEHOME = "FILTER_TITLEHOME";
        public const string FILTER_FOLDERCOMMENT = "FILTER_FOLDERCOMMENT";
        public const string FILTER_FILECOMMENT = "FILTER_FILECOMMENT";

        /// <summary>
        /// Three "_FORMAT" keys close this block; the values are plain key names and hold no format
        /// themselves.
        /// </summary>
        public const string FILTER_BOXFOLDER = "FILTER_BOXFOLDER";
        public const string FILTER_HIDDENFILES = "FILTER_HIDDENFILES";
        public const string FILTER_INPUTFILETYPESTITLE = "FILTER_INPUTFILETYPESTITLE";
        public const string FILTER_INPUTPATTERNTITLE = "FILTER_INPUTPATTERNTITLE";
        public const string FILTER_ADDFOLDER = "FILTER_ADDFOLDER";
        public const string FILTER_ADDFILETYPES = "FILTER_ADDFILETYPES";
        public const string FILTER_ADDPATHPATTERN = "FILTER_ADDPATHPATTERN";
        public const string FILTER_ANYTYPEFORMAT = "FILTER_ANYTYPEFORMAT";
        public const string FILTER_FOLDERFORMAT = "FILTER_FOLDERFORMAT";
        public const string FILTER_PATHPATTERNFORMAT = "FILTER_PATHPATTERNFORMAT";

        /// <summary>
        /// Local backup title and location keys, distinct from ROOT_LOCALBACKUP_NODE and
        /// MANAGETASKS_LOCALBACKUPNODE.
        /// </summary>
        public const string LOCALBACKUP_TITLE = "LOCALBACKUP_TITLE";
        public const string LOCALBACKUP_LOCATION = "LOCALBACKUP_LOCATION";

        /// <summary>
        /// Online and offline keys, distinct from APPSTATE_ONLINE and APPSTATE_OFFLINE.
        /// </summary>
        public const string BACKUP_ONLINE = "BACKUP_ONLINE";
        public const string BACKUP_OFFLINE = "BACKUP_OFFLINE";

        /// <summary>
        /// Each task field has a label key and a "_TOOLTIP" key; TASKPROFILE_TOOLTIP has no label
        /// partner here.
        /// </summary>
        public const string TASKNAMELABEL = "TASKNAMELABEL";
        public const string TASKNAME_TOOLTIP = "TASKNAME_TOOLTIP";

        public const string TASKDESCRIPTIONLABEL = "TASKDESCRIPTIONLABEL";
        public const string TASKDESCRIPTION_TOOLTIP = "TASKDESCRIPTION_TOOLTIP";
        public const string TASKPROFILE_TOOLTIP = "TASKPROFILE_TOOLTIP";

        /// <summary>
        /// ACTIVE differs from TASK_ACTIVE and ACTIVEHEADER.
        /// </summary>
        public const string ACTIVE = "ACTIVE";

        // schedule backup tab
        public const string FREQLABEL = "FREQLABEL";
        /// <summary>
        /// Schedule tab keys; FREQLABEL and FREQUENCYPANEL differ, as do DAYLABEL and DAYSLABEL
        /// further down.
        /// </summary>
        public const string FREQUENCYPANEL = "FREQUENCYPANEL";
        public const string DATELABEL = "DATELABEL";
        public const string WEEKLABEL = "WEEKLABEL";
        public const string DAYLABEL = "DAYLABEL";
        public const string HOURLABEL = "HOURLABEL";
        public const string SCHEDULEDRESOURCESLABEL = "SCHEDULEDRESOURCESLABEL";
        public const string RESOURCEHEADER = "RESOURCEHEADER";

        // Wizardpanel
        public const string CANCELBUTTON = "CANCELBUTTON";
        /// <summary>
        /// UNDOBUTTON is distinct from BTNUNDO; CANCELBUTTON differs from CANCEL_PROCESS.
        /// </summary>
        public const string UNDOBUTTON = "UNDOBUTTON";

        // DAYS OF WEEK
        public const string SATURDAY = "SATURDAY";
        /// <summary>
        /// Named weekday keys run from SATURDAY down to SUNDAY; declaration order has no effect on
        /// constants. These keys are unrelated to DAY_1 through DAY_7, which are built from
        /// DAY_PREFIX.
        /// </summary>
        public const string FRIDAY = "FRIDAY";
        public const string THURSDAY = "THURSDAY";
        public const string WEDNESDAY = "WEDNESDAY";
        public const string TUESDAY = "TUESDAY";
        public const string MONDAY = "MONDAY";
        public const string SUNDAY = "SUNDAY";

        // WEEKS OF MONTH
        public const string FOURTH = "FOURTH";
        /// <summary>
        /// Four week-of-month keys with no LAST variant; declared from FOURTH down to FIRST.
        /// </summary>
        public const string THIRD = "THIRD";
        public const string SECOND = "SECOND";
        public const string FIRST = "FIRST";

        // SCHEDULES
        public const string ONCE = "ONCE";
        /// <summary>
        /// Schedule kind keys; SCHEDULED_RUNS differs from the kind names.
        /// </summary>
        public const string MONTHLY = "MONTHLY";
        public const string WEEKLY = "WEEKLY";
        public const string DAILY = "DAILY";
        public const string MULTIDAY = "MULTIDAY";
        public const string SCHEDULED_RUNS = "SCHEDULED_RUNS";

        /// <summary>
        /// BTNOKANDSTART begins with the same letters as BTNOK, so a starts-with test on "BTNOK"
        /// matches both.
        /// </summary>
        public const string BTNOKANDSTART = "BTNOKANDSTART";

        #endregion

        #region RESTOREWIZARDPANEL

        /// <summary>
        /// Keys with the prefix "RW_"; RW_BACKBUTTON differs from BACKBUTTON.
        /// </summary>
        public const string RW_TESTBUTTON = "RW_TESTBUTTON";
        public const string RW_BACKBUTTON = "RW_BACKBUTTON";
        public const string RW_NEXTBUTTON = "RW_NEXTBUTTON";
        public const string RW_FINISHBUTTON = "RW_FINISHBUTTON";
        public const string RW_APPLYSCRIPTSDBUTTON = "RW_APPLYSCRIPTSDBUTTON";
        public const string RW_ADVANCEDBUTTON = "RW_ADVANCEDBUTTON";

        #endregion

        #region REGISTRATIONWIZARD

        /// <summary>
        /// Registration wizard keys; LBLSTEP1 and LBLSTEP2 differ from LBLBACKUPSTEP1 and
        /// LBLRESTORESTEP1.
        /// </summary>
        public const string LBLTHANKYOU = "LBLTHANKYOU";
        public const string LBLREGISTRATIONWIZARD_ACTION = "LBLREGISTRATIONWIZARD_ACTION";
        public const string REGISTRATIONLINK = "REGISTRATIONLINK";
        public const string LBLGO = "LBLGO";
        public const string LBLSTEP1 = "LBLSTEP1";
        public const string LBLSTEP2 = "LBLSTEP2";

        public const string BUTTONSEXPLAINED = "BUTTONSEXPLAINED";

        public const string LBLACCOUNTINFO = "LBLACCOUNTINFO";
        public const string LBLSERVERINFO = "LBLSERVERINFO";

        public const string LBLWHATTODO = "LBLWHATTODO";
        // server part
        public const string LBLSERVER_WHATTODO = "LBLSERVER_WHATTODO";

        /// <summary>
        /// LBLRESELLER is a prefix of LBLRESELLER_RESELLER and LBLRESELLER_CLICKHERE; each is a
        /// separate key.
        /// </summary>
        public const string LBLRESELLER_RESELLER = "LBLRESELLER_RESELLER";
        public const string LBLRESELLER = "LBLRESELLER";
        public const string LBLRESELLER_CLICKHERE = "LBLRESELLER_CLICKHERE";
        public const string RW_LBLUSERNAME = "RW_LBLUSERNAME";
        public const string RW_LBLSERVER = "RW_LBLSERVER";
        public const string LBLUSERNAME_TOOLTIP = "LBLUSERNAME_TOOLTIP";
        public const string LBLPASSWORD = "LBLPASSWORD";
        public const string LBLPASSWORD_TOOLTIP = "LBLPASSWORD_TOOLTIP";
        /// <summary>
        /// Forgotten password and forgotten key keys are separate, and KEYREMINDERLABEL differs
        /// from KEYREMINDER_TOOLTIP.
        /// </summary>
        public const string FORGOTPASSWORDLABEL = "FORGOTPASSWORDLABEL";
        public const string FORGOTKEYLABEL = "FORGOTKEYLABEL";
        public const string KEYREMINDERLABEL = "KEYREMINDERLABEL";
        public const string LBLCOMPUTER = "LBLCOMPUTER";
        public const string LBLCOMPUTER_TOOLTIP = "LBLCOMPUTER_TOOLTIP";
        public const string LBLSERVER_TOOLTIP = "LBLSERVER_TOOLTIP";

        // local part
        public const string LBLSETSECRETKEY = "LBLSETSECRETKEY";

        // final part
        public const string LBLCONGRATULATIONS = "LBLCONGRATULATIONS";
        /// <summary>
        /// LBLFINISHED and LBLFINISHED2 are two keys; BACKUP_LBLCONGRATULATIONS and
        /// RESTORE_LBLCONGRATULATIONS below differ from LBLCONGRATULATIONS.
        /// </summary>
        public const string LBLFINISHED = "LBLFINISHED";
        public const string LBLFINISHED2 = "LBLFINISHED2";
        public const string BACKUP_LBLCONGRATULATIONS = "BACKUP_LBLCONGRATULATIONS";
        public const string BACKUP_LBLFINISHED = "BACKUP_LBLFINISHED";
        public const string LBLCONFIRMKEY = "LBLCONFIRMKEY";

        /// <summary>
        /// Key confirmation and wrong key messages; each is a separate string.
        /// </summary>
        public const string SECRETKEYNOTCONFIRMEDMSG = "SECRETKEYNOTCONFIRMEDMSG";
        public const string WRONGSECRETKEYMSG = "WRONGSECRETKEYMSG";

        #endregion

        #region REGKEY

        /// <summary>
        /// DEFAULTSCHEDULE_TEXT and DEFAULT_TEXT differ only by the "SCHEDULE" part.
        /// </summary>
        public const string DEFAULTSCHEDULE_TEXT = "DEFAULTSCHEDULE_TEXT";

        // setbackup settings box
        public const string DEFAULT_TEXT = "DEFAULT_TEXT";

        // data retention
        public const string OLDER_THAN = "OLDER_THAN";
        /// <summary>
        /// Retention keys; RETENTION_LIMITED and RETENTION_UNLIMITED pair like the SCHEDULETASKS
        /// and VERSIONING pairs.
        /// </summary>
        public const string DAYSLABEL = "DAYSLABEL";
        public const string DATARETENTION = "DATARETENTION";
        public const string RETENTION_LIMITED = "RETENTION_LIMITED";
        public const string RETENTION_UNLIMITED = "RETENTION_UNLIMITED";

        /// <summary>
        /// CONTACT_YOUR_RESELLER differs from CONTACT_BACKUP_PROVIDER further down.
        /// </summary>
        public const string CONTACT_YOUR_RESELLER = "CONTACT_YOUR_RESELLER";

        // change key box
        public const string LBLCURRENTSTATUS = "LBLCURRENTSTATUS";
        /// <summary>
        /// The encryption explanation keys keep the spelling "ENCYPTIONKEY" in their values, so
        /// entries must use that exact string.
        /// </summary>
        public const string STARTSERVICEBUTTON = "STARTSERVICEBUTTON";
        public const string ENCYPTIONKEY_EXPLANATION1 = "ENCYPTIONKEY_EXPLANATION1";
        public const string ENCYPTIONKEY_EXPLANATION2 = "ENCYPTIONKEY_EXPLANATION2";
        public const string CONFIRMKEY_TOOLTIP = "CONFIRMKEY_TOOLTIP";
        public const string KEYREMINDER_TOOLTIP = "KEYREMINDER_TOOLTIP";
        public const string ENCYPTIONKEY_REMEMBERIT = "ENCYPTIONKEY_REMEMBERIT";
        public const string SECRETKEYLABEL = "SECRETKEYLABEL";

        /// <summary>
        /// WARNINGLBL differs from LBLWARNING above; the word order is part of the key.
        /// </summary>
        public const string WARNINGLBL = "WARNINGLBL";

        // Settings
        public const string GBBARS = "GBBARS";
        /// <summary>
        /// Setting checkbox keys; SENDBAKUPSTATUSREPORT keeps its spelling as the value, unlike
        /// SENDRESTORESTATUSREPORT.
        /// </summary>
        public const string SHOWCOMMONS = "SHOWCOMMONS";
        public const string SHOWACCOUNTINFORMATION = "SHOWACCOUNTINFORMATION";
        public const string SHOWLASTEVENTS = "SHOWLASTEVENTS";
        public const string LAUNCHONSTARTUP = "LAUNCHONSTARTUP";
        public const string UPDATEAUTOMATICALLY = "UPDATEAUTOMATICALLY";
        public const string SHOWPROGRESS = "SHOWPROGRESS";
        public const string SENDBAKUPSTATUSREPORT = "SENDBAKUPSTATUSREPORT";
        public const string SENDRESTORESTATUSREPORT = "SENDRESTORESTATUSREPORT";

        /// <summary>
        /// Settings label keys starting with "LBL"; BROWSEBUTTON and LANGBOX break that prefix.
        /// </summary>
        public const string LBLTEMPFOLDER = "LBLTEMPFOLDER";
        public const string BROWSEBUTTON = "BROWSEBUTTON";
        public const string LANGBOX = "LANGBOX";
        public const string LBLRESTOREFOLDER = "LBLRESTOREFOLDER";
        public const string LBLEXPLAINVERSIONS = "LBLEXPLAINVERSIONS";
        public const string LBLCOMPRESSSETT = "LBLCOMPRESSSETT";
        public const string LBLENCRYPTION = "LBLENCRYPTION";
        public const string LBLLOGREPORTS = "LBLLOGREPORTS";
        public const string LBLUSEPRIVILEGES = "LBLUSEPRIVILEGES";
        public const string LBLBANDWIDTHUSAGE = "LBLBANDWIDTHUSAGE";
        public const string INCLUDE_HIDDEN_FILES = "INCLUDE_HIDDEN_FILES";
        public const string LBLDIAGNOSTICS = "LBLDIAGNOSTICS";
        /// <summary>
        /// ERROR_REPORT is a prefix of ERROR_REPORT_DETAILS; both differ from LBLERRORREPORT and
        /// LBLERRORDETAILS.
        /// </summary>
        public const string ERROR_REPORT_DETAILS = "ERROR_REPORT_DETAILS";
        public const string ERROR_REPORT = "ERROR_REPORT";

        // erroform
        public const string LBLHASTOCLOSE = "LBLHASTOCLOSE";
        /// <summary>
        /// Error form keys; DONTSENDBUTTON has no matching send key in this block.
        /// </summary>
        public const string LBLTELLRESELLER = "LBLTELLRESELLER";
        public const string LBLERRORREPORT = "LBLERRORREPORT";
        public const string LBLERRORDETAILS = "LBLERRORDETAILS";
        public const string SHOWERRORDETAILSLABEL = "SHOWERRORDETAILSLABEL";
        public const string DONTSENDBUTTON = "DONTSENDBUTTON";

        //existfiledlg
        public const string APPLYTOALL = "APPLYTOALL";
        /// <summary>
        /// Existing-file dialog keys; APPLYTOALL differs from BTN_YES_TO_ALL and BTN_NO_TO_ALL.
        /// </summary>
        public const string OVERWRITE = "OVERWRITE";
        public const string RENAME = "RENAME";
        public const string SKIP = "SKIP";
        public const string ASKFORACTION = "ASKFORACTION";
        public const string EXISTFILEACTION = "EXISTFILEACTION";

        /// <summary>
        /// RESTORE_LOCATION_TITLE differs from RESTORELOCATION and its variants.
        /// </summary>
        public const string RESTORE_LOCATION_TITLE = "RESTORE_LOCATION_TITLE";

        public const string DIAGNOSTICS_TITLE = "DIAGNOSTICS_TITLE";

        #region SQL SERVER Rstore During Overwrite
        /// <summary>
        /// Database dialog keys; DIALOG_RESTORE_MAPI sits in this block but carries no "DATABASE"
        /// in its name. DIALOG_OVERWRITE_DATABASE and DIALOG_OVERWRITE_DATABASES differ only by the
        /// final S.
        /// </summary>
        public const string DIALOG_RESTORE_DATABASE = "DIALOG_RESTORE_DATABASE";
        public const string DIALOG_RESTORE_MAPI = "DIALOG_RESTORE_MAPI";
        public const string DIALOG_OVERWRITE_DATABASE = "DIALOG_OVERWRITE_DATABASE";
        public const string DIALOG_OVERWRITE_DATABASES = "DIALOG_OVERWRITE_DATABASES";
        public const string DIALOG_NEW_DATABASENAME = "DIALOG_NEW_DATABASENAME";
        public const string DIALOG_COPY_DATABASES = "DIALOG_COPY_DATABASES";
        public const string DIALOG_DONOTCREATE_DATABASE = "DIALOG_DONOTCREATE_DATABASE";
        #endregion



        /// <summary>
        /// The value matches the field name; nothing here checks the desktop or temp folders.
        /// </summary>
        public const string DESKTOP_CANNOT_BE_TEMP = "DESKTOP_CANNOT_BE_TEMP";

        #endregion

        #region BACKUPWIZARD

        /// <summary>
        /// Backup wizard keys; LBLBACKUPSTEP1 to LBLBACKUPSTEP4 cover four steps, each its own key.
        /// </summary>
        public const string BACKUPWIZARDTITLE = "BACKUPWIZARDTITLE";
        public const string LBLBACKUPGO = "LBLBACKUPGO";
        public const string LBLBACKUPSTEP1 = "LBLBACKUPSTEP1";
        public const string LBLBACKUPSTEP2 = "LBLBACKUPSTEP2";
        public const string LBLBACKUPSTEP3 = "LBLBACKUPSTEP3";
        public const string LBLBACKUPSTEP4 = "LBLBACKUPSTEP4";
        public const string BACKUPDATATITLE = "BACKUPDATATITLE";
        public const string LBLSELECTCUSTOMDATA = "LBLSELECTCUSTOMDATA";

        /// <summary>
        /// STARTBACKUPWIZARD and BACKUPWIZARD_TOOLTIP differ from BACKUPWIZARD and
        /// BACKUPWIZARDLABEL.
        /// </summary>
        public const string STARTBACKUPWIZARD = "STARTBACKUPWIZARD";

        public const string BACKUPWIZARD_TOOLTIP = "BACKUPWIZARD_TOOLTIP";

        #endregion

        #region RESTOREWIZARD

        /// <summary>
        /// Restore wizard keys; LBLRESTORESTEP1 to LBLRESTORESTEP4 parallel the backup steps.
        /// </summary>
        public const string RESTOREWIZARDTITLE = "RESTOREWIZARDTITLE";
        public const string LBLRESTOREGO = "LBLRESTOREGO";
        public const string LBLRESTORESTEP1 = "LBLRESTORESTEP1";
        public const string LBLRESTORESTEP2 = "LBLRESTORESTEP2";
        public const string LBLRESTORESTEP3 = "LBLRESTORESTEP3";
        public const string LBLRESTORESTEP4 = "LBLRESTORESTEP4";

        /// <summary>
        /// RESTORELOCATION is a prefix of the RESTORELOCATIONDEFAULT family and of
        /// RESTORELOCATION_SQL_INSTANCE, so a starts-with test on it matches all of them.
        /// </summary>
        public const string RESTOREDATATITLE = "RESTOREDATATITLE";
        public const string RESTORELOCATION = "RESTORELOCATION";
        public const string RESTOREVERSIONS = "RESTOREVERSIONS";

        // RESTORE VERSION
        public const string RESTOREOPTIONSDLG_LATESTVERSION = "RESTOREOPTIONSDLG_LATESTVERSION";
        /// <summary>
        /// Four keys with the prefix "RESTOREOPTIONSDLG_"; latest, older, specific and by-date are
        /// each separate.
        /// </summary>
        public const string RESTOREOPTIONSDLG_OLDERVERSION = "RESTOREOPTIONSDLG_OLDERVERSION";
        public const string RESTOREOPTIONSDLG_SPECIFICVERSION = "RESTOREOPTIONSDLG_SPECIFICVERSION";
        public const string RESTOREOPTIONSDLG_BYDATE = "RESTOREOPTIONSDLG_BYDATE";

        // DELETE VERSION OPTION
        public const string DELETEOPTIONSDLG_ALLVERSIONS = "DELETEOPTIONSDLG_ALLVERSIONS";

        // wrning notification about .bin files restore
        public const string FILES_BIN_WARNING = "FILES_BIN_WARNING";

        /// <summary>
        /// Location option keys; the MAPI variants carry "MAPI" inside the name.
        /// </summary>
        public const string RESTORELOCATIONDEFAULT = "RESTORELOCATIONDEFAULT";
        public const string RESTORELOCATIONALTERNATIVE = "RESTORELOCATIONALTERNATIVE";
        public const string RESTORELOCATIONORIGINAL = "RESTORELOCATIONORIGINAL";
        public const string RESTORELOCATIONMAPIORIGINAL = "RESTORELOCATIONMAPIORIGINAL";
        public const string RESTORELOCATIONMAPINEWITEM = "RESTORELOCATIONMAPINEWITEM";
        public const string RESTORECALCULATESIZE = "RESTORECALCULATESIZE";

        /// <summary>
        /// RESTOREOVERWRITE is the prefix of three option keys: always, never and ask.
        /// </summary>
        public const string RESTOREOVERWRITE = "RESTOREOVERWRITE";
        public const string RESTOREOVERWRITEALWAYS = "RESTOREOVERWRITEALWAYS";
        public const string RESTOREOVERWRITENEVER = "RESTOREOVERWRITENEVER";
        public const string RESTOREOVERWRITEASK = "RESTOREOVERWRITEASK";

        /// <summary>
        /// RESTORE_BUTTONSTART differs from RW_FINISHBUTTON and FINISH_BUTTON_TEXT.
        /// </summary>
        public const string RESTORE_BUTTONSTART = "RESTORE_BUTTONSTART";

        public const string RESTORE_LBLCONGRATULATIONS = "RESTORE_LBLCONGRATULATIONS";
        public const string RESTORE_LBLFINISHED = "RESTORE_LBLFINISHED";
        #endregion

        #region Loading...
        /// <summary>
        /// Plugin loading keys; WAITINGFORPLUGINS and INITPLUGINS are separate.
        /// </summary>
        public const string WAITINGFORPLUGINS = "WAITINGFORPLUGINS";
        public const string INITPLUGINS = "INITPLUGINS";
        #endregion

        #region Exchange

        /// <summary>
        /// Exchange keys; EXCH_REQUEST_NOFINALIZE is a prefix of its _DESC partner.
        /// </summary>
        public const string EXCH_REQUEST_NOFINALIZE = "EXCH_REQUEST_NOFINALIZE";
        public const string EXCH_REQUEST_NOFINALIZE_DESC = "EXCH_REQUEST_NOFINALIZE_DESC";
        public const string EXCH_AUTOCOMPLETE_OPTION = "EXCH_AUTOCOMPLETE_OPTION";
        public const string EXCH_COPYMODE_OPTION = "EXCH_COPYMODE_OPTION";
        public const string ACTIVATEEXCHANGE = "ACTIVATEEXCHANGE";
        public const string EXCH_MESSAGE_BOX_TIP = "EXCH_MESSAGE_BOX_TIP";
        public const string EXCH_TIP = "EXCH_TIP";
        public const string EXCH_CIRCULAR_LOGGING = "EXCH_CIRCULAR_LOGGING";
        /// <summary>
        /// The two store-version keys differ in their endings, so a version left during backup and
        /// one not deleted get different text.
        /// </summary>
        public const string EXCHANGE_STOREVERSION_NOT_REMOVED_DURINGBACKUP = "EXCHANGE_STOREVERSION_NOT_REMOVED_DURINGBACKUP";
        public const string EXCHANGE_STOREVERSION_NOT_DELETED = "EXCHANGE_STOREVERSION_NOT_DELETED";
        public const string FUNCTIONALITY_NOT_PRESENT_SERVER_TOO_OLD = "FUNCTIONALITY_NOT_PRESENT_SERVER_TOO_OLD";
        public const string EXCHANGE_NO_LOGFILE_TRUNCATED = "EXCHANGE_NO_LOGFILE_TRUNCATED";
        public const string EXCHANGE_RESTORED_BUT_NOT_MOUNTED = "EXCHANGE_RESTORED_BUT_NOT_MOUNTED";

        #endregion
        #region Exchange

        /// <summary>
        /// This second region named Exchange holds MAPI keys; the region name does not group them
        /// with the keys above.
        /// </summary>
        public const string ACTIVATE_MAPI_BACKUP = "ACTIVATE_MAPI_BACKUP";
        public const string MAPI_NOT_SUPPORTED_ON_64BIT = "MAPI_NOT_SUPPORTED_ON_64BIT";
        public const string REMOTE_MAPI_BACKUP = "REMOTE_MAPI_BACKUP";
        #endregion
        #region OPTIONS

        /// <summary>
        /// Exchange check keys; the two outcome keys use "EXH_" while the base key spells out
        /// "EXCHANGE".
        /// </summary>
        public const string VERIFY_CONNECTION_EXCHANGE = "VERIFY_CONNECTION_EXCHANGE";
        public const string EXH_VERIFY_CONNECTION_SUCCESS = "EXH_VERIFY_CONNECTION_SUCCESS";
        public const string EXH_VERIFY_CONNECTION_FAILED = "EXH_VERIFY_CONNECTION_FAILED";
        #endregion
        #region Sql Server

        /// <summary>
        /// Full backup keys for SQL; NO_ and INVALID_ variants are separate strings.
        /// </summary>
        public const string NO_FULL_BACKUP_AVALIBLE = "NO_FULL_BACKUP_AVALIBLE";
        public const string INVALID_FULL_BACKUP_AVALIBLE = "INVALID_FULL_BACKUP_AVALIBLE";


        #endregion
        #region VSS

        /// <summary>
        /// VSS keys with the prefix "VSS_", which also matches VSS_ERROR further down.
        /// </summary>
        public const string VSS_ENABLED_OPTION = "VSS_ENABLED_OPTION";
        public const string VSS_DESCRIPTION = "VSS_DESCRIPTION";
        public const string VSS_SERVICE_START = "VSS_SERVICE_START";
        public const string VSS_SNAPSHOT_CREATE = "VSS_SNAPSHOT_CREATE";
        public const string VSS_SNAPSHOT_DELETE = "VSS_SNAPSHOT_DELETE";

        #endregion
        #region Delete

        /// <summary>
        /// The only lowercase value among the keys: Messages.DELETING_TOTAL_COUNT sends
        /// "deleting_total_count". .NET string equality is ordinal and case-sensitive by default,
        /// so it does not equal "DELETING_TOTAL_COUNT".
        /// </summary>
        public const string DELETING_TOTAL_COUNT = "deleting_total_count";

        /// <summary>
        /// Written without spaces around the equals sign; the value still equals the field name.
        /// </summary>
        public const string RESTORE_SYSTEMSTATE_WILL_BE_COMPLETED_AFTER_RESTART="RESTORE_SYSTEMSTATE_WILL_BE_COMPLETED_AFTER_RESTART";
        #endregion

        #region Automatic Updates

        /// <summary>
        /// Six keys with the prefix "AUTOMATICUPDATE_", distinct from LBLAUTOMATICUPDATE.
        /// </summary>
        public const string AUTOMATICUPDATE_DLGTITLE = "AUTOMATICUPDATE_DLGTITLE";
        public const string AUTOMATICUPDATE_EXPLANATION = "AUTOMATICUPDATE_EXPLANATION";
        public const string AUTOMATICUPDATE_COUNTDOWN = "AUTOMATICUPDATE_COUNTDOWN";
        public const string AUTOMATICUPDATE_SKIPUPDATE = "AUTOMATICUPDATE_SKIPUPDATE";
        public const string AUTOMATICUPDATE_UPDATELINK = "AUTOMATICUPDATE_UPDATELINK";
        public const string AUTOMATICUPDATE_TASK_INPROGRESS = "AUTOMATICUPDATE_TASK_INPROGRESS";
        #endregion

        #region Account Too Small

        /// <summary>
        /// Three keys with the prefix "ACCOUNTOOSMALL_"; the values match their names exactly.
        /// </summary>
        public const string ACCOUNTOOSMALL_DLGTITLE = "ACCOUNTOOSMALL_DLGTITLE";
        public const string ACCOUNTOOSMALL_EXPLANATION = "ACCOUNTOOSMALL_EXPLANATION";
        public const string ACCOUNTOOSMALL_DONOTSHOWDIALOG = "ACCOUNTOOSMALL_DONOTSHOWDIALOG";
        #endregion

        #region Ntbackup

        /// <summary>
        /// The value matches the field name.
        /// </summary>
        public const string NTBACKUP_NOTEXIST = "NTBACKUP_NOTEXIST";

        #endregion

        #region Program

        /// <summary>
        /// Program keys; SECONDS_REMAINING differs from AUTOMATICUPDATE_COUNTDOWN.
        /// </summary>
        public const string INITILIZE_APPLICATION = "INITILIZE_APPLICATION";
        public const string SECONDS_REMAINING = "SECONDS_REMAINING";
        public const string SHUTDOWN_MESSAGE = "SHUTDOWN_MESSAGE";
        public const string CANT_DELETE = "CANT_DELETE";
        #endregion

        #region ADD RESOURCE

        // profile option
        public const string PROFILEDESCRIPTION_DESKTOP = "PROFILEDESCRIPTION_DESKTOP";
        /// <summary>
        /// Profile description keys with the prefix "PROFILEDESCRIPTION_".
        /// </summary>
        public const string PROFILEDESCRIPTION_MYDOCUMENTS = "PROFILEDESCRIPTION_MYDOCUMENTS";
        public const string PROFILEDESCRIPTION_OUTLOOK = "PROFILEDESCRIPTION_OUTLOOK";
        #endregion

        #region SUMMARY_OF_TASK

        /// <summary>
        /// Summary keys; LAST_START_DATE and NEXT_START_DATE differ from LBLLASTTASKSTART and
        /// LASTSTART.
        /// </summary>
        public const string SUMMARY_TEXT = "SUMMARY_TEXT";
        public const string FREQUENCE_TEXT = "FREQUENCE_TEXT";
        public const string CREATED_TEXT = "CREATED_TEXT";
        public const string LAST_START_DATE = "LAST_START_DATE";
        public const string NEXT_START_DATE = "NEXT_START_DATE";
        public const string NUMBER_OF_FILES = "NUMBER_OF_FILES";
        public const string SELECTED_RESOURCES = "SELECTED_RESOURCES";
        public const string NO_TASK_FOUND = "NO_TASK_FOUND";
        public const string TOTAL_SIZE = "TOTAL_SIZE";
        public const string SELECTED_FILE_AND_FOLDER_TEXT = "SELECTED_FILE_AND_FOLDER_TEXT";
        /// <summary>
        /// Plugin text keys end in "_TEXT"; each plugin has its own.
        /// </summary>
        public const string SELECT_PLUGIN_FOR_BACKUP = "SELECT_PLUGIN_FOR_BACKUP";
        public const string SQL_SERVER_TEXT = "SQL_SERVER_TEXT";
        public const string SYSTEM_STATE_TEXT = "SYSTEM_STATE_TEXT";
        public const string EXCHANGE_SERVER_TEXT = "EXCHANGE_SERVER_TEXT";
        public const string MAPI_BACKUP_TEXT = "MAPI_BACKUP_TEXT";
        public const string BACKUP_TASKS = "BACKUP_TASKS";
        /// <summary>
        /// Task date keys; the not-run, inactive and not-applicable cases each resolve separately.
        /// </summary>
        public const string TASKLASTSTARTDATE_NOTRUN = "TASKLASTSTARTDATE_NOTRUN";
        public const string TASKNEXTSTARTDATE_INACTIVE = "TASKNEXTSTARTDATE_INACTIVE";
        public const string TASKNEXTSTARTDATE_NOTAPPLICABLE = "TASKNEXTSTARTDATE_NOTAPPLICABLE";
        #endregion


        #region NEWDESIGN
        /// <summary>
        /// Four keys with the prefix "NEWDESIGN_HOME_".
        /// </summary>
        public const string NEWDESIGN_HOME_OK = "NEWDESIGN_HOME_OK";
        public const string NEWDESIGN_HOME_PROBMSG = "NEWDESIGN_HOME_PROBMSG";
        public const string NEWDESIGN_HOME_ERROR = "NEWDESIGN_HOME_ERROR";
        public const string NEWDESIGN_HOME_WIZARD = "NEWDESIGN_HOME_WIZARD";
        
        /// <summary>
        /// Tab text keys end in "_TAB_TEXT"; ADVANCED_TAB_TEXT and ADVANCE_TAB_TEXT differ by one
        /// letter and are two keys.
        /// </summary>
        public const string BACKUPTASK_DLGTITLE = "BACKUPTASK_DLGTITLE";
        public const string GENERAL_TAB_TEXT = "GENERAL_TAB_TEXT";
        public const string DATA_TAB_TEXT = "DATA_TAB_TEXT";
        public const string SCHEDULE_TAB_TEXT = "SCHEDULE_TAB_TEXT";
        public const string FILTER_TAB_TEXT = "FILTER_TAB_TEXT";
        public const string ADVANCED_TAB_TEXT = "ADVANCED_TAB_TEXT";
        public const string FINISH_BUTTON_TEXT = "FINISH_BUTTON_TEXT";
        public const string ALLOWED_FILES = "ALLOWED_FILES";
        public const string ALLOWED_FILES_WARNING = "ALLOWED_FILES_WARNING";
        /// <summary>
        /// Tab and section keys; VERSIONING differs from VERSIONING_TEXT and
        /// VERSIONING_LIMITED_TEXT.
        /// </summary>
        public const string BACKUPANDRESTORE_TAB_TEXT = "BACKUPANDRESTORE_TAB_TEXT";
        public const string ADVANCE_TAB_TEXT = "ADVANCE_TAB_TEXT";
        public const string SQLSETTINGS_TAB_TEXT = "SQLSETTINGS_TAB_TEXT";
        public const string EXCHANGESERVER_TAB_TEXT = "EXCHANGESERVER_TAB_TEXT";
        public const string VERSIONING = "VERSIONING";
        public const string RESTORING = "RESTORING";
        public const string GENERAL_TEXT = "GENERAL_TEXT";
        public const string ADVANCED_TEXT = "ADVANCED_TEXT";
        public const string MAILSTORE_TEXT = "MAILSTORE_TEXT";
        /// <summary>
        /// FOLDER_LEVEL is the tail of ACTIVATEFOLDER_LEVEL; each is its own key.
        /// </summary>
        public const string FOLDER_LEVEL = "FOLDER_LEVEL";
        public const string ACTIVATEFOLDER_LEVEL = "ACTIVATEFOLDER_LEVEL";
        public const string WINDOWS_SERVICE_TEXT = "WINDOWS_SERVICE_TEXT";
        public const string CONNECTION_TEXT = "CONNECTION_TEXT";
        public const string FORCEBACKUPBY_TEXT = "FORCEBACKUPBY_TEXT";
        public const string BANDWIDTH_LIMITATION_WORKING_HOURS = "BANDWIDTH_LIMITATION_WORKING_HOURS";
        /// <summary>
        /// COMPRESSION is a prefix of COMPRESSION_TEXT and COMPRESSION_SETTINGS.
        /// </summary>
        public const string COMPRESSION = "COMPRESSION";
        /// <summary>
        /// Declared static rather than const, so its value is read at run time instead of being
        /// copied into callers, and it cannot be used as a switch case label or attribute argument
        /// as the const keys can.
        /// </summary>
        public static string COMPRESSION_TEXT = "COMPRESSION_TEXT";
        public const string EDIT_TASK = "EDIT_TASK";
        public const string SHOW_HIDDEN_FILES_TEXT = "SHOW_HIDDEN_FILES_TEXT";
        public const string MINIMIZE_TO_TRAY = "MINIMIZE_TO_TRAY";
        public const string MINIMIZE_TO_TRAY_ON_START = "MINIMIZE_TO_TRAY_ON_START";
        public const string VERSIONING_TEXT = "VERSIONING_TEXT";
        /// <summary>
        /// BACKUPWIZARD, RESTOREWIZARD and REGISTRATIONWIZARD are distinct from their _LABEL and
        /// TITLE keys.
        /// </summary>
        public const string BACKUPWIZARD = "BACKUPWIZARD";
        public const string RESTOREWIZARD = "RESTOREWIZARD";
        public const string REGISTRATIONWIZARD = "REGISTRATIONWIZARD";
        /// <summary>
        /// Map drive keys; CANNOTMAPDRIVE differs from CANNOT_MAP_SOURCE below.
        /// </summary>
        public const string MAPDRIVECAPTION = "MAPDRIVECAPTION";
        public const string DRIVELETTER = "DRIVELETTER";
        public const string NETWORKSOURCE = "NETWORKSOURCE";
        public const string CANNOTMAPDRIVE = "CANNOTMAPDRIVE";

        /// <summary>
        /// Button keys with the prefix "BTN_"; BTN_MAPDRIVE_NAME and BTN_UNMAPDRIVE_NAME pair.
        /// </summary>
        public const string BTN_NETWORK_DRIVES = "BTN_NETWORK_DRIVES";
        public const string BTN_MAPDRIVE_NAME = "BTN_MAPDRIVE_NAME";
        public const string BTN_UNMAPDRIVE_NAME = "BTN_UNMAPDRIVE_NAME";
        public const string UNMAPDRIVE_MESSAGE = "UNMAPDRIVE_MESSAGE";



        /// <summary>
        /// Script title keys; PRE_SCRIPT_RUNNING and POST_SCRIPT_RUNNING pair with them.
        /// </summary>
        public const string LBLPRESCRIPT_TITLE = "LBLPRESCRIPT_TITLE";
        public const string LBLPOSTSCRIPT_TITLE = "LBLPOSTSCRIPT_TITLE";
        public const string ADVANCEDRESTORE_TITLE = "ADVANCEDRESTORE_TITLE";
        public const string PRE_SCRIPT_RUNNING = "PRE_SCRIPT_RUNNING";
        public const string POST_SCRIPT_RUNNING = "POST_SCRIPT_RUNNING";
        /// <summary>
        /// Map and unmap source keys, each with its own result key.
        /// </summary>
        public const string MAP_NETWORK_SOURCE = "MAP_NETWORK_SOURCE";
        public const string UNMAP_NETWORK_SOURCE = "UNMAP_NETWORK_SOURCE";
        public const string CANNOT_MAP_SOURCE = "CANNOT_MAP_SOURCE";
        public const string MAP_SOURCE_SUCCESSFUL = "MAP_SOURCE_SUCCESSFUL";
        /// <summary>
        /// EXECUTED_WITH_ERRORS and EXECUTED_SUCCESSFUL are two outcome keys.
        /// </summary>
        public const string EXECUTED_WITH_ERRORS = "EXECUTED_WITH_ERRORS";
        public const string EXECUTED_SUCCESSFUL = "EXECUTED_SUCCESSFUL";
       
        /// <summary>
        /// Validation keys; VERSION_NOT_ALLOWED_SYMBOLS and VERSION_OUT_OF_RANGE share the prefix
        /// "VERSION_".
        /// </summary>
        public const string VERSION_NOT_ALLOWED_SYMBOLS = "VERSION_NOT_ALLOWED_SYMBOLS";
        public const string VERSION_OUT_OF_RANGE = "VERSION_OUT_OF_RANGE";
        public const string RUNONCE_DATE_ERROR = "RUNONCE_DATE_ERROR";
        public const string SCRIPT_NOT_STARTED = "SCRIPT_NOT_STARTED";
        public const string CHK_CONTINUE_EXECUTING = "CHK_CONTINUE_EXECUTING";
        public const string USERLOGINATTENTION = "USERLOGINATTENTION";
        /// <summary>
        /// VERSIONING_LIMITED_TEXT and VERSIONING_UNLIMITED_TEXT pair.
        /// </summary>
        public const string VERSIONING_LIMITED_TEXT = "VERSIONING_LIMITED_TEXT";
        public const string VERSIONING_UNLIMITED_TEXT = "VERSIONING_UNLIMITED_TEXT";
        
        /// <summary>
        /// Four button keys; the _TO_ALL variants extend BTN_YES and BTN_NO, so a starts-with test
        /// on "BTN_YES" matches two keys.
        /// </summary>
        public const string BTN_YES="BTN_YES";
        public const string BTN_NO="BTN_NO";
        public const string BTN_YES_TO_ALL = "BTN_YES_TO_ALL";
        public const string BTN_NO_TO_ALL = "BTN_NO_TO_ALL";

        /// <summary>
        /// Confirmation keys; the missed-task start and delay keys differ only by "DELAY_".
        /// </summary>
        public const string CONFIRM_BACKUP_TITLE = "CONFIRM_BACKUP_TITLE";
        public const string CONFIRM_BACKUP_LABEL = "CONFIRM_BACKUP_LABEL";
        public const string START_BACKUP_OF_MISSED_TASKS = "START_BACKUP_OF_MISSED_TASKS";
        public const string CONFIRM_START_MESSAGE = "CONFIRM_START_MESSAGE";
        public const string DELAY_START_BACKUP_OF_MISSED_TASKS = "DELAY_START_BACKUP_OF_MISSED_TASKS";
        public const string CONTACT_BACKUP_PROVIDER = "CONTACT_BACKUP_PROVIDER";

        /// <summary>
        /// The value matches the field name.
        /// </summary>
        public const string MESSAGEBOX_OPTION_DIRTY = "MESSAGEBOX_OPTION_DIRTY";

        /// <summary>
        /// Static fields rather than constants, read at run time; they cannot appear as switch case
        /// labels.
        /// </summary>
        public static string MANAGE_YOUR_BACKUP_TASKS = "MANAGE_YOUR_BACKUP_TASKS";
        public static string NEW_WEB_CONSOLE = "NEW_WEB_CONSOLE";

        /// <summary>
        /// Compression settings keys; the min and max hints pair with their label keys.
        /// </summary>
        public const string COMPRESSION_SETTINGS = "COMPRESSION_SETTINGS";
        public const string LBL_EXTENSIONS_BLACK_LIST = "LBL_EXTENSIONS_BLACK_LIST";
        public const string LBL_MINIMUM_FILE_SIZE = "LBL_MINIMUM_FILE_SIZE";
        public const string LBL_MAXIMUM_FILE_SIZE = "LBL_MAXIMUM_FILE_SIZE";
        public const string LBL_ENABLE_COMPRESSION = "LBL_ENABLE_COMPRESSION";
        public const string LBL_DEFAULTS = "LBL_DEFAULTS";
        public const string HINT_TXT_MINIMUM = "HINT_TXT_MINIMUM";
        public const string HINT_TXT_MAXIMUM = "HINT_TXT_MAXIMUM";
        /// <summary>
        /// The value matches the field name.
        /// </summary>
        public const string COMPRESSION_SETTINGS_VALIDATION = "COMPRESSION_SETTINGS_VALIDATION";
        #endregion

        #region Mount Drive
        /// <summary>
        /// Static rather than const; the value is read when the field is accessed, not copied into
        /// callers at compile time.
        /// </summary>
        public static string MOUNT_RESTORED_DRIVE = "MOUNT_RESTORED_DRIVE";
        #endregion Mount Drive
        #region VHD Restore
        /// <summary>
        /// Static rather than const, like MOUNT_RESTORED_DRIVE.
        /// </summary>
        public static string VHD_RESTORE = "VHD_RESTORE";
        #endregion VHD Restore

        /// <summary>
        /// Two more static fields sitting outside any region.
        /// </summary>
        public static string STATUS_CONVERTED = "STATUS_CONVERTED";
        public static string CLIENT_WAS_STOPPED_RESTORE_ONLY_AVAILABLE = "CLIENT_WAS_STOPPED_RESTORE_ONLY_AVAILABLE";

        /// <summary>
        /// VSS_ERROR shares the "VSS_" prefix with the VSS region keys though declared apart from
        /// them.
        /// </summary>
        public const string VSS_ERROR = "VSS_ERROR";

        #region Service status messages
        /// <summary>
        /// Running and stopped keys are a pair.
        /// </summary>
        public const string SERVICE_RUNNING = "SERVICE_RUNNING";
        public const string SERVICE_STOPPED = "SERVICE_STOPPED";

        /// <summary>
        /// Force full backup keys; ALWAYS, AUTO and NEVER follow a group box key.
        /// </summary>
        public const string GROUPBOX_FORCE_FULL = "GROUPBOX_FORCE_FULL";
        public const string FORCE_FULL_BACKUP_ALWAYS = "FORCE_FULL_BACKUP_ALWAYS";
        public const string FORCE_FULL_BACKUP_AUTO = "FORCE_FULL_BACKUP_AUTO";
        public const string FORCE_FULL_BACKUP_NEVER = "FORCE_FULL_BACKUP_NEVER";

        #endregion

        /// <summary>
        /// Error keys; RESOURCE_DOESNT_EXIST differs from RESOURCE_NOT_EXIST.
        /// </summary>
        public const string TOTAL_NUMBER_OF_SKIPPED_RESOURCES = "TOTAL_NUMBER_OF_SKIPPED_RESOURCES";
        public const string RESOURCE_DOESNT_EXIST = "RESOURCE_DOESNT_EXIST";
        public const string VERIFY_UPLOAD_FAILED = "VERIFY_UPLOAD_FAILED";
        public const string IO_EXCEPTION = "IO_EXCEPTION";
        public const string EXCEPTION = "EXCEPTION";
        public const string SKIPPED_BY_SERVER = "SKIPPED_BY_SERVER";
        public const string BACKUP_ABORTED = "BACKUP_ABORTED";
        /// <summary>
        /// Upload failure keys share the prefix "FAILED_TO_UPLOAD_".
        /// </summary>
        public const string FAILED_TO_UPLOAD_BATCH = "FAILED_TO_UPLOAD_BATCH";
        public const string FAILED_TO_UPLOAD_EXCHANGE_STORE = "FAILED_TO_UPLOAD_EXCHANGE_STORE";
        public const string NO_DATA_TO_BACKUP_IN_EXCHANGE = "NO_DATA_TO_BACKUP_IN_EXCHANGE";
        public const string ZIP_FAILED = "ZIP_FAILED";
        public const string ACCESS_NOT_AUTHORIZED = "ACCESS_NOT_AUTHORIZED";
        public const string RESTORE_PATH_TOO_LONG = "RESTORE_PATH_TOO_LONG";
        public const string DISABLED_RESTORE_DEFAULT_TEXT = "DISABLED_RESTORE_DEFAULT_TEXT";
        /// <summary>
        /// Four keys with the prefix "RETENTIONDELETEDLG_" for delete choices.
        /// </summary>
        public const string RETENTIONDELETEDLG_TITLE = "RETENTIONDELETEDLG_TITLE";
        public const string RETENTIONDELETEDLG_ALLVERSIONS = "RETENTIONDELETEDLG_ALLVERSIONS";
        public const string RETENTIONDELETEDLG_DELETEALLBEFORE = "RETENTIONDELETEDLG_DELETEALLBEFORE";
        public const string RETENTIONDELETEDLG_KEEPLATESTVERSION = "RETENTIONDELETEDLG_KEEPLATESTVERSION";
        /// <summary>
        /// Retention alter keys; RETENTIONALTER_QUESTION drops "DLG".
        /// </summary>
        public const string RETENTIONALTERDLG_TITLE = "RETENTIONALTERDLG_TITLE";
        public const string RETENTIONALTERDLG_EXPLAIN = "RETENTIONALTERDLG_EXPLAIN";
        public const string RETENTIONALTERDLG_OLDERTHEN = "RETENTIONALTERDLG_OLDERTHEN";
        public const string RETENTIONALTERDLG_DEFAULTS = "RETENTIONALTERDLG_DEFAULTS";
        public const string RETENTIONALTER_QUESTION = "RETENTIONALTER_QUESTION";
        /// <summary>
        /// The value matches the field name exactly, with the same letters.
        /// </summary>
        public const string PERSENT_DONE = "PERSENT_DONE";
        /// <summary>
        /// Running-state keys for backup, restore and delete, each separate.
        /// </summary>
        public const string BACKUP_RUNNING = "BACKUP_RUNNING";
        public const string RESTORE_RUNNING = "RESTORE_RUNNING";
        public const string DELETE_RUNNING = "DELETE_RUNNING";
    }
}
