/*
 * Read-only record of one volume's label, file system name, flags, serial number and maximum
 * file-name length, all set once by the constructor. Two helpers test the file system name and the
 * flags.
 */
using System;
using GarneVio.Client.Shared.Technologies.UsnJournal.NativeWin32;

namespace GarneVio.Client.Shared.Technologies.UsnJournal
{
  /// <summary>
  /// Stores information about drive volume
  /// </summary>
  public class VolumeInformation
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="VolumeInformation"/> class.
    /// </summary>
    /// <param name="volumeName">Name of the volume.</param>
    /// <param name="fileSystemName">Name of the file system.</param>
    /// <param name="flagses">File system flags.</param>
    /// <param name="serialNumber">The volume serial number.</param>
    /// <param name="maximumComponentLength">The maximum length of a file name.</param>
    public VolumeInformation(string volumeName, string fileSystemName, FileSystemFlags flagses, uint serialNumber, uint maximumComponentLength)
    {
      // Values are stored as given with no checks, so a null name is kept as null.
      VolumeName = volumeName;
      FileSystemName = fileSystemName;
      Flags = flagses;
      SerialNumber = serialNumber;
      MaximumComponentLength = maximumComponentLength;
    }

    /// <summary>
    /// Gets or sets the name of the volume.
    /// </summary>
    /// <value>
    /// The name of the volume.
    /// </value>
    /// <remarks>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364962(v=vs.85).aspx
    /// </remarks>
    public string VolumeName { get; private set; }

    /// <summary>
    /// Gets or sets the name of the file system.
    /// </summary>
    /// <value>
    /// The name of the file system.
    /// </value>
    /// <remarks>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364993(v=vs.85).aspx
    /// </remarks>
    public string FileSystemName { get; private set; }

    /// <summary>
    /// Gets or sets the file system flags.
    /// </summary>
    /// <value>
    /// The file system flags.
    /// </value>
    /// <remarks>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364999(v=vs.85).aspx
    /// </remarks>
    public FileSystemFlags Flags { get; private set; }

    /// <summary>
    /// Gets or sets the serial number.
    /// </summary>
    /// <value>
    /// The serial number.
    /// </value>
    /// <remarks>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364979(v=vs.85).aspx
    /// </remarks>
    public uint SerialNumber { get; private set; }

    /// <summary>
    /// Gets or sets maximum length of the component.
    /// </summary>
    /// <value>
    /// The length of the maximum component.
    /// </value>
    /// <remarks>
    /// This is maximum length of the file name in volume.
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364979(v=vs.85).aspx
    /// </remarks>
    public uint MaximumComponentLength { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is NTFS file system.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is NTFS; otherwise, <c>false</c>.
    /// </value>
    /// <remarks>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364993(v=vs.85).aspx
    /// </remarks>
    public bool IsNtfs
    {
      // Compares case-insensitively, so "ntfs" also matches; a null FileSystemName yields false
      // rather than throwing.
      get { return string.Equals(FileSystemName, "NTFS", System.StringComparison.OrdinalIgnoreCase); }
    }

    /// <summary>
    /// Determines whether the specified flags contains flag.
    /// </summary>
    /// <param name="flags">The flag.</param>
    /// <returns>true if all the flags are set; otherwise, false.</returns>
    public bool IsSupport(FileSystemFlags flags)
    {
      // Every bit in the argument must be set in Flags: asking for two flags when only one is
      // present returns false, and asking for no flags at all (zero) always returns true.
      return (Flags & flags) == flags;
    }
  }
}
