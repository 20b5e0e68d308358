/*
 * Turns a backup run into a command result that succeeds only when no exception occurred and the
 * backup reported SuccessfullyCompleted. When the run ends with no exception but a different
 * status, the constructor supplies a generic exception so the failure still carries a message.
 */
using System;
using GarneVio.Business.Backuper;
using GarneVio.ConsoleHelper.Base;
using GarneVio.Business.Backuper.Service;

namespace GarneVio.ConsoleHelper.Commands.Backup
{
    public class BackupCommandResult : CommandResult
    {
        private BackuperStateStatus backupStatus;

        public BackupCommandResult(Exception e, BackuperStateStatus backupStatus) : base(e)
        {
            this.backupStatus = backupStatus;

            if (!IsStatusOk && e == null)
            {   
                Exception = new Exception("Task was not completed successfully! Turn logs on for more information.");
            }
        }

        private bool IsStatusOk
        {
            get
            {
                return (backupStatus == BackuperStateStatus.SuccessfullyCompleted);
            }
        }

        public override bool IsSuccessful()
        {
            return (base.IsSuccessful() && IsStatusOk);
        }
        protected override string SuccessulMessage
        {
            get
            {
                return BackupConstants.SuccessfulBackupCommandResult;
            }
        }
    }
}
