/*
 * Declares two of the shell's folder automation interfaces as COM imports. Each is fixed by its
 * interface GUID and marked dual and dispatchable, and neither adds members.
 */
namespace Shell32 {

    // The shell's folder dispatch interfaces that Folder3 extends; Folder3 declares the members it uses.
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    public interface Folder {
    }

    /// <summary>
    /// Folder2 derives from Folder, so a Folder2 reference is also usable wherever a Folder is
    /// expected.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("F0D2D8EF-3890-11D2-BF8B-00C04FB93661")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    public interface Folder2 : Shell32.Folder {
    }
}
