/*
 * Wraps the Windows shell's system image lists and copies icons out of them into managed ImageList
 * objects that Windows Forms views can hold. One instance is built once through the static field;
 * its constructor fetches the small and large system list handles and prepares the managed lists.
 * GetIconIndex, GetServerIconIndex and the AddImageList methods then append pictures and return
 * the index each view should use. The local, restore and server views each keep their own list and
 * index map, so one picture can have different numbers in each view. SetListViewImageList and
 * SetTreeViewImageList instead attach the raw system or state list handles to a control by window
 * message.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using GarneVio.Resources;
using GarneVio.KnownObjects;
using GarneVio.Diagnostics;
using GarneVio.Client.Shared.SystemCore;
using Microsoft.VisualBasic;
using System.Collections;

namespace GarneVio.Client.Explorer
{
    /// <summary>
    /// Keeps the system and application image lists used by the explorer views.
    /// </summary>
    public class SystemImageListManager
    {
        #region Interop declarations

        /// <summary>
        /// Message and list identifiers matching the Win32 common-control headers; they are sent
        /// raw through SendMessage, so the values must match what the list and tree controls
        /// expect.
        /// </summary>
        public const int LVM_FIRST = 4096;
        public const int LVM_SETIMAGELIST = LVM_FIRST + 3;
        public const int LVM_HITTEST = LVM_FIRST + 18;

        public const int LVSIL_NORMAL = 0;
        public const int LVSIL_SMALL = 1;
        public const int LVSIL_STATE = 2;

        public const int TV_FIRST = 0x1100;
        public const int TVM_SETIMAGELIST = TV_FIRST + 9;
        public const int TVM_GETITEM = TV_FIRST + 12;
        public const int TVM_SETITEM = TV_FIRST + 13;
        public const int TVM_HITTEST = TV_FIRST + 17;

        public const int TVSIL_NORMAL = 0;
        public const int TVSIL_STATE = 2;       // Display state icons

        /// <summary>
        /// Numbers for check-box pictures, meant for a state image list; Win32 keeps an item's
        /// state image number in bits 12 to 15 of its state (the TVIS_STATEIMAGEMASK bits), so
        /// number 2 is written as 0x2000.
        /// </summary>
        public const int IMG_CHECKBOX_NONE = 0;
        public const int IMG_CHECKBOX_UNCHECKED = 1;
        public const int IMG_CHECKBOX_CHECKED = 2;
        public const int IMG_CHECKBOX_INDETERMINATE = 3;
        public const int IMG_CHECKBOX_UNPROC_UNCHECKED = 4;
        public const int IMG_CHECKBOX_UNPROC_CHECKED = 5;
        public const int IMG_CHECKBOX_IMPLICIT_CHECKED = 6;

        public const int TVIF_STATE = 0x8;
        public const int TVIF_HANDLE = 0x10;
        public const int TVIS_STATEIMAGEMASK  = 0xF000;

        /// <summary>
        /// Hit-test result bits meaning the point lies on an item's state icon, as reported in the
        /// flags field of TreeViewHitTestInfo and ListViewHitTestInfo.
        /// </summary>
        public const int TVHT_ONITEMSTATEICON = 0x0040;
        public const int LVHT_ONITEMSTATEICON = 8;

        #endregion //Interop declarations

        #region member variables

        /// <summary>
        /// Lets Initializer run its work only once.
        /// </summary>
        bool m_Initialized = false;

        /// <summary>
        /// These are the shell's system image lists for this process, not private copies, so icons
        /// appended to them by GetIconIndex are seen by every control given these handles.
        /// </summary>
        private IntPtr m_smImgList = IntPtr.Zero;				//System Image List Handle(small icon)
        private IntPtr m_lgImgList = IntPtr.Zero;				//System Image List Handle(large icon)
        /// <summary>
        /// Both state handles start as IntPtr.Zero and change only through the hSmallStateList and
        /// hLargeStateList setters.
        /// </summary>
        private IntPtr m_smSttList = IntPtr.Zero;				//SystemState Image List Handle(small icon)
        private IntPtr m_lgSttList = IntPtr.Zero;				//SystemState Image List Handle(large icon)

        /// <summary>
        /// Maps the key built in GetIconIndex (system icon index times 256 plus overlay bits) to
        /// the system-list index that holds that picture.
        /// </summary>
        private Hashtable m_Table = new Hashtable(128);  //Hash table; to Keep the track of the added icons
        /// <summary>
        /// Both map the same key to a position in m_imgList or m_imgListForRestore, so the local
        /// and restore views number their icons independently.
        /// </summary>
        private Hashtable m_IconIndexes = new Hashtable(); //Hash table to Keep the track of the added icon indexes
        private Hashtable m_IconIndexesForRestore = new Hashtable(); //Hash table to Keep the track of the added icon indexes for the restore view
        /// <summary>
        /// Besides extensions, AddImageListToServerList stores keys that are index numbers written
        /// as text.
        /// </summary>
        private Hashtable m_ServerIconIndexes = new Hashtable(); //Hash table to Keep the track of the added server icon indexes (key = extension)
        ImageList m_imgList = new System.Windows.Forms.ImageList();
        ImageList m_imgListForRestore = new System.Windows.Forms.ImageList();
        ImageList m_serverImgList = new System.Windows.Forms.ImageList();
        ImageList m_serverLargeImgList = new System.Windows.Forms.ImageList();
        ImageList m_imgLargeList = new System.Windows.Forms.ImageList();
        ImageList m_imgLargeListForRestore = new System.Windows.Forms.ImageList();
        /// <summary>
        /// Next free positions in m_imgList and m_imgListForRestore; GetIconIndex and the
        /// AddImageList methods both draw from these counters, so one sequence of indexes is shared
        /// by both kinds of caller.
        /// </summary>
        private int maxIconIndex = 0;
        private int maxIconIndexForRestore = 0;
        /// <summary>
        /// Maps a "large::small" key of shell icon indexes to the first extension that produced it,
        /// so GetServerIconIndex can reuse one picture for several extensions. Created in
        /// Initializer, which must run before GetServerIconIndex reads its Count.
        /// </summary>
        Hashtable deduplicatedIcons = null;
        /// <summary>
        /// Serializes the paired appends to the small and large system lists in GetIconIndex.
        /// </summary>
        System.Threading.Mutex m_Mutex = new System.Threading.Mutex();
        /// <summary>
        /// cacheHitCount counts cache hits in GetIconIndex; plainIconKeyCount counts overlay-free keys stored without
        /// adding a picture.
        /// </summary>
        private int cacheHitCount = 0;                           //For Statistics purpose only!
        private int plainIconKeyCount = 0;                           //For Statistics purpose only!

        #endregion //member variables

        #region Singleton

        /// <summary>
        /// Built when the type is first used; an exception thrown by Initializer then surfaces as a
        /// TypeInitializationException on any access to Instance.
        /// </summary>
        static readonly SystemImageListManager m_instance = new SystemImageListManager();

        /// <summary>
        /// Private by default, so Instance is the only way to reach the lists.
        /// </summary>
        SystemImageListManager()
        {
            Initializer();
        }

        #endregion // Singleton

        #region SystemImageListManager

        /// <summary>
        /// Initializes the Image lists.
        /// </summary>
        void Initializer()
        {
            if (m_Initialized) return;

            // SHGFI_USEFILEATTRIBUTES lets the shell answer for ".txt" without any such file
            // existing; with SHGFI_SYSICONINDEX the return value is the handle of the whole system
            // image list, not of one icon.
            int flags = 0x4011; // SHGFI_SYSICONINDEX | SHGFI_USEFILEATTRIBUTES | SHGFI_SMALLICON
            ShellDll.SHFILEINFO shinfo = new ShellDll.SHFILEINFO();

            //Create SMALL System Image list
            m_smImgList = ShellDll.SHGetFileInfo(".txt", 128, ref shinfo, ShellDll.cbFileInfo, flags); // 128 = FILE_ATTRIBUTE_NORMAL
            if (m_smImgList.Equals(IntPtr.Zero))
                throw new Exception("Failed to create Small ImageList");
            //Create LARGE System Image list
            flags = 0x4010; // SHGFI_SYSICONINDEX | SHGFI_USEFILEATTRIBUTES | SHGFI_LARGEICON

            ShellDll.SHFILEINFO shinfo2 = new ShellDll.SHFILEINFO();
            // Without SHGFI_SMALLICON the same query returns the large system list.
            m_lgImgList = ShellDll.SHGetFileInfo(".txt", 128, ref shinfo2, ShellDll.cbFileInfo, flags);
            if (m_lgImgList.Equals(IntPtr.Zero))
                throw new Exception("Failed to create Large ImageList");

            deduplicatedIcons = new Hashtable();

            // The managed lists use 32-bit colour so the alpha channel of shell icons is kept; the
            // small views use 16x16 and m_imgLargeList 32x32.
            m_imgList.ColorDepth = ColorDepth.Depth32Bit;
            m_imgList.ImageSize = new Size(16, 16);
            m_imgList.TransparentColor = Color.Transparent;

            m_imgListForRestore.ColorDepth = ColorDepth.Depth32Bit;
            m_imgListForRestore.ImageSize = new Size(16, 16);
            m_imgListForRestore.TransparentColor = Color.Transparent;

            // The server lists are replaced by lists loaded from application resources, so they
            // may already hold pictures; GetServerIconIndex and AddImageListToServerList append
            // after those.
            m_serverImgList = (ImageList)ResellerResources.Instance.GetViewImageList("View.RemoteView.RemoteFilesSmall");
            m_serverLargeImgList = (ImageList)ResellerResources.Instance.GetViewImageList("View.RemoteView.RemoteFilesLarge");

            m_imgLargeList.ColorDepth = ColorDepth.Depth32Bit;
            m_imgLargeList.ImageSize = new Size(32, 32);
            m_imgLargeList.TransparentColor = Color.Transparent;

            m_imgLargeListForRestore.ColorDepth = ColorDepth.Depth32Bit;
            m_imgLargeListForRestore.ImageSize = new Size(32, 32);
            m_imgLargeListForRestore.TransparentColor = Color.Transparent;

            m_Initialized = true;
        }

        #endregion // SystemImageListManager

        #region properties

        /// <summary>
        /// Raw handles for SendMessage or ImageList_* calls; the managed ImageList properties below
        /// hold pictures read out of these lists.
        /// </summary>
        public IntPtr hSmallImageList
        {
            get
            {
                return m_smImgList;
            }
        }

        public IntPtr hLargeImageList
        {
            get
            {
                return m_lgImgList;
            }
        }

        /// <summary>
        /// Must be assigned before calling SetListViewImageList or SetTreeViewImageList with
        /// forStateImages, or IntPtr.Zero is sent to the control.
        /// </summary>
        public IntPtr hSmallStateList
        {
            get
            {
                return m_smSttList;
            }
            set
            {
                m_smSttList = value;
            }
        }

        public IntPtr hLargeStateList
        {
            get
            {
                return m_lgSttList;
            }
            set
            {
                m_lgSttList = value;
            }
        }

        /// <summary>
        /// Asks ShellDll on every read; the result is not cached.
        /// </summary>
        public bool isWin2000
        {
            get
            {
                return ShellDll.Is2KOrAbove();
            }
        }

        public static SystemImageListManager Instance
        {
            get
            {
                return m_instance;
            }
        }

        /// <summary>
        /// Positions here come from GetIconIndex with forRestoreView set and from
        /// AddImageListForRestore.
        /// </summary>
        public ImageList imageListForRestore
        {
            get
            {
                return m_imgListForRestore;
            }
        }

        /// <summary>
        /// Positions here come from GetIconIndex without forRestoreView and from AddImageList.
        /// </summary>
        public ImageList imageList
        {
            get
            {
                return m_imgList;
            }
        }

        /// <summary>
        /// Positions here come from GetServerIconIndex and AddImageListToServerList, which add to
        /// this list and serverLargeImgList together, so one index is valid in both.
        /// </summary>
        public ImageList serverImageList
        {
            get
            {
                return m_serverImgList;
            }
        }

        public ImageList serverLargeImgList
        {
            get
            {
                return m_serverLargeImgList;
            }
        }

        /// <summary>
        /// Gets one 32x32 picture for every picture added by GetIconIndex without forRestoreView
        /// or by AddImageList, so positions match imageList.
        /// </summary>
        public ImageList imageLargeList
        {
            get
            {
                return m_imgLargeList;
            }
        }

        /// <summary>
        /// Gets one 32x32 picture for every picture added by GetIconIndex with forRestoreView or
        /// by AddImageListForRestore, so positions match imageListForRestore.
        /// </summary>
        public ImageList imageLargeListForRestore
        {
            get
            {
                return m_imgLargeListForRestore;
            }
        }

        #endregion // properties

        #region  public_methods 

        /// <summary>
        /// Get the server ImageList Index of the specified File/Folder
        /// </summary>
        /// <param name="extension">extension of the file (with .(dot)) or a name for folder.</param>
        /// <returns>Integer indicating the server ImageList Index.</returns>
        public int GetServerIconIndex(string extension)
        {
            // Fast path: an extension seen before returns its stored index without asking the
            // shell.
            if (m_ServerIconIndexes.Contains(extension))
            {
                return (int)m_ServerIconIndexes[extension];
            }

            // SHGFI_ICON makes the shell create icon handles in shinfo.hIcon and shinfo2.hIcon,
            // which are destroyed before returning; the iIcon fields give positions in the system
            // lists.
            int flags = 0x4110; // SHGFI_SYSICONINDEX | SHGFI_ICON | SHGFI_USEFILEATTRIBUTES
            ShellDll.SHFILEINFO shinfo = new ShellDll.SHFILEINFO();
            ShellDll.SHFILEINFO shinfo2 = new ShellDll.SHFILEINFO();

            int iAttribute = 128; // FILE_ATTRIBUTE_NORMAL

            // Without SHGFI_SMALLICON this call fills shinfo with large-icon data; the next call
            // fills shinfo2 with small-icon data.
            IntPtr hImgLarge = ShellDll.SHGetFileInfo(extension, iAttribute, ref shinfo, ShellDll.cbFileInfo, flags);

            IntPtr hImgSmall = ShellDll.SHGetFileInfo(extension, iAttribute, ref shinfo2, ShellDll.cbFileInfo, flags | 1); // 1 = SHGFI_SMALLICON

            int serverIconIndex = 0;

            // Example: once ".doc" has stored the key "12::12", a later extension whose shell
            // indexes are also 12 and 12 finds that key and takes .doc's server index instead of
            // adding a new picture.
            string iconKey = shinfo.iIcon + "::" + shinfo2.iIcon;
            if (deduplicatedIcons.Contains(iconKey))
            {
                // First, we check if icon index is already there, if exist, add correct index and skip the rest.
                serverIconIndex = (int)m_ServerIconIndexes[deduplicatedIcons[iconKey]];
            }
            else
            {
                // New pair of shell indexes (always so on the first call, when the table is empty), so store the key.
                deduplicatedIcons.Add(iconKey, extension);
            }

            // We add the icon only if the serverIconIndex is still 0 (which means it is a new icon).
            if (serverIconIndex == 0)
            {
                // ImageList_GetIcon creates a new icon handle from the system list entry, which is
                // destroyed once both pictures are added.
                IntPtr hSharedSmallIcon = ShellDll.ImageList_GetIcon(m_smImgList, shinfo2.iIcon, 0); // 0 = ILD_NORMAL
                m_serverImgList.Images.Add(Icon.FromHandle(hSharedSmallIcon));
                IntPtr hSharedIcon = ShellDll.ImageList_GetIcon(m_lgImgList, shinfo.iIcon, 0);
                m_serverLargeImgList.Images.Add(Icon.FromHandle(hSharedIcon));
                // Both server lists gained one entry together, so the position taken from the
                // small list's count is valid in the large list too.
                int iIcon = m_serverImgList.Images.Count - 1;
                // Hashtable.Add throws on a key already present; the fast path at the top keeps
                // this extension from being added twice.
                m_ServerIconIndexes.Add(extension, iIcon);
                ShellDll.DestroyIcon(hSharedSmallIcon);
                ShellDll.DestroyIcon(hSharedIcon);
                serverIconIndex = iIcon;
            }

            ShellDll.DestroyIcon(shinfo.hIcon);
            ShellDll.DestroyIcon(shinfo2.hIcon);

            return serverIconIndex;
        }

        /// <summary>
        /// Get the ImageList Indexes of the specified File/Folder
        /// </summary>
        /// <param name="item">Item passed as the CShItem type.</param>
        /// <returns>Integer indicating the ImageList Index.</returns>
        public int GetIconIndex(ref CShItem item, bool GetOpenIcon, bool GetSelectedIcon, bool forRestoreView)
        {
            bool hasOverlays = false;      //Extra Icons!
            int hSmall;
            int uFlags = 0x4108; // SHGFI_SYSICONINDEX | SHGFI_ICON | SHGFI_PIDL
            int iAttribute = 0;

            // Key layout: shell icon index times 256, with bit value 1 for a link overlay, 2 for
            // shared and 4 for selected. Example: index 5 as a shared link gives 5 * 256 = 1280,
            // then 1280 | 1 | 2 = 1283.
            int hash = (int) (GetOpenIcon ? item.IconIndexOpen * 256 : item.IconIndexNormal * 256);

            if (item.IsLink)
            {
                hash |= 1;                                              //with Link Icon!
                uFlags |= 0x8000;                                       // SHGFI_LINKOVERLAY
                hasOverlays = true;                                        //This have extra icons!
            }
            if (item.IsShared)
            {
                hash |= 2;                                              //with Shared Icon!
                uFlags |= 0x20;                                         // SHGFI_ADDOVERLAYS
                hasOverlays = true;                                        //This have extra icons!
            }
            if (GetSelectedIcon)
            {
                hash |= 4;                                              //with Selected Icon!
                uFlags |= 0x10000;                                      // SHGFI_SELECTED
                hasOverlays = true;
            }

            if (m_Table.ContainsKey(hash))
            {
                hSmall = (int)m_Table[hash];
                cacheHitCount++;
            }
            else
            {
                // With no overlays the plain picture is already in the system list, so its index
                // is the key divided by 256 (1280 / 256 = 5) and nothing is added.
                if (hasOverlays == false)
                {
                    hSmall = hash / 256;
                    m_Table[hash] = hSmall;
                    plainIconKeyCount++;
                }
                else
                {
                    // With overlays the shell is asked for an icon with the overlays drawn in,
                    // which is then appended to both system lists.
                    ShellDll.SHFILEINFO shinfo = new ShellDll.SHFILEINFO();
                    ShellDll.SHFILEINFO sinfo = new ShellDll.SHFILEINFO();

                    // Plain files are queried with SHGFI_USEFILEATTRIBUTES and
                    // FILE_ATTRIBUTE_NORMAL; disks and folders keep attributes 0.
                    if (item.IsFileSystem && !item.IsDisk && !item.IsFolder)
                    {
                        uFlags |= 0x10;
                        iAttribute = 128; // FILE_ATTRIBUTE_NORMAL
                    }

                    ShellDll.SHGetFileInfo(item.PIDL, iAttribute, ref shinfo, ShellDll.cbFileInfo, uFlags);
                    ShellDll.SHGetFileInfo(item.PIDL, iAttribute, ref sinfo, ShellDll.cbFileInfo, uFlags | 1); // 1 = SHGFI_SMALLICON

                    // ImageList_ReplaceIcon with -1 appends; holding the mutex across both appends
                    // keeps the two lists the same length, which the equality check below relies
                    // on.
                    m_Mutex.WaitOne();
                    hSmall = ShellDll.ImageList_ReplaceIcon(m_smImgList, -1, sinfo.hIcon);
                    int iLarge = ShellDll.ImageList_ReplaceIcon(m_lgImgList, -1, shinfo.hIcon);
                    m_Mutex.ReleaseMutex();

                    ShellDll.DestroyIcon(shinfo.hIcon);
                    ShellDll.DestroyIcon(sinfo.hIcon);

                    // A negative index or unequal positions throws, because the single stored
                    // index is used to read both the small and large lists.
                    if (hSmall < 0 || hSmall != iLarge)
                        throw new System.ApplicationException("Failed to add Icon for " + item.DisplayName);

                    m_Table[hash] = hSmall;
                }
            }

            // Each view copies the picture for a key once into its own list and records the next
            // counter value for it; a large copy goes into that view's own large list.
            if (forRestoreView && !m_IconIndexesForRestore.Contains(hash))
            {
                //Get the System Image icon to ImageList
                IntPtr hIcon = ShellDll.ImageList_GetIcon(m_smImgList, hSmall, 0); // 0 = ILD_NORMAL
                if (forRestoreView)
                {
                    m_imgListForRestore.Images.Add(Icon.FromHandle(hIcon));
                }
                else
                {
                    m_imgList.Images.Add(Icon.FromHandle(hIcon));
                }
                // The large picture is read at the same system index as the small one; the paired
                // appends above keep those positions matched.
                IntPtr hLargeIcon = ShellDll.ImageList_GetIcon(m_lgImgList, hSmall, 0);
                m_imgLargeListForRestore.Images.Add(Icon.FromHandle(hLargeIcon));

                ShellDll.DestroyIcon(hIcon);
                ShellDll.DestroyIcon(hLargeIcon);
                m_IconIndexesForRestore.Add(hash, maxIconIndexForRestore);
                maxIconIndexForRestore++;
            }
            if (!forRestoreView && !m_IconIndexes.Contains(hash))
            {
                //Get the System Image icon to ImageList
                IntPtr hIcon = ShellDll.ImageList_GetIcon(m_smImgList, hSmall, 0);
                if (forRestoreView)
                {
                    m_imgListForRestore.Images.Add(Icon.FromHandle(hIcon));
                }else{
                    m_imgList.Images.Add(Icon.FromHandle(hIcon));
                }
                IntPtr hLargeIcon = ShellDll.ImageList_GetIcon(m_lgImgList, hSmall, 0);
                m_imgLargeList.Images.Add(Icon.FromHandle(hLargeIcon));

                ShellDll.DestroyIcon(hIcon);
                ShellDll.DestroyIcon(hLargeIcon);
                m_IconIndexes.Add(hash, maxIconIndex);
                maxIconIndex++;
            }
            // The result is a position in m_imgList or m_imgListForRestore, not in the system
            // list.
            if(!forRestoreView) return (int)m_IconIndexes[hash];
            return (int)m_IconIndexesForRestore[hash];
        }

        /// <summary>
        /// Sets the System ImageList to the Specified ListView
        /// </summary>
        /// <param name="listView">The list view to set the image list on.</param>
        /// <param name="forLargeIcons">Indicates whether to set large or small image list.</param>
        /// <param name="forStateImages">Indicates whether to set state image list or normal.</param>
        public void SetListViewImageList(ListView listView, bool forLargeIcons, bool forStateImages)
        {
            // Starts with the large system list as LVSIL_NORMAL; forStateImages takes priority
            // over forLargeIcons, and only both false selects the small list.
            int wParam = LVSIL_NORMAL;
            IntPtr hSIL = m_lgImgList;

            if (forStateImages)
            {
                wParam = LVSIL_STATE;
                hSIL = m_smSttList;
            }				
            else if (!forLargeIcons)
            {
                wParam = LVSIL_SMALL;
                hSIL = m_smImgList;
            }

            // The control receives the shell's own list, so image indexes for it are system-list
            // indexes such as those in m_Table, not positions in m_imgList.
            ShellDll.SendMessage(listView.Handle, LVM_SETIMAGELIST, wParam, hSIL);

        }

        /// <summary>
        /// Appends each picture to m_imgList with the resource's unknown large icon as its 32x32
        /// partner, numbering from maxIconIndex so these indexes share one sequence with
        /// GetIconIndex. Example: with maxIconIndex at 10 and three pictures the result is {10, 11,
        /// 12}; an empty list returns an empty array.
        /// </summary>
        public int[] AddImageList(ImageList imgList)
        {
            int[] imgIndexes = new int[imgList.Images.Count];
            int i = 0;
            IntPtr hIconLarge = GraphicUtils.CreateIcon(ResellerResources.Instance.GetUnknownLargeIcon()).Handle;
            foreach (System.Drawing.Image img in imgList.Images)
            {
                IntPtr hIcon = GraphicUtils.CreateIcon(img).Handle;
                this.m_imgList.Images.Add(Icon.FromHandle(hIcon));
                this.m_imgLargeList.Images.Add(Icon.FromHandle(hIconLarge));
                imgIndexes[i] = maxIconIndex;
                i++;
                maxIconIndex++;
                ShellDll.DestroyIcon(hIcon);
            }

            return imgIndexes;
        }

        /// <summary>
        /// Same as AddImageList, but for the restore lists and their counter maxIconIndexForRestore.
        /// </summary>
        public int[] AddImageListForRestore(ImageList imgList)
        {
            int[] imgIndexes = new int[imgList.Images.Count];
            int i = 0;
            IntPtr hIconLarge = GraphicUtils.CreateIcon(ResellerResources.Instance.GetUnknownLargeIcon()).Handle;
            foreach (System.Drawing.Image img in imgList.Images)
            {
                IntPtr hIcon = GraphicUtils.CreateIcon(img).Handle;
                this.m_imgListForRestore.Images.Add(Icon.FromHandle(hIcon));
                this.m_imgLargeListForRestore.Images.Add(Icon.FromHandle(hIconLarge));
                imgIndexes[i] = maxIconIndexForRestore;
                i++;
                maxIconIndexForRestore++;
                ShellDll.DestroyIcon(hIcon);
            }

            return imgIndexes;
        }

        /// <summary>
        /// Each position is taken from the server list's count, as in GetServerIconIndex, and
        /// stored under its own number as text ("7" for position 7); Hashtable.Add throws if that
        /// text is already a key.
        /// </summary>
        public int[] AddImageListToServerList(ImageList imgList)
        {
            int[] imgIndexes = new int[imgList.Images.Count];
            int i = 0;
            IntPtr hIconLarge = GraphicUtils.CreateIcon(ResellerResources.Instance.GetUnknownLargeIcon()).Handle;
            foreach (System.Drawing.Image img in imgList.Images)
            {
                IntPtr hIcon = GraphicUtils.CreateIcon(img).Handle;
                this.m_serverImgList.Images.Add(Icon.FromHandle(hIcon));
                this.m_serverLargeImgList.Images.Add(Icon.FromHandle(hIconLarge));
                int iIcon = this.m_serverImgList.Images.Count - 1;
                this.m_ServerIconIndexes.Add(iIcon.ToString(), iIcon);
                imgIndexes[i++] = iIcon;
                ShellDll.DestroyIcon(hIcon);
            }

           return imgIndexes;
        }

        /// <summary>
        /// Sets the System ImageList to the Specified TreeView
        /// </summary>
        /// <param name="treeView">The tree view to set the image list on.</param>
        /// <param name="forStateImages">Indicates whether to set state image list or normal.</param>
        public void SetTreeViewImageList(TreeView treeView, bool forStateImages)
        {
            // Tree views always get the small system list; there is no large option.
            int wParam = TVSIL_NORMAL;
            IntPtr hSIL = m_smImgList;			

            if(forStateImages)  
            {
                wParam = TVSIL_STATE;
                hSIL = m_smSttList;
            }

            ShellDll.SendMessage(treeView.Handle, TVM_SETIMAGELIST, wParam, hSIL);
        }

        #endregion

    }
}
