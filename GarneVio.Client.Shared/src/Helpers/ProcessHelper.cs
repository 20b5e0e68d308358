/*
 * Finds the process that started this one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace GarneVio.Client.Shared.Helpers
{
    public static class ProcessHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessBasicInformation
        {
            public IntPtr ExitStatus, PebBaseAddress, AffinityMask, BasePriority, UniqueProcessId, InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr process, int infoClass, ref ProcessBasicInformation info, int length, out int returnLength);

        /// <summary>The parent of the current process, or null when it has ended or can't be found.</summary>
        public static Process GetParentProcess()
        {
            try
            {
                Process current = Process.GetCurrentProcess();
                int parentId;
                string stat = "/proc/" + current.Id + "/stat";
                if (File.Exists(stat))
                {
                    // "pid (name) state ppid ...": the name may hold spaces, so read after its closing bracket.
                    string text = File.ReadAllText(stat);
                    parentId = int.Parse(text.Substring(text.LastIndexOf(')') + 2).Split(' ')[1]);
                }
                else
                {
                    var info = new ProcessBasicInformation();
                    int length;
                    if (NtQueryInformationProcess(current.Handle, 0, ref info, Marshal.SizeOf(info), out length) != 0) return null;
                    parentId = info.InheritedFromUniqueProcessId.ToInt32();
                }
                return Process.GetProcessById(parentId);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
