/*
 * Builds the relative paths under which MAPI backups are stored, and maps local paths in the temp
 * directory's MAPI folder onto them. It also offers small XML helpers for copying nodes and adding
 * attributes.
 */
using System;
using System.Xml;
using MAPIPlugin.Helpers;

namespace GarneVio.Plugins.MAPI
{
    /// <summary>
    /// Where MAPI backups are kept: locally in the temp directory's MAPI folder, on the server in MAPI\,
    /// both laid out as Stores\{store}\Mailboxes\{mailbox}\Folders\ (or Public Folders\{folder}\Folders\).
    /// </summary>
    public static class MAPIHelper
    {
        /// <summary>
        /// The trailing backslash is part of the constant, so every server path built below starts
        /// with MAPI\ and the parts join without adding separators.
        /// </summary>
        private const string MapiFolder = "MAPI\\";

        /// <summary>
        /// Strips any trailing slashes or backslashes, then adds exactly one backslash; e.g.
        /// C:\Temp\ gives C:\Temp\MAPI\.
        /// </summary>
        public static string GetTempMAPIDirectory(string tempDirectory) { return tempDirectory.TrimEnd('\\', '/') + "\\" + MapiFolder; }

        /// <summary>The server path of a local directory in the temp directory's MAPI folder.</summary>
        public static string GetPathForServer(string tempDirectory, string localDirectory)
        {
            string local = GetTempMAPIDirectory(tempDirectory);
            // Case-insensitive prefix match; e.g. temp C:\Temp and local c:\temp\MAPI\Stores\S1\
            // gives MAPI\Stores\S1\. C:\Temp\MAPI without a trailing backslash, or any path
            // outside the folder, comes back unchanged.
            return localDirectory.StartsWith(local, StringComparison.OrdinalIgnoreCase) ? MapiFolder + localDirectory.Substring(local.Length) : localDirectory;
        }

        public static string Server_GetMAPIDirectory() { return MapiFolder; }
        public static string Server_GetStoresDirectory() { return MapiFolder + "Stores\\"; }
        public static string Server_GetMailboxesDirectory(string store) { return Server_GetStoresDirectory() + store + "\\Mailboxes\\"; }
        public static string Server_GetPublicFoldersDirectory(string store) { return Server_GetStoresDirectory() + store + "\\Public Folders\\"; }
        public static string Server_GetMailboxDirectory(string store, string mailbox) { return Server_GetMailboxesDirectory(store) + mailbox + "\\"; }
        public static string Server_GetPublicFolderDirectory(string store, string folder) { return Server_GetPublicFoldersDirectory(store) + folder + "\\"; }
        /// <summary>
        /// Each level appends to the one above; e.g. store S1 and mailbox M gives
        /// MAPI\Stores\S1\Mailboxes\M\Folders\.
        /// </summary>
        public static string Server_GetMailboxFoldersDirectory(string store, string mailbox) { return Server_GetMailboxDirectory(store, mailbox) + "Folders\\"; }
        public static string Server_GetPublicFolderFoldersDirectory(string store, string folder) { return Server_GetPublicFolderDirectory(store, folder) + "Folders\\"; }

        /// <summary>
        /// Only the extension is checked, case-insensitively.
        /// </summary>
        public static bool IsPstFile(string path) { return path.EndsWith(".pst", StringComparison.OrdinalIgnoreCase); }

        /// <summary>
        /// A deep ImportNode copies the node and its subtree into the parent's document, so a node
        /// from another XmlDocument can be appended.
        /// </summary>
        public static XmlNode NodeAppendCopy(XmlNode parent, XmlNode node) { return parent.AppendChild(parent.OwnerDocument.ImportNode(node, true)); }

        public static void CreateAttributes(XmlNode node, object[][] attributes)
        {
            // Each inner array is a name/value pair: element 0 is cast to string and element 1 is
            // passed as the value. An array with fewer than two elements throws.
            foreach (object[] attribute in attributes) Global.CreateAttribute(node, (string)attribute[0], attribute[1]);
        }
    }
}
