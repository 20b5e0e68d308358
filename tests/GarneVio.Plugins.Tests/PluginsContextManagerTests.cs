/*
 * Tests plugin discovery and the system state plugin's browse, backup and restore cycle against a
 * faked set of VSS writers and an in-memory backup store. Each test gets a fresh instance, so the
 * constructor makes a new temp folder holding hives/system.hive. It also replaces the static
 * VssUtils.Writers with a registry writer and a user-data writer. Backup streams each plugin file
 * into BackupStorage.Files by file name. Restore then reads those files back through DownloadFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alphaleonis.Win32.Vss;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.HyperV;
using GarneVio.Plugins.Management;
using GarneVio.Plugins.Systemstate;
using Xunit;

namespace GarneVio.Plugins.Tests
{
    public class PluginsContextManagerTests : IDisposable
    {
        /// <summary>
        /// Each test instance has its own GUID-named folder, so one test's files never show up in
        /// another test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public PluginsContextManagerTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "hives"));
            File.WriteAllText(Path.Combine(folder, "hives", "system.hive"), "registry data");
            // VssUtils.Writers is static, so this assignment replaces whatever the previous test
            // left. Only the first writer uses the system-state writer id and BootableSystemState
            // usage. Its single component "Registry" has a file descriptor rooted at folder with
            // the "*" spec, and the restore test expects hives/system.hive to be found through it.
            VssUtils.Writers = new List<VssWriter>
            {
                new VssWriter(new Guid(SystemstatePluginContext.RegistryWriterId), "Registry Writer", VssUsageType.BootableSystemState,
                    new VssComponent("Registry", new VssWMFileDescriptor(null, VssFileSpecificationBackupType.None, "*", folder, true))),
                new VssWriter(Guid.NewGuid(), "User Data Writer", VssUsageType.UserData),
            };
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ListsPluginsAndGivesContextById()
        {
            var plugins = PluginManager.Instance.GetPluginList();
            Assert.Equal("Systemstate VSS Plugin", plugins[PluginManager.SystemstatePluginId].Name);
            Assert.Equal("Hyper-V", plugins[PluginManager.HyperVPluginId].Name);

            var scope = new PluginResourcesScopeDo();
            scope.StoreItems.Add(new PluginResourceDo(PluginManager.SystemstatePluginId));
            // A scope holding one store item for the system state plugin must give exactly one
            // context, and Assert.Single fails otherwise.
            var context = Assert.Single(PluginsContextManager.Instance.GetContext(scope, new BackupStorage()));
            Assert.IsType<SystemstatePluginContext>(context);
            Assert.Equal(PluginManager.SystemstatePluginId, context.Plugin.Uid);
        }

        [Fact]
        public void HyperVIsNotAvailableWithoutTheRole()
        {
            // An empty resource list asks for contexts of every available plugin. The test expects
            // system state among them but not Hyper-V.
            var contexts = PluginsContextManager.Instance.GetContext(new List<PluginResourceDo>());

            Assert.DoesNotContain(contexts, context => context is HyperVPluginContext);
            Assert.Contains(contexts, context => context is SystemstatePluginContext);
            // ThrowsAny also accepts subclasses of ApplicationException, so any such failure from
            // Initialize passes.
            Assert.ThrowsAny<ApplicationException>(() => PluginManager.Instance.CreatePlugin(PluginManager.HyperVPluginId).Initialize(null));
        }

        [Fact]
        public void SystemStateBrowsesWritersBacksUpAndRestores()
        {
            // The browse context comes from an empty selection. Its root children are expected to
            // be the one component of the bootable writer, so the user-data writer must not add a
            // node.
            var browse = PluginsContextManager.Instance.GetContext(new List<PluginResourceDo>()).OfType<SystemstatePluginContext>().Single();
            Assert.Equal(new[] { "Registry" }, browse.RootNode.Children.Select(node => node.Title));

            // Selecting the root and taking GetResourceSelection turns the browse tree into a
            // resource. That resource is then fed back to get a context for backup.
            browse.RootNode.ChangeState(PluginNodeState.Selected);
            var selection = new List<PluginResourceDo> { browse.GetResourceSelection() };
            var backup = PluginsContextManager.Instance.GetContext(selection).OfType<SystemstatePluginContext>().Single();
            Assert.True(backup.CanBackup());
            var storage = new BackupStorage();
            // Files are keyed by file name only, so two plugin files with the same name would
            // overwrite each other here.
            foreach (IPluginData data in backup.PrepareForBackup())
            {
                using (var stream = data.GetDataInputStream())
                using (var copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    storage.Files[Path.GetFileName(data.LocalPath)] = copy.ToArray();
                }
            }

            // FinishBackup is called only after every data stream has been read and closed.
            backup.FinishBackup();
            Assert.Equal("registry data", Encoding.UTF8.GetString(storage.Files["system.hive"]));

            var scope = new PluginResourcesScopeDo { StoreItems = selection };
            // The restore context is built from the same selection plus the filled storage. It
            // must map the stored file back to its original path under folder and to the writer
            // that owns it.
            var restore = PluginsContextManager.Instance.GetContext(scope, storage).Single();
            Assert.True(restore.CanRestore());
            var file = Assert.Single(restore.PrepareForRestore());
            Assert.Equal(Path.Combine(folder, "hives", "system.hive"), file.LocalPath);
            Assert.Equal("Registry Writer", file.WriterName);
        }

        /// <summary>What the backup server keeps, by file name.</summary>
        private class BackupStorage : IStorage
        {
            /// <summary>
            /// Backed-up content, keyed by the bare file name that the backup loop and DownloadFile
            /// both use.
            /// </summary>
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

            public string ComputerName => Environment.MachineName;

            /// <summary>
            /// This ignores filePath and version and copies the bytes for fileName into a new temp
            /// file, returning that file's path. A name that was never backed up throws
            /// KeyNotFoundException.
            /// </summary>
            public string DownloadFile(string filePath, string fileName, int version = -1)
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, Files[fileName]);
                return path;
            }

            /// <summary>
            /// Only ComputerName, DownloadFile and GetDirectories answer. Every other member throws
            /// NotSupportedException, so a test fails at once if the plugin calls them.
            /// </summary>
            public IList<string> GetDirectories(string path) => new List<string>();
            public int? GetRetentionValue(string filePath, string fileName) => throw new NotSupportedException();
            public IList<string> GetFiles(string path) => throw new NotSupportedException();
            public string GetFileVersionContent(string filePath, string fileName, int version = -1, Encoding encoding = null) => throw new NotSupportedException();
            public Dictionary<int, string> GetAllFileVersionsContent(string filePath, string fileName, Encoding encoding = null) => throw new NotSupportedException();
            public int GetVersionBeforeDate(string filePath, string fileName, DateTime date) => throw new NotSupportedException();
            public IList<int> GetVersionsBeforeDate(string filePath, string fileName, DateTime date) => throw new NotSupportedException();
            public void DeleteVersions(Dictionary<string, DateTime> toDelete) => throw new NotSupportedException();
            public void DeleteFile(string filePath, string fileName, int version) => throw new NotSupportedException();
            public void DeleteFolder(string path) => throw new NotSupportedException();
            public void DeleteGarbage(string folderPath, Dictionary<string, List<DateTime>> mapFileToVersions) => throw new NotSupportedException();
            public IList<T> GetFileVersions<T>(string filePath, string fileName) => throw new NotSupportedException();
        }
    }
}
