/*
 * An item of the shell namespace the explorer browses: the desktop, My Computer, its drives and the
 * folders and files below them. Built here on the file system (System.IO), so it behaves alike on
 * Windows and on Mono; the shell's virtual folders keep their "::{CLSID}" parsing names. Children
 * are read once and kept until a refresh reads them anew, so the tree and the list share the same
 * items and their check states.
 */
using System;
using System.Collections;
using System.IO;
using GarneVio.Client.Shared.Common;

namespace GarneVio.Client.Explorer
{
    /// <summary>
    /// Represents one shell item. Folder children are read lazily into two lists that are kept
    /// until a refresh. CompareTo sorts virtual items (those with a CSIDL) ahead of file-system
    /// items, then orders by display name.
    /// </summary>
    public class CShItem : IComparable
    {
        /// <summary>
        /// Display name that Load gives the My Computer item it creates under the desktop.
        /// </summary>
        public static string strMyComputer = "My Computer";
        /// <summary>
        /// Placed inside the "::{...}" parsing name of the My Computer item that Load creates.
        /// </summary>
        private const string MyComputerGUID = "20D04FE0-3AEA-1069-A2D8-08002B30309D";
        /// <summary>
        /// Created on first use by GetDeskTop. Every later call returns this same instance, so the
        /// desktop's cached children and their check states are shared by all callers.
        /// </summary>
        private static CShItem desktop;

        /// <summary>
        /// Null for file-system items. For virtual items it holds their CSIDL, which IsFileSystem,
        /// GetMyComputer and Load branch on.
        /// </summary>
        private readonly ShellDll.CSIDL? special;
        /// <summary>
        /// Both lists stay null until the first GetDirectories or GetItems call. Load always
        /// replaces them together.
        /// </summary>
        private ArrayList directories, items;

        public CShItem(string path) : this(path, null)
        {
        }

        /// <summary>
        /// Uses a DirectoryInfo when the path is an existing directory and a FileInfo otherwise. A
        /// path that does not exist therefore becomes a file whose dates and Length keep their
        /// default values.
        /// </summary>
        private CShItem(string path, CShItem parent)
        {
            Path = path;
            Parent = parent;
            FileSystemInfo info = Directory.Exists(path) ? new DirectoryInfo(path) : (FileSystemInfo)new FileInfo(path);
            IsFolder = info is DirectoryInfo;
            // A folder is a disk only when it is its own root. "C:\" has root "C:\" and counts as
            // a disk, while "C:\Data" has the same root but does not.
            IsDisk = IsFolder && System.IO.Path.GetPathRoot(path) == path;
            DisplayName = IsDisk ? path : info.Name;
            if (info.Exists)
            {
                // Disks are never reported as hidden, whatever attributes their root carries.
                IsHidden = !IsDisk && (info.Attributes & FileAttributes.Hidden) != 0;
                CreationTime = info.CreationTime;
                LastWriteTime = info.LastWriteTime;
                Length = IsFolder ? 0 : ((FileInfo)info).Length;
            }
            // Links are recognised by the ".lnk" extension alone, case-insensitively, and only for
            // files.
            IsLink = !IsFolder && path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase);
            // For example, "report.pdf" has the extension ".pdf", which becomes "PDF File". A file
            // with no extension gives " File", which Trim reduces to "File".
            TypeName = IsFolder ? "File folder" : (info.Extension.TrimStart('.').ToUpperInvariant() + " File").Trim();
        }

        /// <summary>
        /// Virtual item with no file-system backing. Its Path is "::{" + guid + "}", and its dates
        /// and Length stay at their defaults.
        /// </summary>
        private CShItem(ShellDll.CSIDL csidl, string guid, string displayName, CShItem parent)
        {
            special = csidl;
            Path = "::{" + guid + "}";
            DisplayName = displayName;
            TypeName = "System Folder";
            IsFolder = true;
            Parent = parent;
        }

