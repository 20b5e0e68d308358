// Stand-in for ESEHelper, the native wrapper over Exchange's ESE streaming backup API (esebcli2.dll), for the calls
// GarneVio.Plugins' ExchangeServerBackend makes. The Exchange store is a folder (EXCHANGE_STANDIN_STORE, else
// ExchangeStore beside this assembly) on this machine, with one application, "Microsoft Information Store": each
// subfolder is a storage group with its logs (E00.log the current one, E<hex>.log the older generations) and
// checkpoint, each *.edb in it a database (its stream). Truncating deletes the older logs; a restore copies the
// databases to where they were and the restored logs into the group's folder. Results come back in native memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

public struct GUID
{
    public Guid Value;
}

public unsafe class ESEHelper : IDisposable
{
    public const int HrRestoreAtFileLevel = unchecked((int)0xC7FF1FA5);
    private const int ErrorNotFound = unchecked((int)0xC7FE1F43), ErrorInvalidParameter = unchecked((int)0x80070057);
    private readonly List<IntPtr> allocated = new List<IntPtr>();
    private string[] groups = new string[0];
    private string backupGroup, restoreGroup, restoreTemp;
    private readonly List<string> restoredLogs = new List<string>();
    private FileStream file;
    private int lastResult;

    public static string StoreFolder
    {
        get { return Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_STORE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExchangeStore"); }
    }

    public bool IsInitialized() { return true; }
    public int LastResult() { return lastResult; }
    public void Dispose()
    {
        BackupCloseFile();
        foreach (IntPtr p in allocated) Marshal.FreeHGlobal(p);
        allocated.Clear();
    }

    private IntPtr Int(long value, int size = 4)
    {
        IntPtr p = Marshal.AllocHGlobal(16);
        allocated.Add(p);
        if (size == 8) Marshal.WriteInt64(p, value); else Marshal.WriteInt32(p, (int)value);
        return p;
    }

    private static IntPtr MultiString(IEnumerable<string> values)
    {
        return Marshal.StringToHGlobalUni(string.Concat(values.Select(v => v + "\0")) + "\0");
    }

    private int Result(int hr) { return lastResult = hr; }

    private bool Local(string host) { return string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase) && Directory.Exists(StoreFolder); }

    private static string[] Databases(string group) { return Directory.GetFiles(group, "*.edb").OrderBy(f => f).ToArray(); }

    private static string[] Logs(string group) { return Directory.GetFiles(group, "*.log").OrderBy(f => Path.GetFileName(f).Length == 7 ? "~" : Path.GetFileName(f), StringComparer.Ordinal).ToArray(); }

    #region browsing
    public IntPtr GetServerList(string host) { Result(0); return new IntPtr(1); }
    public void GetServerListInfo(IntPtr node, ref string name, ref IntPtr flags, ref IntPtr icon, ref IntPtr child, ref IntPtr next)
    {
        name = Environment.MachineName;
        flags = Int(1);
        icon = IntPtr.Zero;
        child = next = IntPtr.Zero;
    }
    public void BackupRestoreFreeNodes() { Result(0); }
    public int GetRegisteredApplications(string host) { Result(0); return Local(host) ? 1 : 0; }
    public void GetApplicationInfo(int index, ref string name, ref string annotation, ref IntPtr flags, ref IntPtr iconIndex)
    {
        name = annotation = "Microsoft Information Store";
        flags = Int(1);
        iconIndex = Int(0);
    }
    #endregion

