/*
 * One NTFS volume's change journal, read through DeviceIoControl: its state, its creation, the
 * records written since a given position, and a file's reference number. Each call opens the volume
 * ("\\.\C:") and closes it again. A volume that is not NTFS with journal support is not supported.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Technologies.UsnJournal.NativeWin32;

namespace GarneVio.Client.Shared.Technologies.UsnJournal
{
    public class NtfsUsnJournal
    {
        private const int ReadBufferSize = 0x10000;

        public NtfsUsnJournal(string volumeName)
        {
            VolumeName = volumeName;
            IsSupported = VolumeHelper.IsJournalSupported(volumeName);
        }

        public string VolumeName { get; private set; }

        public bool IsSupported { get; private set; }

        public bool IsActive()
        {
            var state = new Win32Api.USN_JOURNAL_DATA();
            return GetUsnJournalState(ref state) == UsnJournalReturnCode.ERROR_SUCCESS;
        }

        public UsnJournalReturnCode GetUsnJournalState(ref Win32Api.USN_JOURNAL_DATA state)
        {
            var result = new Win32Api.USN_JOURNAL_DATA();
            var code = Control(Win32Native.GENERIC_READ, Win32Api.FSCTL_QUERY_USN_JOURNAL, null, (output, returned) =>
            {
                result = (Win32Api.USN_JOURNAL_DATA)Marshal.PtrToStructure(output, typeof(Win32Api.USN_JOURNAL_DATA));
                return false;
            });
            if (code == UsnJournalReturnCode.ERROR_SUCCESS) state = result;
            return code;
        }

        public UsnJournalReturnCode CreateUsnJournal(ulong maximumSize, ulong allocationDelta)
        {
            var data = new Win32Api.CREATE_USN_JOURNAL_DATA { MaximumSize = maximumSize, AllocationDelta = allocationDelta };
            return Control(Win32Native.GENERIC_READ | Win32Native.GENERIC_WRITE, Win32Api.FSCTL_CREATE_USN_JOURNAL, () => data, null);
        }

        /// <summary>
        /// Reads the records written since startUsn (keeping the reasons in reasonMask) up to the journal's
        /// current position, which is returned as the new state. A journal with another id, or one that no
        /// longer holds startUsn, gives ERROR_JOURNAL_ENTRY_DELETED.
        /// </summary>
        public UsnJournalReturnCode GetUsnJournalEntries(long startUsn, ulong journalId, uint reasonMask, out List<UsnEntry> entries, out Win32Api.USN_JOURNAL_DATA newState)
        {
            var found = new List<UsnEntry>();
            entries = found;
            newState = new Win32Api.USN_JOURNAL_DATA();
            var code = GetUsnJournalState(ref newState);
            if (code != UsnJournalReturnCode.ERROR_SUCCESS) return code;
            if (journalId != newState.UsnJournalID || startUsn < newState.FirstUsn) return UsnJournalReturnCode.ERROR_JOURNAL_ENTRY_DELETED;

            long endUsn = newState.NextUsn;
            var read = new Win32Api.READ_USN_JOURNAL_DATA { StartUsn = startUsn, ReasonMask = reasonMask, UsnJournalID = journalId };
            code = Control(Win32Native.GENERIC_READ, Win32Api.FSCTL_READ_USN_JOURNAL, () => read, (output, returned) =>
            {
                // The output starts with the position to read from next, followed by the records.
                read.StartUsn = Marshal.ReadInt64(output);
                for (int offset = 8; offset < returned;)
                {
                    int length = Marshal.ReadInt32(output, offset);
                    if (length == 0) break;
                    found.Add(new UsnEntry(output + offset));
                    offset += length;
                }
                return returned > 8 && read.StartUsn < endUsn;
            });
            return code == UsnJournalReturnCode.ERROR_HANDLE_EOF ? UsnJournalReturnCode.ERROR_SUCCESS : code;
        }

        /// <summary>The identity of a file or directory, or null when it can't be read.</summary>
        public UsnEntry GetFileInfoDir(string path)
        {
            ulong id = Win32Api.GetFileId(path);
            return id == 0 ? null : new UsnEntry(System.IO.Path.GetFileName(path), id, 0, 0);
        }

        /// <summary>Sends one control code to the volume, again while output asks for more, with input rebuilt each time.</summary>
        private UsnJournalReturnCode Control(uint access, uint controlCode, Func<object> input, Func<IntPtr, int, bool> output)
        {
            if (!IsSupported) return UsnJournalReturnCode.VOLUME_NOT_NTFS;
            IntPtr volume = Win32Api.OpenHandle(@"\\.\" + VolumeName.TrimEnd('\\'), access);
            if (!Win32Api.IsValid(volume)) return (UsnJournalReturnCode)Marshal.GetLastWin32Error();
            IntPtr inBuffer = IntPtr.Zero, outBuffer = Marshal.AllocHGlobal(ReadBufferSize);
            try
            {
                while (true)
                {
                    int inSize = 0, returned;
                    if (input != null)
                    {
                        object data = input();
                        inSize = Marshal.SizeOf(data);
                        if (inBuffer == IntPtr.Zero) inBuffer = Marshal.AllocHGlobal(inSize);
                        Marshal.StructureToPtr(data, inBuffer, false);
                    }
                    if (!Win32Api.DeviceIoControl(volume, controlCode, inBuffer, inSize, outBuffer, ReadBufferSize, out returned, IntPtr.Zero))
                        return (UsnJournalReturnCode)Marshal.GetLastWin32Error();
                    if (output == null || !output(outBuffer, returned)) return UsnJournalReturnCode.ERROR_SUCCESS;
                }
            }
            finally
            {
                if (inBuffer != IntPtr.Zero) Marshal.FreeHGlobal(inBuffer);
                Marshal.FreeHGlobal(outBuffer);
                Win32Native.CloseHandle(volume);
            }
        }
    }
}
