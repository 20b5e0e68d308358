/*
 * Declares the kernel32 IsWow64Process call, which reports whether a process runs as 32-bit under
 * 64-bit Windows.
 */
using System;
using System.Runtime.InteropServices;

namespace GarneVio.Updater.Shared.Win32
{
    public static class Win32Process
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWow64Process(IntPtr processHandle, [MarshalAs(UnmanagedType.Bool)] out bool wow64Process);
    }
}
