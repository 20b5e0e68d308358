/*
 * Runs the ClientUpdater executable under mono against a temporary app folder and settings folder
 * that are seeded with an older client's files and registry keys. It then checks the migrated
 * schedule, the rewritten service settings and the patched config files, and it checks the runs
 * without ServiceSettings.xml and with this version's exe already installed. Other tests call
 * CopyRegistryKeyTask and XmlPatcher directly, or run the update check against a local
 * HttpListener. Each test instance gets its own root folder, which is created in the constructor
 * and deleted in Dispose. The registry keys it creates are not removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.Updater.Shared.XmlPatcher;
using Microsoft.Win32;
using Xunit;

public class ClientUpdaterTests : IDisposable
{
    /// <summary>
    /// A fresh GUID in the "N" format (32 hex digits, no dashes) gives every test instance its own
    /// folder, so files from one xUnit test never reach another.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "ClientUpdaterTests." + Guid.NewGuid().ToString("N"));
    private string App => Path.Combine(root, "app");
    private string Settings => Path.Combine(root, "settings");

    public ClientUpdaterTests()
    {
        // Both folders must exist before Write runs, because File.WriteAllText creates no
        // directories.
        Directory.CreateDirectory(App);
        Directory.CreateDirectory(Settings);
        // What an installed Windows client has in the registry (Mono's registry stands in).
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\OnlineBackupClient").Close();
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4.0").Close();
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1D8E6291-B0D5-35EC-8441-6616F567A0F7}").Close();
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}").Close();
        // Old-layout settings with an OnlineBackup root and a plain http .asmx address; the
        // migration test expects this to come out under a GarneVio root as an https .svc address.
        Write(Settings, "ServiceSettings.xml", "<OnlineBackup><Settings><webref>http://127.0.0.1/GarneVioService/BackupService.asmx</webref><Account User=\"demo\" /></Settings></OnlineBackup>");
        Write(Settings, "ClientSettings.xml", "<OnlineBackup><Settings /></OnlineBackup>");
        Write(Settings, "Profiles.xml", "<profiles><profile><id>1</id><paths /></profile><profile><id>2</id><paths /></profile></profiles>");
        // The C:\old value is what the migration must replace with the Settings folder passed on
        // the command line.
        Write(App, "BackupAgentConsoleApp.exe.config", "<configuration><appSettings><add key=\"SettingsFolder\" value=\"C:\\old\" /></appSettings></configuration>");
        // An empty configSections and a log4net file under C:\old: the migration is expected to
        // add the garnevio.service.management section and move the log under Settings\Logs.
        Write(App, "OnlineBackupService.exe.config", "<configuration><configSections /><log4net><appender name=\"f\"><file value=\"C:\\old\\service.log\" /></appender></log4net></configuration>");
    }

    public void Dispose()
    {
        // The recursive delete also removes the tmp folder and any unzipped update that the
        // download test leaves under root.
        Directory.Delete(root, true);
    }

    [Fact]
    public void MigrationConvertsTheV4ScheduleAndPatchesTheFiles()
    {
        // The schedule in the XmlSerializer shape with an xsi:type Weekly scheduler: a task that
        // starts at 20:15 on days 1 and 5, with one folder, a *.tmp mask and one excluded path.
        Write(Settings, "Schedule.xml",
            "<ArrayOfScheduleTask xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><ScheduleTask><ID>7</ID><TaskName>Docs</TaskName>" +
            "<RealScheduler xsi:type=\"Weekly\"><StartHour>20</StartHour><StartMinute>15</StartMinute><StartDays><int>1</int><int>5</int></StartDays></RealScheduler>" +
            "<Folders><ClientFolder><Name>C:\\Docs</Name><IDPath>C:\\Docs</IDPath><ID>f1</ID></ClientFolder></Folders>" +
            "<FilterType>ExceptFiles</FilterType><Filter><string>*.tmp</string></Filter><ExculdePath><string>C:\\Docs\\Cache</string></ExculdePath>" +
            "</ScheduleTask></ArrayOfScheduleTask>");

        Assert.Equal(0, RunUpdater(null));

        // The migration rewrites Schedule.xml in place, so the same path is read back, this time
        // as the new List<SchedulePluginTaskDo> format.
        var tasks = (List<SchedulePluginTaskDo>)ResourcesSerializer.DeserializeObject(typeof(List<SchedulePluginTaskDo>), Path.Combine(Settings, "Schedule.xml"));
        var task = Assert.Single(tasks);
        Assert.Equal("Docs", task.TaskName);
        Assert.Equal(new List<int> { 1, 5 }, ((WeeklySchedulerDo)task.RealScheduler).StartDays);
        var files = (FilePluginTaskDo)task.PluginTask;
        Assert.Equal(@"C:\Docs", files.Folders.Single().Path);
        Assert.Equal(DataFilterType.ExceptFiles, files.FilterType);
        // Each filter is rendered as Type plus Content, so the old Filter mask becomes "AnyType
        // *.tmp" and the old ExculdePath entry becomes a Folder filter, in that order.
        Assert.Equal(new[] { "AnyType *.tmp", @"Folder C:\Docs\Cache" }, files.ExceptFilesFilter.Select(f => f.Type + " " + f.Content));

        var service = Load(Settings, "ServiceSettings.xml");
        // The address keeps its host but changes from http to https and from BackupService.asmx to
        // BackupService.svc, and it moves to the WebReference attribute under Users/Account.
        Assert.Equal("https://127.0.0.1/GarneVioService/BackupService.svc", service.SelectSingleNode("/GarneVio/Settings/Users/Account/@WebReference").Value);
        var config = Load(App, "OnlineBackupService.exe.config");
        Assert.NotNull(config.SelectSingleNode("/configuration/configSections/section[@name='garnevio.service.management']"));
        Assert.Equal(Path.Combine(Settings, "Logs", "OnlineBackupService.log"), config.SelectSingleNode("//appender/file/@value").Value);
        Assert.Equal(Settings, Load(App, "BackupAgentConsoleApp.exe.config").SelectSingleNode("//add[@key='SettingsFolder']/@value").Value);
    }

    [Fact]
    public void MigrationGoesOnWithoutServiceSettings()
    {
        File.Delete(Path.Combine(Settings, "ServiceSettings.xml"));

        // Only the value 1 fails this assertion, so any other exit code is accepted; the config
        // files must still be patched.
        Assert.NotEqual(1, RunUpdater(null));

        Assert.Equal(Settings, Load(App, "BackupAgentConsoleApp.exe.config").SelectSingleNode("//add[@key='SettingsFolder']/@value").Value);
        Assert.Equal(Path.Combine(Settings, "Logs", "OnlineBackupService.log"), Load(App, "OnlineBackupService.exe.config").SelectSingleNode("//appender/file/@value").Value);
    }

    [Fact]
    public void AnInstallOfThisVersionIsLeftAsItIs()
    {
        // Puts the OnlineBackupService.exe that sits beside the tests into the app folder. With it
        // there, the run must change neither ServiceSettings.xml nor the service config.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OnlineBackupService.exe"), Path.Combine(App, "OnlineBackupService.exe"));
        string settings = File.ReadAllText(Path.Combine(Settings, "ServiceSettings.xml"));

        Assert.Equal(0, RunUpdater(null));

        Assert.Equal(settings, File.ReadAllText(Path.Combine(Settings, "ServiceSettings.xml")));
        Assert.Null(Load(App, "OnlineBackupService.exe.config").SelectSingleNode("//section[@name='garnevio.service.management']"));
    }

    [Fact]
    public void CopyRegistryKeyTaskCopiesThe32BitProductKeyWhenTheKeyIsMissing()
    {
        // The marker value lives only under the Wow6432Node path, and the key from the constructor
        // is deleted, so the task finds the target key missing.
        using (RegistryKey source = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\OnlineBackupClient"))
            source.SetValue("CopiedByTest", "yes");
        // Passing false makes the delete a no-op if the key is already gone, instead of throwing.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\OnlineBackupClient", false);

        new ClientUpdater.Tasks.CopyRegistryKeyTask().Execute();

        // Removing the source before the read proves that the marker came from the copy and not
        // from some shared key.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\OnlineBackupClient", false);
        using (RegistryKey copy = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OnlineBackupClient", true))
        {
            Assert.Equal("yes", copy.GetValue("CopiedByTest"));
            // Removes the marker so the key is left as the constructor made it.
            copy.DeleteValue("CopiedByTest");
        }
    }

    [Fact]
    public void XmlPatcherAppliesThePatchesBetweenTheTwoVersions()
    {
        string file = Write(App, "test.config", "<configuration><a x=\"1\" /><old /></configuration>");
        const string patches = "<Patches>" +
            "<Patch Version=\"4.0\"><Remove Path=\"/configuration/a\" /></Patch>" +
            "<Patch Version=\"5.0\"><Add Path=\"/configuration\" Unless=\"b\"><b /></Add><Set Path=\"/configuration/a\" Attribute=\"x\">2</Set><Remove Path=\"//old\" /></Patch>" +
            "<Patch Version=\"6.0\"><Add Path=\"/configuration\"><c /></Add></Patch></Patches>";

        // The range 4.0 to 5.0 applies only the 5.0 patch. The 4.0 Remove is not applied, so a is
        // kept, and the 6.0 Add is not applied, so there is no c. In the 5.0 patch, b is added, x
        // becomes 2 and old is removed.
        XmlPatcher.ProcessPatchSets(new[] { new XmlPatchSet(file, patches, new Version(4, 0), new Version(5, 0)) });
        // A second identical run must give the same text: the Unless="b" guard skips the Add
        // because b now exists, and the Set and Remove find nothing left to change.
        XmlPatcher.ProcessPatchSets(new[] { new XmlPatchSet(file, patches, new Version(4, 0), new Version(5, 0)) });

        // The exact string match also means that the patcher must save without an XML declaration
        // and keep the self-closing elements.
        Assert.Equal("<configuration><a x=\"2\" /><b /></configuration>", File.ReadAllText(file));
    }

    [Fact]
    public void UpdateCheckDownloadsAndUnzipsTheOfferedPackage()
    {
        // Random.Next(1000) returns 0 to 999, so the port falls in 18000 to 18999.
        int port = 18000 + new Random().Next(1000);
        string prefix = "http://127.0.0.1:" + port + "/";
        var package = new MemoryStream();
        // leaveOpen is true so that package can still be read once the archive is disposed. The
        // archive's directory is written on that dispose, which happens before ToArray below.
        using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(zip.CreateEntry("Updater/notes.txt").Open()))
            writer.Write("new version");
        // Two updates are offered. 5.2.0 points at missing.zip, which has no entry here. Only
        // 5.1.0 names a Framework, 4.0, matching the key set in the constructor, and it points at
        // update.zip, which the test expects to end up unzipped.
        var content = new Dictionary<string, byte[]>
        {
            { "/VersionConfig.xml", System.Text.Encoding.UTF8.GetBytes("<VersionConfig><Updates>" +
                "<Update><AvailableVersion>5.2.0</AvailableVersion><AppFileURL>" + prefix + "missing.zip</AppFileURL></Update>" +
                "<Update><AvailableVersion>5.1.0</AvailableVersion>" +
                "<Framework>4.0</Framework><AppFileURL>" + prefix + "update.zip</AppFileURL></Update></Updates></VersionConfig>") },
            { "/update.zip", package.ToArray() }
        };
        // Replaces the old settings with the new GarneVio layout, holding just the UpdateURL that
        // points at this listener.
        Write(Settings, "ServiceSettings.xml", "<GarneVio><Settings><UpdateURL>" + prefix + "VersionConfig.xml</UpdateURL></Settings></GarneVio>");
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        // A background thread does not keep the test process alive. After Stop, GetContext throws,
        // the catch swallows it and IsListening ends the loop.
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    // A path with no entry throws KeyNotFoundException here, which the catch
                    // swallows, so missing.zip gets no body.
                    byte[] body = content[context.Request.Url.AbsolutePath];
                    context.Response.ContentLength64 = body.Length;
                    // A HEAD request gets only the length header, while GET also gets the bytes.
                    if (context.Request.HttpMethod != "HEAD")
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception) { }
            }
        }) { IsBackground = true }.Start();

        string temp = Directory.CreateDirectory(Path.Combine(root, "tmp")).FullName;
        // RunUpdater sets TMPDIR, so the mono child's temp path is this folder, which is where the
        // unzipped update is looked for.
        Assert.Equal(0, RunUpdater(temp));
        listener.Stop();

        // Single requires exactly one OnlineBackupClient.Update.* folder.
        string unzipped = Directory.GetDirectories(temp, "OnlineBackupClient.Update.*").Single();
        Assert.Equal("new version", File.ReadAllText(Path.Combine(unzipped, "Updater", "notes.txt")));
        // The downloaded zip must not remain in the folder it was extracted into.
        Assert.False(File.Exists(Path.Combine(unzipped, "update.zip")));
    }

    /// <summary>
    /// Runs ClientUpdater.exe from the test base directory under mono. It passes /app: and
    /// /settings: in quotes so that paths with spaces survive. It returns the exit code and fails
    /// if the run takes more than 120000 ms (two minutes).
    /// </summary>
    private int RunUpdater(string tempFolder)
    {
        var startInfo = new ProcessStartInfo("mono",
            string.Format("\"{0}\" \"/app:{1}\" \"/settings:{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientUpdater.exe"), App, Settings))
        { UseShellExecute = false };
        if (tempFolder != null)
            startInfo.EnvironmentVariables["TMPDIR"] = tempFolder;
        using (Process process = Process.Start(startInfo))
        {
            Assert.True(process.WaitForExit(120000));
            return process.ExitCode;
        }
    }

    /// <summary>
    /// Returns the full path so callers such as the patcher test can use it directly.
    /// </summary>
    private static string Write(string folder, string name, string text)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, text);
        return path;
    }

    private static XmlDocument Load(string folder, string name)
    {
        var document = new XmlDocument();
        document.Load(Path.Combine(folder, name));
        return document;
    }
}
