/*
 * The main window's taskbar button on Windows 7 and later (ITaskbarList3): progress and overlay
 * icon. Elsewhere these do nothing.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GarneVio.Client.Common.Aero.Interop;

namespace GarneVio.Client.Common.Aero.Interop
{
    /// <summary>
    /// The values match the native TBPF flags, so they go straight to SetProgressState.
    /// </summary>
    public enum ThumbnailProgressState { NoProgress = 0, Indeterminate = 1, Normal = 2, Error = 4, Paused = 8 }

    /// <summary>
    /// The method order must follow the native vtable, with the inherited ITaskbarList and
    /// ITaskbarList2 methods first, because COM calls methods by slot.
    /// </summary>
    [ComImport, Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ITaskbarList3
    {
        void HrInit();
        void AddTab(IntPtr hwnd);
        void DeleteTab(IntPtr hwnd);
        void ActivateTab(IntPtr hwnd);
        void SetActiveAlt(IntPtr hwnd);
        void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fullscreen);
        void SetProgressValue(IntPtr hwnd, ulong completed, ulong total);
        void SetProgressState(IntPtr hwnd, ThumbnailProgressState state);
        void RegisterTab(IntPtr tab, IntPtr main);
        void UnregisterTab(IntPtr tab);
        void SetTabOrder(IntPtr tab, IntPtr insertBefore);
        void SetTabActive(IntPtr tab, IntPtr main, uint reserved);
        void ThumbBarAddButtons(IntPtr hwnd, uint count, IntPtr buttons);
        void ThumbBarUpdateButtons(IntPtr hwnd, uint count, IntPtr buttons);
        void ThumbBarSetImageList(IntPtr hwnd, IntPtr imageList);
        void SetOverlayIcon(IntPtr hwnd, IntPtr icon, [MarshalAs(UnmanagedType.LPWStr)] string description);
    }

    [ComImport, Guid("56FDF344-FD6D-11d0-958A-006097C9A090"), ClassInterface(ClassInterfaceType.None)]
    internal class TaskbarList
    {
    }
}

namespace GarneVio.Client.Common.Aero
{
    public static class TaskbarExtensions
    {
        private static ITaskbarList3 taskbar;

        /// <summary>
        /// Returns false without touching COM below Windows 7 (NT 6.1). It creates and HrInits one
        /// shared instance on first use, and turns any exception into false, so callers ignore
        /// taskbar errors. If creating the object throws, taskbar stays null and the next call
        /// tries again.
        /// </summary>
        private static bool Call(Action<ITaskbarList3> action)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version < new Version(6, 1)) return false;
            try
            {
                if (taskbar == null)
                {
                    taskbar = (ITaskbarList3)new TaskbarList();
                    taskbar.HrInit();
                }

                action(taskbar);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void SetTaskbarProgressState(this Form form, ThumbnailProgressState state)
        {
            Call(t => t.SetProgressState(form.Handle, state));
        }

        public static void SetTaskbarProgress(this Form form, float percent)
        {
            // The float is cast to ulong, which drops the fraction, and the total is 100; for
            // example, 42.7 shows as 42 of 100.
            Call(t => t.SetProgressValue(form.Handle, (ulong)percent, 100));
        }

        public static void SetTaskbarOverlayIcon(this Form form, Icon icon, string description)
        {
            // A null icon sends IntPtr.Zero, which clears the overlay.
            Call(t => t.SetOverlayIcon(form.Handle, icon == null ? IntPtr.Zero : icon.Handle, description));
        }
    }
}
