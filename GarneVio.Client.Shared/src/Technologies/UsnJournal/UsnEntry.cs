/*
 * One change-journal record (USN_RECORD_V2), or the identity of one file: its name, its own and its
 * parent directory's file reference numbers, and the change reasons.
 */
using System;
using System.Runtime.InteropServices;

namespace GarneVio.Client.Shared.Technologies.UsnJournal
{
    public class UsnEntry
    {
        public UsnEntry(string name, ulong fileReferenceNumber, ulong parentFileReferenceNumber, uint reason)
        {
            Name = name;
            FileReferenceNumber = fileReferenceNumber;
            ParentFileReferenceNumber = parentFileReferenceNumber;
            Reason = reason;
        }

        /// <summary>Reads the USN_RECORD_V2 at the given address.</summary>
        public UsnEntry(IntPtr record)
            : this(Marshal.PtrToStringUni(record + Marshal.ReadInt16(record, 58), Marshal.ReadInt16(record, 56) / 2),
                   (ulong)Marshal.ReadInt64(record, 8), (ulong)Marshal.ReadInt64(record, 16), (uint)Marshal.ReadInt32(record, 40))
        {
        }

        public string Name { get; private set; }

        public ulong FileReferenceNumber { get; private set; }

        public ulong ParentFileReferenceNumber { get; private set; }

        public uint Reason { get; private set; }
    }
}
