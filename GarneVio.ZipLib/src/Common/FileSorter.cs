/*
 * Orders file paths by their size on disk for ArrayList.Sort. The sign of each result is
 * multiplied by the chosen direction, so one class serves both ascending and descending sorts.
 */
namespace GarneVio.ZipLib.Common
{
    using System;
    using System.Collections;
    using System.IO;

    public class FileSorter : IComparer
    {
        private int direction = 1;

        public FileSorter()
        {
            this.direction = 1;
        }

        public FileSorter(Directions d)
        {
            this.direction = (int)d;
        }

        public int Compare(object a, object b)
        {
            int result = 0;
            if (a.Equals(b))
            {
                return 0;
            }
            try
            {
                string fileName = a as string;
                string otherFileName = b as string;
                FileInfo info = new FileInfo(fileName);
                FileInfo otherInfo = new FileInfo(otherFileName);
                long length = info.Length;
                long otherLength = otherInfo.Length;
                // Only the sign matters to Sort. A larger first file gives 10, a smaller one
                // gives -10, and equal sizes give 0. A file that can't be read leaves 0 through the empty catch.
                result = (length > otherLength) ? 10 : ((length < otherLength) ? -10 : 0);
            }
            catch
            {
            }
            result *= this.direction;
            return result;
        }

        public enum Directions
        {
            SmallToLarge = 1,
            LargeToSmall = -1
        }
    }
}
