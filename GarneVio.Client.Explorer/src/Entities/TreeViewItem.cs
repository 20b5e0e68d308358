/*
 * Sequential item record for TVM_GETITEM and TVM_SETITEM; mask says which fields are valid, for
 * example TVIF_HANDLE | TVIF_STATE with stateMask TVIS_STATEIMAGEMASK to read or set an item's
 * check-box state image.
 */
using System;
using System.Runtime.InteropServices;


namespace GarneVio.Client.Explorer.Entities
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)] 
    public struct TreeViewItem   
    {   
        public int   mask;   
        public IntPtr  hItem;   
        public int   state;   
        public int   stateMask;   
        public int   pszText;   
        public int   cchTextMax;   
        public int   iImage;   
        public int   iSelectedImage;   
        public int   cChildren;   
        public int   lParam;   
    }
}
