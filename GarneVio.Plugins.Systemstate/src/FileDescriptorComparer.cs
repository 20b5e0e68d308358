/*
 * Treats two VSS writer file descriptors as equal in one of two ways: they are equal by their own
 * Equals, or their path, file specification, recursion flag, backup type mask and alternate
 * location all match. Strings are compared ordinally, ignoring case.
 */
using System.Collections.Generic;
using Alphaleonis.Win32.Vss;

namespace GarneVio.Plugins.Systemstate
{
    /// <summary>
    /// Compares two Volume Shadow Copy File Descriptors to see if they are equal.
    /// </summary>
    public class FileDescriptorComparer : IEqualityComparer<VssWMFileDescriptor>
    {
        public bool Equals(VssWMFileDescriptor x, VssWMFileDescriptor y)
        {
            // Two null alternate locations count as a match, but a null against a non-null value
            // is a mismatch.
            return (x.Equals(y) ||
                    x.Path.Equals(y.Path, System.StringComparison.OrdinalIgnoreCase) &&
                    x.FileSpecification.Equals(y.FileSpecification, System.StringComparison.OrdinalIgnoreCase) &&
                    x.IsRecursive == y.IsRecursive &&
                    x.BackupTypeMask == y.BackupTypeMask &&
                    (x.AlternateLocation == null && y.AlternateLocation == null ||
                     x.AlternateLocation != null && y.AlternateLocation != null && x.AlternateLocation.Equals(y.AlternateLocation, System.StringComparison.OrdinalIgnoreCase))
                );
        }

        public int GetHashCode(VssWMFileDescriptor obj)
        {
            // Hashes only Path, with the same case-insensitive comparer that Equals uses, so
            // "C:\Windows" and "c:\windows" get one hash; a null Path gives 0.
            return obj.Path == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Path);
        }
    }
}
