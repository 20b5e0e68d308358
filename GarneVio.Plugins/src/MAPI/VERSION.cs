/*
 * Serializable record of one stored version: its number, timestamps, size, retention value and
 * source computer, plus the store and folder names under which mailbox or public-folder data is
 * kept.
 */
using System;

namespace GarneVio.Plugins.MAPI
{
    [Serializable()]
    public struct VERSION
    {
        /// <summary>
        /// Version #
        /// </summary>
        public UInt32 Number;
        public DateTime Created;
        public DateTime Modified;
        public Int64 Size;
        public Int32 RetentionValue;
        public String ComputerName;
        public String StoreFolderName;
        public Boolean ForMailboxes;
        public String MailboxFolderName;       // physical path    Ex: "C:\\TEMP\\Server\\MailboxStore\\Emails\\Store\\Media"
        public String PublicFolderFolderName;  // physical path    Ex: "C:\\TEMP\\Server\\PublicFolderStore\\PublicFolders\\Store\\Media"

    };
}
