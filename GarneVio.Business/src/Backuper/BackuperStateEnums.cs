namespace GarneVio.Business.Backuper
{
    public enum BackuperState
    {
        None = 0,
        Backuping,
        Restoring,
        BackupCounting,
        RestoreCounting,
        Deleting
    }

    public enum BackuperStateStatus
    {
        /// <summary> Unknown status </summary>
        Unknown = 0,

        /// <summary> Completed successfull </summary>
        SuccessfullyCompleted,
        
        /// <summary> Completed unsuccessfull </summary>
        Failed,
        
        /// <summary> Completed </summary>
        Completed,
        
        /// <summary> Canceled by user </summary>
        UserCanceled
,
        ConvertedToBaas

    }

    /// <summary>
    /// Reasons of cancel backup/restore process
    /// </summary>
    public enum BackuperCancelReason
    {
        /// <summary>
        /// Canceled by user
        /// </summary>
        UserCanceled = 0,
        
        /// <summary>
        /// Cancelled because the agent lost connection to our backup server.
        /// </summary>
        ConnectionBroken = 1,

        /// <summary>
        /// Process was canceled becuase of application shutdown
        /// </summary>
        ApplicationTerminated = 2,

        /// <summary>
        /// Restore process stopped because stored data was updated during it
        /// </summary>
        DataIsOutOfDate = 3,

        /// <summary>
        /// Unknown reason
        /// </summary>
        Others = 4,
    }
}