        public string Path { get; private set; }
        public string DisplayName { get; private set; }
        public string TypeName { get; private set; }
        public CShItem Parent { get; private set; }
        public bool IsFolder { get; private set; }
        public bool IsDisk { get; private set; }
        public bool IsHidden { get; private set; }
        public bool IsLink { get; private set; }
        /// <summary>
        /// IsShared is always false, PIDL is always zero and clsPidl simply returns Path.
        /// </summary>
        public bool IsShared { get { return false; } }
        public bool IsFileSystem { get { return special == null; } }
        public long Length { get; private set; }
        public DateTime CreationTime { get; private set; }
        public DateTime LastWriteTime { get; private set; }
        public IntPtr PIDL { get { return IntPtr.Zero; } }
        public string clsPidl { get { return Path; } }
        /// <summary>
        /// Indexes into the explorer's image list: 3 and 4 for closed and open folders, 0 for
        /// files.
        /// </summary>
        public int IconIndexNormal { get { return IsFolder ? 3 : 0; } }
        public int IconIndexOpen { get { return IsFolder ? 4 : 0; } }
        /// <summary>
        /// Written by the explorer. The tree and the list hold the same item objects, so a state
        /// set through one is seen by the other.
        /// </summary>
        public CheckBoxStates CheckBoxState { get; set; }

        public static CShItem GetDeskTop()
        {
            return desktop ?? (desktop = new CShItem(ShellDll.CSIDL.DESKTOP, ShellDll.DesktopGUID, "Desktop", null));
        }

        /// <summary>
        /// DESKTOP and DRIVES return the shared instances. NETWORK, BITBUCKET and CONTROLS build a
        /// new virtual item on each call, using the enum name as both its guid and display name.
        /// Any other value is cast to Environment.SpecialFolder, whose values are the shell's CSIDL
        /// numbers, and becomes a file-system item for that folder's path.
        /// </summary>
        public static CShItem GetCShItem(ShellDll.CSIDL csidl, bool isHomeProfile)
        {
            switch (csidl)
            {
                case ShellDll.CSIDL.DESKTOP:
                    return GetDeskTop();
                case ShellDll.CSIDL.DRIVES:
                    return GetMyComputer();
                case ShellDll.CSIDL.NETWORK:
                case ShellDll.CSIDL.BITBUCKET:
                case ShellDll.CSIDL.CONTROLS:
                    return new CShItem(csidl, csidl.ToString(), csidl.ToString(), GetDeskTop());
                default:
                    return new CShItem(Environment.GetFolderPath((Environment.SpecialFolder)csidl));
            }
        }

        /// <summary>
        /// Loads the desktop's children if needed and returns the child whose CSIDL is DRIVES, or
        /// null if there is none.
        /// </summary>
        private static CShItem GetMyComputer()
        {
            foreach (CShItem item in GetDeskTop().GetDirectories(false, false))
                if (item.special == ShellDll.CSIDL.DRIVES)
                    return item;
            return null;
        }

        /// <summary>
        /// A refresh reloads both lists with new item objects, so check states set on the old
        /// children do not carry over.
        /// </summary>
        public ArrayList GetDirectories(bool refresh, bool isHomeProfile)
        {
            if (directories == null || refresh)
                Load();
            return directories;
        }

        public ArrayList GetItems(bool refresh, bool isHomeProfile)
        {
            if (items == null || refresh)
                Load();
            return items;
        }

        /// <summary>
        /// The desktop gets My Computer followed by the contents of the desktop directory. My
        /// Computer gets only fixed drives that are ready. A file-system folder gets its subfolders
        /// and its files. Files and other virtual items end up with two empty lists.
        /// </summary>
        private void Load()
        {
            directories = new ArrayList();
            items = new ArrayList();
            if (special == ShellDll.CSIDL.DESKTOP)
                directories.Add(new CShItem(ShellDll.CSIDL.DRIVES, MyComputerGUID, strMyComputer, this));
            if (special == ShellDll.CSIDL.DRIVES)
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                    if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                        directories.Add(new CShItem(drive.Name, this));
                return;
            }
            // Selects the directory to list: the desktop directory for the desktop, the item's own
            // path for a file-system folder, and null otherwise.
            string folder = special == ShellDll.CSIDL.DESKTOP ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) : (IsFolder && special == null ? Path : null);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            // An access or I/O error stops the listing but keeps what was already added. If
            // GetFiles throws, the subfolders already found remain and the file list stays empty.
            try
            {
                foreach (string path in Directory.GetDirectories(folder))
                    directories.Add(new CShItem(path, this));
                foreach (string path in Directory.GetFiles(folder))
                    items.Add(new CShItem(path, this));
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Returns -1 when this item is virtual and the other is a file system item, and 1 in the
        /// opposite case. Otherwise it compares display names case-insensitively in the current
        /// culture, so "Apps" sorts before "data".
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = (CShItem)obj;
            if (IsFileSystem != other.IsFileSystem)
                return IsFileSystem ? 1 : -1;
            return string.Compare(DisplayName, other.DisplayName, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
