// Stand-in for AlphaVSS (Alphaleonis.Win32.Vss): only the members GarneVio.Plugins.Systemstate calls.
// The writers are VssUtils.Writers (by default the Registry Writer over Mono's registry folder); a "snapshot"
// is the live volume itself, so backups read the files in place. Backup components documents list the writers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Alphaleonis.Win32.Vss
{
    public enum VssBackupType { Unknown, Full, Incremental, Differential, Log, Copy, Other }

    public enum VssSnapshotContext { Backup }

    public enum VssUsageType { Undefined, BootableSystemState, SystemService, UserData, Other }

    public enum VssComponentType { Undefined, Database, FileGroup }

    public enum VssFileSpecificationBackupType { None }

    public enum VssFileRestoreStatus { Undefined, None, All, Failed }

    public class VssWMFileDescriptor
    {
        public VssWMFileDescriptor(string alternateLocation, VssFileSpecificationBackupType backupTypeMask, string fileSpecification, string path, bool isRecursive)
        {
            AlternateLocation = alternateLocation;
            BackupTypeMask = backupTypeMask;
            FileSpecification = fileSpecification;
            Path = path;
            IsRecursive = isRecursive;
        }

        public string AlternateLocation { get; private set; }
        public VssFileSpecificationBackupType BackupTypeMask { get; private set; }
        public string FileSpecification { get; private set; }
        public string Path { get; private set; }
        public bool IsRecursive { get; private set; }
    }

    public class VssSnapshotProperties
    {
        public string SnapshotDeviceObject { get; set; }
    }

    public interface IVssWMComponent
    {
        string ComponentName { get; }
        VssComponentType Type { get; }
        string LogicalPath { get; }
        IList<VssWMFileDescriptor> Files { get; }
        IList<VssWMFileDescriptor> DatabaseFiles { get; }
        IList<VssWMFileDescriptor> DatabaseLogFiles { get; }
    }

    public interface IVssComponent
    {
        string ComponentName { get; }
        VssComponentType ComponentType { get; }
        string LogicalPath { get; }
    }

    public interface IVssWriterComponents
    {
        Guid WriterId { get; }
        IList<IVssComponent> Components { get; }
    }

    public interface IVssExamineWriterMetadata
    {
        Guid WriterId { get; }
        Guid InstanceId { get; }
        string WriterName { get; }
        VssUsageType Usage { get; }
        IList<IVssWMComponent> Components { get; }
        IList<VssWMFileDescriptor> ExcludeFiles { get; }
        IList<VssWMFileDescriptor> ExcludeFromSnapshotFiles { get; }
        string SaveAsXml();
    }

    public interface IVssBackupComponents : IDisposable
    {
        IList<IVssExamineWriterMetadata> WriterMetadata { get; }
        IList<IVssWriterComponents> WriterComponents { get; }
        void InitializeForBackup(string xml);
        void InitializeForRestore(string xml);
        void EnableWriterClasses(Guid[] writerClassIds);
        void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport);
        void GatherWriterMetadata();
        void GatherWriterStatus();
        void SetContext(VssSnapshotContext context);
        Guid StartSnapshotSet();
        void AddComponent(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName);
        Guid AddToSnapshotSet(string volumeName, Guid providerId);
        void PrepareForBackup();
        void DoSnapshotSet();
        VssSnapshotProperties GetSnapshotProperties(Guid snapshotId);
        string SaveAsXml();
        void SetBackupSucceeded(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName, bool succeeded);
        void BackupComplete();
        int DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete);
        void AbortBackup();
        void SetSelectedForRestore(Guid writerId, VssComponentType componentType, string logicalPath, string componentName, bool selectedForRestore);
        void SetFileRestoreStatus(Guid writerId, VssComponentType componentType, string logicalPath, string componentName, VssFileRestoreStatus status);
        void PostRestore();
    }

    public class VssComponent : IVssWMComponent, IVssComponent
    {
        public VssComponent(string componentName, params VssWMFileDescriptor[] files)
        {
            ComponentName = componentName;
            Files = files.ToList();
        }

        public string ComponentName { get; private set; }
        public VssComponentType Type { get { return VssComponentType.FileGroup; } }
        public VssComponentType ComponentType { get { return Type; } }
        public string LogicalPath { get { return string.Empty; } }
        public IList<VssWMFileDescriptor> Files { get; private set; }
        public IList<VssWMFileDescriptor> DatabaseFiles { get; } = new List<VssWMFileDescriptor>();
        public IList<VssWMFileDescriptor> DatabaseLogFiles { get; } = new List<VssWMFileDescriptor>();
    }

    public class VssWriter : IVssExamineWriterMetadata, IVssWriterComponents
    {
        public VssWriter(Guid writerId, string writerName, VssUsageType usage, params VssComponent[] components)
        {
            WriterId = writerId;
            WriterName = writerName;
            Usage = usage;
            Components = components.ToList<IVssWMComponent>();
        }

        public Guid WriterId { get; private set; }
        /// <summary>
        /// InstanceId repeats WriterId in this stub, whereas VSS gives each writer instance an id
        /// of its own, distinct from the writer class id.
        /// </summary>
        public Guid InstanceId { get { return WriterId; } }
        public string WriterName { get; private set; }
        public VssUsageType Usage { get; private set; }
        public IList<IVssWMComponent> Components { get; private set; }
        IList<IVssComponent> IVssWriterComponents.Components { get { return Components.Cast<IVssComponent>().ToList(); } }
        public IList<VssWMFileDescriptor> ExcludeFiles { get; } = new List<VssWMFileDescriptor>();
        public IList<VssWMFileDescriptor> ExcludeFromSnapshotFiles { get; } = new List<VssWMFileDescriptor>();

        public string SaveAsXml()
        {
            return new XElement("WRITER_METADATA", new XAttribute("writerId", WriterId), new XAttribute("name", WriterName),
                Components.Select(c => new XElement("COMPONENT", new XAttribute("name", c.ComponentName),
                    c.Files.Select(f => new XElement("FILE", new XAttribute("path", f.Path), new XAttribute("spec", f.FileSpecification)))))).ToString();
        }
    }

    public class VssImplementation
    {
        public IVssBackupComponents CreateVssBackupComponents()
        {
            return new VssBackupComponents();
        }
    }

    public static class VssUtils
    {
        private const string RegistryWriterId = "AFBAB4A2-367D-4D15-A586-71DBB18F8485";

        /// <summary>The writers of this host; a host or test may set its own.</summary>
        public static IList<VssWriter> Writers { get; set; } = DefaultWriters();

        public static VssImplementation LoadImplementation()
        {
            return new VssImplementation();
        }

        private static IList<VssWriter> DefaultWriters()
        {
            string registry = new[] { "/etc/mono/registry", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "registry") }
                .FirstOrDefault(Directory.Exists);
            return registry == null ? new List<VssWriter>() : new List<VssWriter>
            {
                new VssWriter(new Guid(RegistryWriterId), "Registry Writer", VssUsageType.BootableSystemState,
                    new VssComponent("Registry", new VssWMFileDescriptor(null, VssFileSpecificationBackupType.None, "*", registry, true)))
            };
        }
    }

    internal class VssBackupComponents : IVssBackupComponents
    {
        private readonly List<Guid> backedUpWriters = new List<Guid>();
        private readonly Dictionary<Guid, string> snapshots = new Dictionary<Guid, string>();
        private Guid[] enabledWriters;

        public IList<IVssExamineWriterMetadata> WriterMetadata { get; private set; } = new List<IVssExamineWriterMetadata>();
        public IList<IVssWriterComponents> WriterComponents { get; private set; } = new List<IVssWriterComponents>();

        public void InitializeForBackup(string xml) { }

        public void InitializeForRestore(string xml)
        {
            // Reads only the writerId attributes of this stub's own SaveAsXml output, not a full
            // VSS backup components document, and takes every listed writer from VssUtils.Writers.
            var ids = XElement.Parse(xml).Elements().Select(e => (Guid)e.Attribute("writerId")).ToList();
            WriterComponents = VssUtils.Writers.Where(w => ids.Contains(w.WriterId)).ToList<IVssWriterComponents>();
        }

        public void EnableWriterClasses(Guid[] writerClassIds)
        {
            enabledWriters = writerClassIds;
        }

        public void GatherWriterMetadata()
        {
            WriterMetadata = VssUtils.Writers.Where(w => enabledWriters == null || enabledWriters.Contains(w.WriterId)).ToList<IVssExamineWriterMetadata>();
        }

        public void AddComponent(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName)
        {
            // Records only the writer id and ignores the component's type, logical path and name,
            // unlike VSS, which adds that named component to the backup components document.
            backedUpWriters.Add(writerId);
        }

        public Guid AddToSnapshotSet(string volumeName, Guid providerId)
        {
            var id = Guid.NewGuid();
            snapshots.Add(id, volumeName);
            return id;
        }

        public VssSnapshotProperties GetSnapshotProperties(Guid snapshotId)
        {
            // Trims trailing slashes and backslashes from the volume name; real VSS returns a
            // shadow copy device path here instead.
            return new VssSnapshotProperties { SnapshotDeviceObject = snapshots[snapshotId].TrimEnd('\\', '/') };
        }

        public string SaveAsXml()
        {
            // Lists each writer id passed to AddComponent once, in first-seen order, with no
            // components under it; a VSS backup components document also carries the selected
            // components.
            return new XElement("BACKUP_COMPONENTS", backedUpWriters.Distinct().Select(id => new XElement("WRITER_COMPONENTS", new XAttribute("writerId", id)))).ToString();
        }

        public Guid StartSnapshotSet() { return Guid.NewGuid(); }

        public int DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete)
        {
            // Ignores the set id and forceDelete and forgets every snapshot recorded so far, where
            // VSS deletes only the given snapshot set.
            snapshots.Clear();
            return 0;
        }

        /// <summary>
        /// No-ops in this stub: DoSnapshotSet takes no shadow copy, and PrepareForBackup,
        /// BackupComplete and PostRestore notify no writer, unlike VSS, where these calls drive the
        /// writers through the backup and restore.
        /// </summary>
        public void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport) { }
        public void GatherWriterStatus() { }
        public void SetContext(VssSnapshotContext context) { }
        public void PrepareForBackup() { }
        public void DoSnapshotSet() { }
        public void SetBackupSucceeded(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName, bool succeeded) { }
        public void BackupComplete() { }
        public void AbortBackup() { }
        public void SetSelectedForRestore(Guid writerId, VssComponentType componentType, string logicalPath, string componentName, bool selectedForRestore) { }
        public void SetFileRestoreStatus(Guid writerId, VssComponentType componentType, string logicalPath, string componentName, VssFileRestoreStatus status) { }
        public void PostRestore() { }
        public void Dispose() { }
    }
}
