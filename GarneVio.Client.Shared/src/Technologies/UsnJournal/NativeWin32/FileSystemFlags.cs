/*
 * Bit flags for a volume's file system features. The values match the Win32 file system flags
 * reported for a volume, so a native flags value can be cast directly and each feature tested with
 * a bitwise AND. Bits 0x100 through 0x4000 have no member here.
 */
using System;

namespace GarneVio.Client.Shared.Technologies.UsnJournal.NativeWin32
{
    [Flags]
    public enum FileSystemFlags : uint
    {
        CaseSensitiveSearch = 0x00000001,
        CasePreservedNames = 0x00000002,
        UnicodeOnDisk = 0x00000004,
        PersistentACLS = 0x00000008,
        FileCompression = 0x00000010,
        VolumeQuotas = 0x00000020,
        SupportsSparseFiles = 0x00000040,
        SupportsReparsePoints = 0x00000080,
        VolumeIsCompressed = 0x00008000,
        SupportsObjectIDs = 0x00010000,
        SupportsEncryption = 0x00020000,
        NamedStreams = 0x00040000,
        ReadOnlyVolume = 0x00080000,
        SequentialWriteOnce = 0x00100000,
        SupportsTransactions = 0x00200000,
        SupportsHardLinks = 0x00400000,
        SupportsExtendedAttributes = 0x00800000,
        SupportsOpenByFileId = 0x01000000,
        SupportsUsnJournals = 0x02000000
    }
}
