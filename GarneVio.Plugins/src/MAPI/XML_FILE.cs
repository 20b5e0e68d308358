using System;

namespace GarneVio.Plugins.MAPI
{
    public struct XML_FILE
    {
        /// <summary>
        /// If TRUE this is located in the Mailboxes XML store.
        /// Otherwise this is located in the PublicFolders XML store
        /// </summary>
        public Boolean ForMailboxes;

        /// <summary>
        /// Local (on cloud) directory where the XML file is stored
        /// </summary>
        public String LocalDirectory;

        /// <summary>
        /// XML Filename. This is not fully qualified
        /// Example: <code>e00000001.xml</code>
        /// </summary>
        public String FileName;

        /// <summary>
        /// StoreID of the mailbox that this XML file represents
        /// </summary>
        public String StoreID;
    }
}
