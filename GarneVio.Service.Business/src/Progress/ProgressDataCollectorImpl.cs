/*
 * Gathers backup and restore progress from notification handlers into one ProgressData and lets
 * readers take either a full snapshot or only the parts changed since their last poll. Every
 * setter and reader takes the same lock, and each write raises a changed flag that the delta
 * reader clears. The full-snapshot getter drops the last poll baseline, so the next poll after a
 * change returns everything again.
 */
using System;
using GarneVio.Entities.Progress;

namespace GarneVio.Service.Business.Progress
{
    internal class ProgressDataCollectorImpl : IProgressDataCollector
    {
        /// <summary>
        /// Guards currentProgress, lastGetProgress and changed. Monitor locks are reentrant, so the
        /// FolderText setter can call the FileText setter while holding it.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Baseline taken at the last delta poll, where null means the next poll must return the
        /// whole state.
        /// </summary>
        private ProgressData lastGetProgress;
        private ProgressData currentProgress;
        private bool changed;

        public ProgressDataCollectorImpl()
        {
            // Makes sure currentProgress is not null before any setter runs.
            Clear();
        }

        #region Impl of IProgressDataCollector

        /// <summary>
        /// Replaces the progress with an empty one but leaves changed and lastGetProgress as they
        /// were. A poll only reports the reset once a later setter raises the flag.
        /// </summary>
        public void Clear()
        {
            lock (lockObject)
            {
                currentProgress = new ProgressData();
            }
        }

        /// <summary>
        /// Sets text data from folders
        /// </summary>
        public ProgressText FolderText
        {
            set
            {
                lock (lockObject)
                {
                    // A new folder blanks the file line first, so a file name from the previous
                    // folder is not shown beside it.
                    FileText = FileProgressText.Empty;
                    currentProgress.Folder = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Sets text data from files
        /// </summary>
        public FileProgressText FileText
        {
            set
            {
                lock (lockObject)
                {
                    currentProgress.File = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Sets progress data
        /// </summary>
        public ProcessedSizeProgressData SizeProgress
        {
            set
            {
                lock (lockObject)
                {
                    currentProgress.Progress = value;
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Gets current progress data
        /// </summary>
        public ProgressData CurrentProgress
        {
            get
            {
                lock (lockObject)
                {
                    // Forgetting the baseline makes the next GetNextProgressData return a full
                    // copy instead of a delta once something changes.
                    lastGetProgress = null;
                    return new ProgressData(currentProgress);
                }
            }
        }

        /// <summary>
        /// Gets only changed parts of progress
        /// </summary>
        /// <returns>Changed progress data or null if there not changed parts</returns>
        public ProgressData GetNextProgressData()
        {
            lock (lockObject)
            {
                if (!changed)
                {
                    return null;
                }
                var result = new ProgressData();
                if (lastGetProgress != null && currentProgress != null)
                {
                    // Suppose only FileText was set since the last poll: Progress and Folder come
                    // back null and only File is filled. Progress is compared by reference
                    // identity, Folder with the != operator and File with Equals. A newly assigned
                    // progress object therefore counts as changed even when its numbers match.
                    result.Progress = !ReferenceEquals(lastGetProgress.Progress, currentProgress.Progress)
                                          ? currentProgress.Progress
                                          : null;
                    result.Folder = lastGetProgress.Folder != currentProgress.Folder
                                        ? currentProgress.Folder
                                        : null;

                    result.File = Equals(lastGetProgress.File, currentProgress.File)
                                      ? null
                                      : currentProgress.File;
                }
                else if (currentProgress != null)
                {
                    result = new ProgressData(currentProgress);
                }

                changed = false;
                // Stores the state just reported as the baseline for the next delta.
                lastGetProgress = new ProgressData(currentProgress);
                return result;
            }
        }

        #endregion
    }
}
