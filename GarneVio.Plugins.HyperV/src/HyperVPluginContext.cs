/*
 * Backs up and restores Hyper-V virtual machines through WMI, choosing v1 or newer namespace
 * methods by HyperVHelper.IsV1NamespaceSupported. In backup mode the node tree comes from live WMI
 * queries, each machine node holding a VHDNode per attached disk with its parent chain resolved;
 * in restore mode it comes from the Guid-named folders under the plugin's storage root.
 * PrepareForBackup turns each selected machine's disks, and every ancestor of each disk, into file
 * data under Uid\VmId plus a VirtualMachine.xml listing the disks, and PrepareForRestore reads
 * that xml back to build the same file list. PrepareForRestore also records the disks it restores,
 * which FinishRestore may mount, so both must run in that order on one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Exceptions;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.Common.Implementation.Base;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.HyperV.Nodes;

namespace GarneVio.Plugins.HyperV
{
    /// <summary>
    /// Backs up and restores the virtual hard disks (with their parent disks) of the selected virtual machines,
    /// found through WMI in HyperVHelper.WmiNamespace. A machine is stored under Uid\VmId, with VirtualMachine.xml listing its disks.
    /// </summary>
    public class HyperVPluginContext : BasePluginContext
    {
        private const string RootPluginNodeName = "Hyper-V";
        private const string VirtualMachineXml = "VirtualMachine.xml";
        /// <summary>
        /// ReturnValue that InvokeImageService treats as a started job: it then follows
        /// result["Job"] and waits for that job instead of returning at once.
        /// </summary>
        private const uint JobStarted = 4096;

        /// <summary>
        /// Filled through SetOption and read by the restore steps; an option left unset falls back
        /// to the default given at each GetOption call.
        /// </summary>
        private readonly BaseOptions<HyperVPluginOptions> options = new BaseOptions<HyperVPluginOptions>();
        /// <summary>
        /// Written by PrepareForRestore and read by FinishRestore; it holds only the disks listed
        /// in the xml, not their parents, so only those are mounted.
        /// </summary>
        private readonly List<string> restoredDisks = new List<string>();

        public HyperVPluginContext(IPlugin plugin, IStorage storage, PluginResourceDo selection = null)
            : base(plugin, storage, selection)
        {
        }

        public override string Title
        {
            get { return RootPluginNodeName; }
        }

        private IEnumerable<HypervVMNode> SelectedMachines
        {
            // A machine counts when it is selected itself or when only some of its children are
            // selected (SelectedParent).
            get { return RootNode.Children.OfType<HypervVMNode>().Where(node => node.IsSelected || node.State == PluginNodeState.SelectedParent); }
        }

        public override bool CanBackup()
        {
            // A missing configuration counts as active.
            return (Plugin.Configuration == null || Plugin.Configuration.IsActive) && SelectedMachines.Any();
        }

        public override IList<IPluginData> PrepareForBackup()
        {
            var result = new List<IPluginData>();
            foreach (HypervVMNode machine in SelectedMachines)
            {
                // For plugin id U and machine id V the prefix is U\V, the same one
                // PrepareForRestore rebuilds from the selection item's Data \V.
                string prefix = Path.Combine(Plugin.Uid.ToString(), machine.VmId.ToString());
                var disks = machine.Children.OfType<VHDNode>().Select(node => node.Disk).ToList();
                foreach (VMDiskInformation disk in disks)
                {
                    // Walks from the attached disk up through Parent, so a disk with one parent
                    // gives two file items under the same prefix.
                    for (VMDiskInformation item = disk; item != null; item = item.Parent)
                    {
                        result.Add(new LocalFilePluginData(item.Path, prefix, null));
                    }
                }

                // The xml holds only the list of attached disks; PrepareForRestore deserializes it
                // and walks their Parent links again to rebuild the file list.
                result.Add(GenerateXmlData(VirtualMachineXml, prefix, new DocumentSerializer<List<VMDiskInformation>>().SerializeObject(disks)));
            }

            return result;
        }

        public override void FinishBackup(bool succeeded = true)
        {
        }

        public override bool CanRestore()
        {
            return Selection != null && Selection.Items.Count > 0;
        }

        public override List<IPluginData> PrepareForRestore()
        {
            var result = new List<IPluginData>();
            restoredDisks.Clear();
            // -1 is the fallback revision when LocalFileRevision was not set, and this revision is
            // used only when no RestoreDataTime was given.
            int version = options.GetOption(HyperVPluginOptions.LocalFileRevision, -1);
            DateTime beforeDate = options.GetOption(HyperVPluginOptions.RestoreDataTime, DateTime.MinValue);
            foreach (BaseResourceDo resource in Selection.Items)
            {
                // Data is \V as written by GetResourceSelection; trimming the backslash gives back
                // the U\V prefix used at backup.
                string prefix = Path.Combine(Plugin.Uid.ToString(), resource.Data.Trim('\\'));
                int fileVersion = beforeDate == DateTime.MinValue ? version : Storage.GetVersionBeforeDate(prefix, VirtualMachineXml, beforeDate);
                // The xml text is read as UTF-16 (Encoding.Unicode).
                string content = Storage.GetFileVersionContent(prefix, VirtualMachineXml, fileVersion, Encoding.Unicode);
                foreach (VMDiskInformation disk in new DocumentSerializer<List<VMDiskInformation>>().DeserializeObject(content))
                {
                    restoredDisks.Add(disk.Path);
                    for (VMDiskInformation item = disk; item != null; item = item.Parent)
                    {
                        result.Add(new LocalFilePluginData(item.Path, prefix, null));
                    }
                }
            }

            return result;
        }

        public override void FinishRestore(bool succeeded = true, IList<string> skippedResourcesList = null)
        {
            // Mounting happens only after a successful restore and only when MountVHD is set.
            if (!succeeded || !options.GetOption(HyperVPluginOptions.MountVHD, false))
            {
                return;
            }

            string location = options.GetOption<string>(HyperVPluginOptions.LocalLocationPath, null);
            foreach (string disk in restoredDisks)
            {
                // With no location the disk is mounted where it was; with location D:\R the disk
                // C:\VMs\a.vhdx becomes C_Root\VMs\a.vhdx, combined to D:\R\C_Root\VMs\a.vhdx.
                string path = string.IsNullOrEmpty(location) ? disk : Path.Combine(location, disk.Replace(@":\", @"_Root\"));
                bool v1 = HyperVHelper.IsV1NamespaceSupported;
                // The v1 method mounts by path only; the newer method attaches read-write and asks
                // for a drive letter.
                InvokeImageService(v1 ? "Mount" : "AttachVirtualHardDisk", parameters =>
                {
                    parameters["Path"] = path;
                    if (!v1)
                    {
                        parameters["AssignDriveLetter"] = true;
                        parameters["ReadOnly"] = false;
                    }
                });
            }
        }

        public override PluginResourceDo GetResourceSelection()
        {
            var machines = SelectedMachines.ToList();
            // Null means nothing to store; GetResourcesScope leaves such results out of the scope.
            if (machines.Count == 0)
            {
                return null;
            }

            var resource = new PluginResourceDo(Plugin.Uid);
            resource.Items.AddRange(machines.Select(machine => (BaseResourceDo)new ComputerResource(@"\" + machine.VmId, machine.Title)));
            return resource;
        }

        public override void SetOption<TOption, TValue>(TOption option, TValue value)
        {
            HyperVPluginOptions hyperVOption;
            // The option is matched by its name, so a value of any enum whose name equals a
            // HyperVPluginOptions member is accepted.
            if (!Enum.TryParse(option.ToString(), out hyperVOption))
            {
                throw new OptionIsMissedException(option.GetType(), option.ToString());
            }

            options.SetOption(hyperVOption, value);
        }

        protected override RootPluginNode BuildRootNode()
        {
            var root = new RootPluginNode(this, RootPluginNodeName, true);
            if (Mode == PluginMode.Backup)
            {
                foreach (ManagementBaseObject machine in Query("SELECT * FROM Msvm_ComputerSystem WHERE Caption = 'Virtual Machine'"))
                {
                    // The WMI Name of a machine is parsed as its Guid; a value not in Guid format
                    // makes the constructor throw.
                    var node = new HypervVMNode((string)machine["ElementName"], new Guid((string)machine["Name"]), root);
                    foreach (string path in GetDiskPaths(node.VmId))
                    {
                        node.Children.Add(new VHDNode(GetDiskInformation(path), node));
                    }

                    root.Children.Add(node);
                }
            }
            else
            {
                // Remote paths end in the directory separator so child names can be appended
                // directly, giving U\ and then U\V\.
                root.RemotePath = Plugin.Uid.ToString() + Path.DirectorySeparatorChar;
                foreach (string folder in Storage.GetDirectories(root.RemotePath))
                {
                    Guid vmId;
                    // Folders whose names do not parse as a Guid are skipped.
                    if (Guid.TryParse(folder, out vmId))
                    {
                        root.Children.Add(new HypervVMNode(folder, vmId, root) { RemotePath = root.RemotePath + folder + Path.DirectorySeparatorChar });
                    }
                }
            }

            if (Selection != null)
            {
                foreach (HypervVMNode node in root.Children.OfType<HypervVMNode>().ToList())
                {
                    // Nodes of either mode are matched to the stored selection by trimming
                    // backslashes from Data and comparing with the machine id without regard to
                    // case.
                    if (Selection.Items.Any(item => item.Data.Trim('\\').Equals(node.VmId.ToString(), StringComparison.OrdinalIgnoreCase)))
                    {
                        node.ChangeState(PluginNodeState.Selected);
                    }
                }
            }

            return root;
        }

        private static IList<ManagementBaseObject> Query(string query)
        {
            using (var searcher = new ManagementObjectSearcher(new ManagementScope(HyperVHelper.WmiNamespace), new ObjectQuery(query)))
            using (var results = searcher.Get())
            {
                // The results are copied into a list before the searcher and collection are
                // disposed at the end of the using blocks.
                return results.Cast<ManagementBaseObject>().ToList();
            }
        }

        private static IEnumerable<string> GetDiskPaths(Guid vmId)
        {
            // Restricts the settings to those of this machine, whose InstanceID starts with
            // Microsoft: followed by the machine id in upper case.
            string instance = " AND InstanceID LIKE 'Microsoft:" + vmId.ToString().ToUpperInvariant() + "%'";
            // v1 takes the first Connection entry of each disk resource, the newer namespace the
            // first HostResource entry of each storage setting; either is used as the disk's file
            // path.
            return HyperVHelper.IsV1NamespaceSupported
                ? Query("SELECT * FROM Msvm_ResourceAllocationSettingData WHERE ResourceSubType = 'Microsoft Virtual Hard Disk'" + instance).Select(item => ((string[])item["Connection"])[0])
                : Query("SELECT * FROM Msvm_StorageAllocationSettingData WHERE ResourceSubType = 'Microsoft:Hyper-V:Virtual Hard Disk'" + instance).Select(item => ((string[])item["HostResource"])[0]);
        }

        private static VMDiskInformation GetDiskInformation(string path)
        {
            bool v1 = HyperVHelper.IsV1NamespaceSupported;
            ManagementBaseObject result = InvokeImageService(v1 ? "GetVirtualHardDiskInfo" : "GetVirtualHardDiskSettingData", parameters => parameters["Path"] = path);
            VMDiskInformation disk = v1 ? VMDiskInformation.LoadFromXml(path, (string)result["Info"]) : VMDiskInformation.LoadFromSettingDataXml(path, (string)result["SettingData"]);
            if (!string.IsNullOrEmpty(disk.ParentPath))
            {
                // The recursion follows ParentPath until a disk has none, so each level costs one
                // more WMI call and the chain ends at a disk without a parent.
                disk.Parent = GetDiskInformation(disk.ParentPath);
            }

            return disk;
        }

        private static ManagementBaseObject InvokeImageService(string method, Action<ManagementBaseObject> setParameters)
        {
            var scope = new ManagementScope(HyperVHelper.WmiNamespace);
            using (var serviceClass = new ManagementClass(scope, new ManagementPath("Msvm_ImageManagementService"), null))
            using (var instances = serviceClass.GetInstances())
            using (ManagementObject service = instances.Cast<ManagementObject>().First())
            {
                ManagementBaseObject parameters = service.GetMethodParameters(method);
                setParameters(parameters);
                ManagementBaseObject result = service.InvokeMethod(method, parameters, null);
                // When a job was started, job.Get() refreshes JobState every 500 ms until
                // HyperVHelper reports the job complete.
                if ((uint)result["ReturnValue"] == JobStarted)
                {
                    var job = new ManagementObject(scope, new ManagementPath((string)result["Job"]), null);
                    for (job.Get(); !HyperVHelper.IsJobComplete(job["JobState"]); job.Get())
                    {
                        Thread.Sleep(500);
                    }

                    // A finished but unsuccessful job becomes an ApplicationException naming the
                    // method, the Path parameter and the job's ErrorDescription.
                    if (!HyperVHelper.IsJobSuccessful(job["JobState"]))
                    {
                        throw new ApplicationException(string.Format("Hyper-V {0} of '{1}' failed: {2}", method, parameters["Path"], job["ErrorDescription"]));
                    }
                }

                return result;
            }
        }
    }
}
