using System;
using GarneVio.Business.Backuper;

namespace GarneVio.Business.Backuper.BackupEntities
{
    /// <summary>
    /// State of the running backup, restore or delete process, shared by the engines and strategies.
    /// </summary>
    public class BackupProcessState : IBackupState
    {
        public BackupProcessState()
        {
            Clear();
        }

        public BackuperState State { get; set; }

        public BackuperStateStatus Status { get; set; }

        public string ComputerName { get; set; }

        public BackupRestoreMemento ProcessInformation { get; set; }

        public ResourceFileType ResourceFileType { get; set; }

        public bool Canceled { get; set; }

        /// <summary>The exception that the cancel raises in the running process.</summary>
        public Exception CancelReason { get; set; }

        public Exception LastException { get; set; }

        public int RetryCount { get; set; }

        public DateTime ConnectionLostTime { get; set; }

        public bool IsCanceled { get { return Canceled; } }

        public bool IsProcessing { get { return State != BackuperState.None; } }

        public bool IsLocked { get { return IsProcessing; } }

        public bool IsSucceeded { get { return Status == BackuperStateStatus.SuccessfullyCompleted; } }

        /// <summary>
        /// Returns to the idle state after a process ends.
        /// </summary>
        public void Clear()
        {
            State = BackuperState.None;
            Canceled = false;
            CancelReason = null;
            LastException = null;
            RetryCount = 0;
            ConnectionLostTime = DateTime.MinValue;
            ResourceFileType = ResourceFileType.Undefined;
        }
    }
}
