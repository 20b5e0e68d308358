/*
 * Bundles the size counters with folder and file progress texts into one serializable progress
 * snapshot.
 */
using System;

namespace GarneVio.Entities.Progress
{
    [Serializable]
    public class ProgressData
    {
        public ProcessedSizeProgressData Progress;
        public ProgressText Folder;
        public FileProgressText File;

        public ProgressData()
        {
        }

        /// <summary>
        /// Shallow copy: the Progress object is shared with src, not cloned.
        /// </summary>
        public ProgressData(ProgressData src)
        {
            this.Progress = src.Progress;
            this.Folder = src.Folder;
            this.File = src.File;
        }
    }
}
