/*
 * Enumerations that classify log records by action, step, result and type. Each puts Unknown at 9,
 * and several declare aliases that share another member's value.
 */
namespace GarneVio.KnownObjects
{
    public enum LogAction
    {
        Installation = 1,
        Upgrade = 2,
        Configuration = 3,
        ScriptExecution = 4,
        Backup = 5,
        Restore = 6,
        Report = 7,
        Signin = 8,
        Unknown = 9,
        /// <summary>
        /// None and NONE are both 0, Undefined equals Unknown, and ScriptRun and RunningScript
        /// equal ScriptExecution, so these names cannot be told apart once stored as numbers.
        /// </summary>
        None = 0, NONE = None, Undefined = Unknown, ScriptRun = ScriptExecution, RunningScript = ScriptExecution,
        /// <summary>
        /// Implicit numbering continues from 10: RestoringFiles is 11, Delete is 12, and so on up
        /// to AddAccount at 35.
        /// </summary>
        BackupFileSelection = 10, RestoringFiles, Delete, BackupResources, RestoreResources, Backup_EE11, Service,
        Prebackup, PatchingCS, OperationError, Load, BackupConfiguration, TaskCounting, Status, StartBackup, Skipped,
        SendEMail, Scheduler, LocalBackupError, InternalError, GetItem, DoCheckOnlineStatus, ContentExplorer, Common,
        BackupTask, AddAccount
    }
    
    public enum LogStep
    {
        Backup = 1,
        Restore = 2,
        Unknown = 9,
        /// <summary>
        /// Status, Scanning, Retreiving and Copy follow BackupTask as 4 to 7.
        /// </summary>
        NotSpecified = 0, BackupTask = 3, Status, Scanning, Retreiving, Copy
    }

    public enum LogResult
    {
        Informational = 1,
        Successful = 2,
        Failed = 3,
        Warning = 4,
        Unknown = 9,
        /// <summary>
        /// Error is 5, so Ok, NotOk and OkWithException take 6, 7 and 8.
        /// </summary>
        Success = Successful, Fail = Failed, Failure = Failed, Error = 5, Ok, NotOk, OkWithException
    }

    public enum LogType
    {
        Files = 1,
        Exchange = 2,
        Sql = 3,
        MySql = 4,
        SystemState = 5,
        Unknown = 9,
        /// <summary>
        /// SQLPlugin refers forward to SqlPlugin, which takes the implicit value 22 because
        /// numbering restarts with General at 10.
        /// </summary>
        Undefined = Unknown, Systemstate = SystemState, SQLPlugin = SqlPlugin,
        General = 10, Warning, Error, Information, Restore, Application, ExchangeMailbox, ExchangeLogCategory, GarneVio,
        Backup, BackupProcess, Service, SqlPlugin, SqlDatabase, SQLServer, NtSystemState, SchedulerService,
        LogToClient, LogToClientAndServer, LogToClientAndEventLog, Folder, File, DeffaultFile, ClientToServerMethodCall,
        Versioning, Patching, Logical, Server, Eventlog, Action, UNHANDLED_EXCEPTION, GarneVioServiceManager
    }
}
