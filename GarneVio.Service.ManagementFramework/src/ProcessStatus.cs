namespace GarneVio.Service.ManagementFramework.Notifications
{
    /// <summary>
    /// Describes possible statuses for backup or restore processes.
    /// </summary>
    public enum ProcessStatus
    {
        Unknown = 0,

        /// <summary>
        /// Indicates that process has been successfully completed.
        /// </summary>
        SuccessfullyCompleted = 1,

        /// <summary>
        /// Indicates that process has been failed.
        /// </summary>
        Failed = 2,

        /// <summary>
        /// Indicates that process has been completed but some errors occurred (ignored or skipped files etc).
        /// </summary>
        Completed = 3,

        /// <summary>
        /// Indicates that process has been canceled by user.
        /// </summary>
        UserCanceled = 4,
    }
}
