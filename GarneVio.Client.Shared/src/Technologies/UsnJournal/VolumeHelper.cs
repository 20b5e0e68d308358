/*
 * Finds the volumes whose change journal can be used: fixed NTFS drives that support USN journals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GarneVio.Client.Shared.Technologies.UsnJournal.NativeWin32;

namespace GarneVio.Client.Shared.Technologies.UsnJournal
{
    public static class VolumeHelper
    {
        /// <summary>Reads a volume's information, or null where the system has no such call or the volume can't be read.</summary>
        public static VolumeInformation GetVolumeInformation(string rootPath)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return null;
            var volumeName = new StringBuilder(261);
            var fileSystemName = new StringBuilder(261);
            uint serialNumber, maximumComponentLength;
            FileSystemFlags flags;
            return Win32Api.GetVolumeInformation(rootPath, volumeName, volumeName.Capacity, out serialNumber, out maximumComponentLength, out flags, fileSystemName, fileSystemName.Capacity)
                ? new VolumeInformation(volumeName.ToString(), fileSystemName.ToString(), flags, serialNumber, maximumComponentLength)
                : null;
        }

        public static bool IsJournalSupported(string rootPath)
        {
            VolumeInformation info = GetVolumeInformation(rootPath);
            return info != null && info.IsNtfs && info.IsSupport(FileSystemFlags.SupportsUsnJournals);
        }

        /// <summary>Root paths ("C:\") of the fixed volumes with a usable change journal.</summary>
        public static IEnumerable<string> GetValidVolumes()
        {
            var result = new List<string>();
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return result;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed && drive.IsReady && IsJournalSupported(drive.RootDirectory.FullName))
                    result.Add(drive.RootDirectory.FullName);
            }
            return result;
        }
    }
}
