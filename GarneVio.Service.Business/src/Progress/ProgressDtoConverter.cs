/*
 * Turns the backup service's progress notification arguments into the ProcessedSizeProgressData
 * block kept by the progress collector. Each counter, timing and flag field is copied one to one
 * with no conversion or scaling.
 */
using GarneVio.Business.Backuper.Service;
using GarneVio.Entities.Progress;

namespace GarneVio.Service.Business.Progress
{
    internal static class ProgressDtoConverter
    {
        /// <summary>
        /// Builds a new object on every call, so each notification hands the collector a fresh
        /// reference that its delta poll treats as a change. A null source throws
        /// NullReferenceException, which is why ProgressHandler filters null arguments before
        /// calling. Fields the initializer does not name keep their defaults.
        /// </summary>
        public static ProcessedSizeProgressData CreateProgressDataDto(BackupService.ProgressUpdateNotificationArgs source)
        {
            return new ProcessedSizeProgressData
            {
                Compression = source.Compression,
                CurrentFileProcessedBytes = source.CurrentFileProcessedBytes,
                CurrentFileRetries = source.CurrentFileRetries,
                CurrentProgress = source.CurrentProgress,
                CurrentSpeed = source.CurrentSpeed,
                ForceProgress = source.ForceProgress,
                FullFileProcessedBytes = source.FullFileProcessedBytes,
                FullFileProcessedFiles = source.FullFileProcessedFiles,
                FullFileSendBytes = source.FullFileSendBytes,
                NeededFileProcessedBytes = source.NeededFileProcessedBytes,
                NoNeedFileProcessedBytes = source.NoNeedFileProcessedBytes,
                NoNeedFileProcessedFiles = source.NoNeedFileProcessedFiles,
                PatchFileProcessedBytes = source.PatchFileProcessedBytes,
                PatchFileProcessedFiles = source.PatchFileProcessedFiles,
                PatchFileSendBytes = source.PatchFileSendBytes,
                SkippedFileProcessedBytes = source.SkippedFileProcessedBytes,
                SkippedFileProcessedFiles = source.SkippedFileProcessedFiles,
                StartTime = source.StartTime,
                Ticks = source.Ticks,
                TotalBytes = source.TotalBytes,
                TotalFileRetries = source.TotalFileRetries,
                TotalFiles = source.TotalFiles,
                TotalProcessedBytes = source.TotalProcessedBytes,
                TotalProcessedFiles = source.TotalProcessedFiles,
                TotalRestoreBytes = source.TotalRestoreBytes,
                TotalRestoreFiles = source.TotalRestoreFiles,
                TotalSendBytes = source.TotalSendBytes,
                UpdateAccountInfo = source.UpdateAccountInfo,
            };
        }
    }
}
