/*
 * Holds three Windows privilege names as string constants, spelled exactly as the system expects
 * them.
 */
namespace GarneVio.Client.Shared.SystemCore.Win32
{
    public class SystemPriviliges
    {
        public const string SeShutdownPrivilege = "SeShutdownPrivilege";
        public const string SeBackupPrivilege = "SeBackupPrivilege";
        public const string SeRestorePrivilege = "SeRestorePrivilege";
    }
}
