/*
 * Holds byte and retry progress for the file being processed and maps its stored name for display.
 * With ForMapi set, a name found in the shared mapiFileNames table is replaced by its mapped value
 * in both Name and Fullname.
 */
using System.Collections;
using Alphaleonis.Win32.Filesystem;

namespace GarneVio.Business.Backuper
{
    public class FileProgressInfo
    {
        private string name;

        private readonly Hashtable mapiFileNames;

        public FileProgressInfo(Hashtable mapiFileNames, bool forMapi)
        {
            ForMapi = forMapi;
            this.mapiFileNames = mapiFileNames;
        }

        public long TotalBytes { get; set; }

        public long ProcessedBytes { get; set; }

        public long Retries { get; set; }

        private bool ForMapi { get; set; }

        /// <summary>
        /// A MAPI mapping wins first. Otherwise an existing path is cut to its file name, checking
        /// the disk on every read (for example "C:\a\b.txt" gives "b.txt"). Anything else,
        /// including null, is returned as stored.
        /// </summary>
        public string Name
        {
            get
            {
                var result = name;
                if (name != null)
                {
                    if (ForMapi && mapiFileNames.Contains(name))
                    {
                        result = (string)mapiFileNames[name];
                    }
                    else if (File.Exists(name))
                    {
                        result = new FileInfo(name).Name;
                    }
                }
                return result;
            }
            set
            {
                name = value;
            }
        }

        public string Fullname
        {
            get
            {
                if (ForMapi && name != null && mapiFileNames.Contains(name))
                {
                    return (string)mapiFileNames[name];
                }
                return name;
            }
        }
    }
}
