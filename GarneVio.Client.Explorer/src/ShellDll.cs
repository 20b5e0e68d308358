/*
 * The Windows shell, image-list and window-message calls the explorer makes. On Windows they go to
 * shell32, comctl32 and user32; on other hosts (Mono on Linux) they stand in for them: the system
 * image lists are blank icons and the tree/list messages are carried out on the managed controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GarneVio.Client.Explorer.Entities;
using TreeViewHitTestInfo = GarneVio.Client.Explorer.Entities.TreeViewHitTestInfo;
using ListViewHitTestInfo = GarneVio.Client.Explorer.Entities.ListViewHitTestInfo;

namespace GarneVio.Client.Explorer
{
    public static class ShellDll
    {
        public enum CSIDL
        {
            DESKTOP = 0x0000,
            CONTROLS = 0x0003,
            PERSONAL = 0x0005,
            BITBUCKET = 0x000a,
            DESKTOPDIRECTORY = 0x0010,
            DRIVES = 0x0011,
            NETWORK = 0x0012
        }

        public const string DesktopGUID = "00021400-0000-0000-C000-000000000046";

        /// <summary>
        /// The sequential layout and CharSet.Auto match the native structure and the Auto imports,
        /// so both strings are marshalled as fixed buffers of 260 and 80 characters in the same
        /// width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public int dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        /// <summary>
        /// Passed as the size argument of SHGetFileInfo so the native call knows how much of the
        /// structure it may fill.
        /// </summary>
        public static readonly int cbFileInfo = Marshal.SizeOf(typeof(SHFILEINFO));

        /// <summary>
        /// Only these flag bits are examined by StandInFileInfo to decide which fields and return
        /// value to fake.
        /// </summary>
        private const int SHGFI_SYSICONINDEX = 0x4000, SHGFI_SMALLICON = 0x1, SHGFI_ICON = 0x100;
        private const int TVM_SETITEM = 0x110D, TVIF_STATE = 0x8;
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        private static readonly Dictionary<IntPtr, int> standInListCounts = new Dictionary<IntPtr, int>();
        private static IntPtr blankIcon;

        public static bool Is2KOrAbove()
        {
            // Other hosts always report false, whatever version number they carry.
            return IsWindows && Environment.OSVersion.Version.Major >= 5;
        }

        public static IntPtr SHGetFileInfo(string path, int attributes, ref SHFILEINFO info, int size, int flags)
        {
            return IsWindows ? Native.SHGetFileInfo(path, attributes, ref info, size, flags) : StandInFileInfo(ref info, flags);
        }

        public static IntPtr SHGetFileInfo(IntPtr pidl, int attributes, ref SHFILEINFO info, int size, int flags)
        {
            return IsWindows ? Native.SHGetFileInfo(pidl, attributes, ref info, size, flags) : StandInFileInfo(ref info, flags);
        }

        public static IntPtr ImageList_GetIcon(IntPtr imageList, int index, int flags)
        {
            return IsWindows ? Native.ImageList_GetIcon(imageList, index, flags) : BlankIcon();
        }

        public static int ImageList_ReplaceIcon(IntPtr imageList, int index, IntPtr icon)
        {
            if (IsWindows)
                return Native.ImageList_ReplaceIcon(imageList, index, icon);
            lock (standInListCounts)
            {
                int count;
                standInListCounts.TryGetValue(imageList, out count);
                standInListCounts[imageList] = Math.Max(count, 2) + 1;
                return Math.Max(count, 2);
            }
        }

        public static bool DestroyIcon(IntPtr icon)
        {
            // Off Windows this returns true without freeing anything, which keeps the shared blank
            // icon valid after callers destroy what they were given.
            return !IsWindows || Native.DestroyIcon(icon);
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam)
        {
            // Off Windows every message with a plain lParam, such as TVM_SETIMAGELIST, is dropped
            // and reports 0.
            return IsWindows ? Native.SendMessage(hWnd, msg, wParam, lParam) : 0;
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref TreeViewItem item)
        {
            if (IsWindows)
                return Native.SendMessage(hWnd, msg, wParam, ref item);
            var treeView = Control.FromHandle(hWnd) as TreeView;
            TreeNode node = treeView == null ? null : TreeNode.FromHandle(treeView, item.hItem);
            if (msg != TVM_SETITEM || node == null || (item.mask & TVIF_STATE) == 0)
                return 0;
            // Shifting by 12 takes the state-image index from the bits covered by
            // TVIS_STATEIMAGEMASK. For example, a state of 0x2000 gives index 2.
            node.StateImageIndex = item.state >> 12;
            return 1;
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref TreeViewHitTestInfo info)
        {
            if (IsWindows)
                return Native.SendMessage(hWnd, msg, wParam, ref info);
            var treeView = Control.FromHandle(hWnd) as TreeView;
            System.Windows.Forms.TreeViewHitTestInfo hit = treeView?.HitTest(info.pt.x, info.pt.y);
            if (hit?.Node == null)
                return 0;
            info.hItem = hit.Node.Handle;
            // Only the state-icon flag is reported. Every other hit location yields 0.
            info.flags = hit.Location == TreeViewHitTestLocations.StateImage ? TreeViewHitTestFlags.TVHT_ONITEMSTATEICON : 0;
            // Like the native TVM_HITTEST, this returns the hit node's handle as the result, and 0
            // when nothing is hit.
            return info.hItem.ToInt32();
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref ListViewHitTestInfo info)
        {
            if (IsWindows)
                return Native.SendMessage(hWnd, msg, wParam, ref info);
            var listView = Control.FromHandle(hWnd) as ListView;
            System.Windows.Forms.ListViewHitTestInfo hit = listView?.HitTest(info.pt.x, info.pt.y);
            // A miss returns -1, as LVM_HITTEST does. A hit returns the item's index.
            if (hit?.Item == null)
                return -1;
            info.flags = hit.Location == ListViewHitTestLocations.StateImage ? ListViewHitTestFlags.LVHT_ONITEMSTATEICON : 0;
            return hit.Item.Index;
        }

        private static IntPtr StandInFileInfo(ref SHFILEINFO info, int flags)
        {
            info.iIcon = 0;
            info.hIcon = (flags & SHGFI_ICON) != 0 ? BlankIcon() : IntPtr.Zero;
            // With SHGFI_SYSICONINDEX the return value acts as a fake image-list handle: flags
            // 0x4001 give 1 (small) and 0x4000 gives 2 (large). Without that flag it returns 1 as
            // a non-zero success.
            return (flags & SHGFI_SYSICONINDEX) == 0 ? new IntPtr(1) : new IntPtr((flags & SHGFI_SMALLICON) != 0 ? 1 : 2);
        }

        private static IntPtr BlankIcon()
        {
            if (blankIcon == IntPtr.Zero)
                blankIcon = new Bitmap(16, 16).GetHicon();
            return blankIcon;
        }

        /// <summary>
        /// These are reached only when IsWindows is true, so the Windows DLLs are never bound on
        /// other hosts.
        /// </summary>
        private static class Native
        {
            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SHGetFileInfo(string path, int attributes, ref SHFILEINFO info, int size, int flags);

            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SHGetFileInfo(IntPtr pidl, int attributes, ref SHFILEINFO info, int size, int flags);

            [DllImport("comctl32.dll")]
            public static extern IntPtr ImageList_GetIcon(IntPtr imageList, int index, int flags);

            [DllImport("comctl32.dll")]
            public static extern int ImageList_ReplaceIcon(IntPtr imageList, int index, IntPtr icon);

            [DllImport("user32.dll")]
            public static extern bool DestroyIcon(IntPtr icon);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref TreeViewItem item);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref TreeViewHitTestInfo info);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref ListViewHitTestInfo info);
        }
    }
}