    #region backup
    public int PrepareBackup(string host, string annotation)
    {
        if (!Local(host)) { Result(ErrorNotFound); return 0; }
        groups = Directory.GetDirectories(StoreFolder).OrderBy(d => d).ToArray();
        Result(0);
        return groups.Length;
    }
    public void GetBackupInfo(int index, ref IntPtr handle, ref IntPtr instance, ref string name, ref IntPtr iconIndex, ref IntPtr ndatabases, ref IntPtr databases, ref IntPtr icons, ref IntPtr icon)
    {
        handle = new IntPtr(index + 1);
        instance = Int(index + 1, 8);
        name = Path.GetFileName(groups[index]);
        iconIndex = Int(0);
        ndatabases = Int(Databases(groups[index]).Length);
        databases = new IntPtr(index + 1);
        icons = Int(0);
        icon = IntPtr.Zero;
    }
    public void GetDatabaseInfo(IntPtr db, int index, ref IntPtr names, ref string name, ref IntPtr guid, ref IntPtr iconIndex, ref IntPtr flags, ref IntPtr nfilenames)
    {
        string edb = Databases(groups[(int)db - 1])[index];
        names = MultiString(new[] { edb });
        allocated.Add(names);
        name = Path.GetFileNameWithoutExtension(edb);
        guid = Marshal.AllocHGlobal(16);
        allocated.Add(guid);
        // The database GUID here is an MD5 of the lower-cased file path, so it stays the same
        // across runs, but it is not a GUID the store itself reports.
        using (var md5 = MD5.Create()) Marshal.Copy(md5.ComputeHash(Encoding.UTF8.GetBytes(edb.ToLowerInvariant())), 0, guid, 16);
        iconIndex = Int(0);
        flags = Int(0x10);
        nfilenames = Int(1);
    }
    public int BackupSetup(long instance, uint backupType)
    {
        if (instance < 1 || instance > groups.Length) return Result(ErrorInvalidParameter);
        backupGroup = groups[instance - 1];
        return Result(0);
    }
    public long BackupOpenFile(string name)
    {
        BackupCloseFile();
        if (!File.Exists(name)) { Result(ErrorNotFound); return 0; }
        file = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        Result(0);
        return file.Length;
    }
    public long BackupReadFile(byte* buffer, uint count)
    {
        var bytes = new byte[count];
        int n = file.Read(bytes, 0, (int)count);
        Marshal.Copy(bytes, 0, (IntPtr)buffer, n);
        return n;
    }
    public int BackupCloseFile()
    {
        if (file != null) file.Dispose();
        file = null;
        return Result(0);
    }
    public int BackupGetLogFiles(ref IntPtr logs)
    {
        if (backupGroup == null) return Result(ErrorInvalidParameter);
        logs = MultiString(Logs(backupGroup));
        return Result(0);
    }
    public int BackupGetTruncateLogFiles(ref IntPtr logs)
    {
        if (backupGroup == null) return Result(ErrorInvalidParameter);
        logs = MultiString(Logs(backupGroup).Where(l => Path.GetFileName(l).Length > 7));
        return Result(0);
    }
    public void BackupFree(ref IntPtr p)
    {
        if (p != IntPtr.Zero) Marshal.FreeHGlobal(p);
        p = IntPtr.Zero;
    }
    public int BackupTruncateLogFiles()
    {
        foreach (string log in Logs(backupGroup).Where(l => Path.GetFileName(l).Length > 7)) File.Delete(log);
        return Result(0);
    }
    public int BackupInstanceEnd(uint flags) { backupGroup = null; return Result(0); }
    public int BackupEnd() { return Result(0); }
    #endregion

    #region restore
    public int RestoreOpen(string server, string annotation, string instance, string tempDir)
    {
        restoreGroup = Path.Combine(StoreFolder, instance);
        restoreTemp = tempDir;
        restoredLogs.Clear();
        return Result(Local(server) && Directory.Exists(restoreGroup) ? 0 : ErrorNotFound);
    }
    public int RestoreReopen(string server, string annotation, string tempDir) { return Result(restoreGroup != null && Local(server) ? 0 : ErrorNotFound); }
    public int RestoreAddDatabase(string name, GUID* guid, string sourceStreams, ref IntPtr destinationStreams)
    {
        destinationStreams = MultiString(sourceStreams.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Path.Combine(restoreGroup, name + Path.GetExtension(s))));
        allocated.Add(destinationStreams);
        return Result(0);
    }
    public int RestoreAddDatabaseNS(string name, GUID* guid, string sourceStreams, string destinationStreams) { return Result(restoreGroup != null ? 0 : ErrorInvalidParameter); }
    public int RestoreOpenFile(string name)
    {
        if (!File.Exists(name)) return Result(ErrorNotFound);
        if (name.EndsWith(".log", StringComparison.OrdinalIgnoreCase)) restoredLogs.Add(name);
        return Result(HrRestoreAtFileLevel);
    }
    public int RestoreSaveEnvironment()
    {
        Directory.CreateDirectory(restoreTemp);
        File.WriteAllLines(Path.Combine(restoreTemp, "restore.env"), new[] { restoreGroup }.Concat(restoredLogs));
        return Result(0);
    }
    public int RestoreComplete(string checkpointPath, string logPath, string instance, uint flags)
    {
        // RestoreComplete ignores the checkpoint path, log path, instance and flags: it only
        // copies the restored logs into the group's folder and runs no recovery over the
        // databases.
        foreach (string log in restoredLogs) File.Copy(log, Path.Combine(restoreGroup, Path.GetFileName(log)), true);
        return Result(0);
    }
    public int RestoreClose(uint status) { restoreGroup = null; return Result(0); }
    #endregion

    /// <summary>
    /// The message is a fixed text carrying the code, not a system or ESE description of the error.
    /// </summary>
    public int GetErrorMessage(void** message, int hr)
    {
        string text = string.Format("Exchange store stand-in error 0x{0:X8}.\r\n", hr);
        *message = (void*)Marshal.StringToHGlobalUni(text);
        return text.Length;
    }
}
