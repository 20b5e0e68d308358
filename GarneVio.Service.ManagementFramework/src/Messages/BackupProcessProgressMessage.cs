namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    /// <summary>
    /// Backup process progress message.
    /// </summary>
    public class BackupProcessProgressMessage : BackupProcessBaseMessage
    {
        /// <summary>
        /// Gets the current on-going backup item processed bytes.
        /// </summary>
        public long CurrentItemProcessedBytes { get; private set; }

        /// <summary>
        /// Gets the current on-going backup item total size in bytes.
        /// </summary>
        public long CurrentItemTotalBytes { get; private set; }

        /// <summary>
        /// Gets the current on-going backup item index.
        /// </summary>
        public long CurrentItemIndex { get; private set; }

        /// <summary>
        /// Gets the total processed bytes.
        /// </summary>
        public long TotalProcessedBytes { get; private set; }

        /// <summary>
        /// Gets the task total size in bytes.
        /// </summary>
        public long TotalBytes { get; private set; }

        /// <summary>
        /// Gets the total items count.
        /// </summary>
        public long TotalItemsCount { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupProcessProgressMessage"/> class.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="currentItemProcessedBytes">The current item processed bytes.</param>
        /// <param name="currentItemTotalBytes">The current item total bytes.</param>
        /// <param name="currentIndex">The current index.</param>
        /// <param name="totalProcessedBytes">The total processed bytes.</param>
        /// <param name="totalBytes">The total bytes.</param>
        /// <param name="totalItemsCount">The total items count.</param>
        public BackupProcessProgressMessage(long processId, string taskId, long currentItemProcessedBytes, long currentItemTotalBytes, long currentIndex, long totalProcessedBytes, long totalBytes, long totalItemsCount)
            : base(EventCode.BackupProgress, processId, taskId)
        {
            CurrentItemProcessedBytes = currentItemProcessedBytes;
            CurrentItemTotalBytes = currentItemTotalBytes;
            CurrentItemIndex = currentIndex;
            TotalProcessedBytes = totalProcessedBytes;
            TotalBytes = totalBytes;
            TotalItemsCount = totalItemsCount;
        }
    }
}
