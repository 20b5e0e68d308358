/*
 * Marshalled layout for a list-view hit test: pt goes in, and LVM_HITTEST fills flags and the item
 * fields; the field order must stay as declared.
 */
using System;
using System.Runtime.InteropServices;

namespace GarneVio.Client.Explorer.Entities
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct ListViewHitTestInfo
    {
        public PointAPI pt;
        public int flags;
        public IntPtr hItem;
        public IntPtr hSubItem;
    }
}
