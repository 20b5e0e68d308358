/*
 * Two integers laid out like a Win32 POINT, embedded in both hit-test structures.
 */
using System.Runtime.InteropServices;

namespace GarneVio.Client.Explorer.Entities
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PointAPI
    {
        public int x;
        public int y;
    }
}
