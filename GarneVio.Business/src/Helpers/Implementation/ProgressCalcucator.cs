/*
 * Turns processed-size counters into an overall percentage from 0 to 100 for backup or restore.
 * Both calculations prefer byte totals, fall back to file counts, hold a single-file job at its
 * current file's progress, and cap the result at 100.
 */
using GarneVio.Entities.Progress;

namespace GarneVio.Business.Helpers.Implementation
{
    public class ProgressCalcucator : IProgressCalcucator
    {
        public int GetTotalProgressPercentage(ProcessedSizeProgressData progressData, ActionType actionType)
        {
            int progressPercentage = 0;

            // Action types other than Backup and Restore leave the result at 0.
            switch (actionType)
            {
                case ActionType.Backup:
                    progressPercentage = GetTotalBackupProgressPercentage(progressData);
                    break;
                case ActionType.Restore:
                    progressPercentage = GetTotalRestoreProgressPercentage(progressData);
                    break;
                default:
                    break;
            }

            return progressPercentage;
        }

        protected int GetTotalBackupProgressPercentage(ProcessedSizeProgressData progressData)
        {
            int totalProgress;

            if (progressData.TotalBytes > 0)
            {
                // The percentage is truncated to an integer, so 333 of 1000 bytes gives 33. When
                // both the byte total and the file total are zero, the result is 0.
                totalProgress = (int)((100 * progressData.TotalProcessedBytes) / progressData.TotalBytes);                
            }
            else if (progressData.TotalFiles > 0)
            {
                totalProgress = (int)((100 * progressData.TotalProcessedFiles) / progressData.TotalFiles);                
            }
            else
            {
                totalProgress = 0;
            }

            // With exactly one file, the overall value may not run ahead of CurrentProgress: if
            // the bytes say 80 but the file reports 60, the result is 60.
            if (progressData.TotalFiles == 1 && totalProgress > progressData.CurrentProgress)
                totalProgress = progressData.CurrentProgress;

            // Processed counts above the total would give more than 100, so 1100 of 1000 bytes is
            // reported as 100.
            if (totalProgress > 100)
                totalProgress = 100;

            return totalProgress;
        }

        protected int GetTotalRestoreProgressPercentage(ProcessedSizeProgressData progressData)
        {
            int totalProgress;

            if (progressData.TotalRestoreBytes > 0)
            {
                // Restore divides the same processed counters by the restore-specific totals, with
                // the same fallback, single-file limit and cap as backup.
                totalProgress = (int)((100 * progressData.TotalProcessedBytes) / progressData.TotalRestoreBytes);
            }
            else if (progressData.TotalRestoreFiles > 0)
            {
                totalProgress = (int)((100 * progressData.TotalProcessedFiles) / progressData.TotalRestoreFiles);
            }
            else
            {
                totalProgress = 0;
            }

            if (progressData.TotalRestoreFiles == 1 && totalProgress > progressData.CurrentProgress)
                totalProgress = progressData.CurrentProgress;

            if (totalProgress > 100)
                totalProgress = 100;

            return totalProgress;
        }
    }
}
