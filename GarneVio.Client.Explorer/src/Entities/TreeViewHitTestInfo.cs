/*
 * Sequential layout for TVM_HITTEST: pt goes in; flags, such as TVHT_ONITEMSTATEICON, and hItem
 * come back.
 */
using System;
using System.Runtime.InteropServices;

namespace GarneVio.Client.Explorer.Entities
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct TreeViewHitTestInfo
    {
        public  PointAPI   pt;
        public  int        flags;
        public  IntPtr       hItem;
    }
}
