/*
 * A file as a backup resource. Its size, existence and times come from the plug-in's data when
 * PluginData is set, else from the file at FullName. Attributes, Extension, Name and the directory
 * properties are not redirected to the plug-in data.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GarneVio.Business.Backuper.BackupEntities
{
    [Serializable]
    [DataContract]
    public class CustomFileInfo : CustomFileSystemInfo
    {
        public CustomFileInfo() { }

        public CustomFileInfo(string fileName) : base(fileName) { }

        protected override FileSystemInfo Info { get { return new FileInfo(FullName); } }

        /// <summary>
        /// Makes a new FileInfo on each read, so when PluginData is null and the file is missing,
        /// this throws.
        /// </summary>
        public long Length { get { return PluginData != null ? PluginData.Data.GetLength() : new FileInfo(FullName).Length; } }

        public override bool Exists { get { return PluginData != null ? PluginData.Data.Exists : base.Exists; } }

        public override DateTime CreationTime { get { return PluginData != null ? PluginData.Data.CreationTime : base.CreationTime; } }

        public override DateTime LastWriteTime { get { return PluginData != null ? PluginData.Data.LastWriteTime : base.LastWriteTime; } }

        public string DirectoryName { get { return Path.GetDirectoryName(FullName); } }

        public CustomDirectoryInfo Directory { get { return new CustomDirectoryInfo(DirectoryName); } }

        /// <summary>Set when the file's data comes from a plug-in rather than from the disk.</summary>
        [NonSerialized]
        private PluginData pluginData;

        /// <summary>
        /// The backing field is marked NonSerialized, so a deserialized copy has no PluginData and
        /// falls back to the disk values.
        /// </summary>
        public PluginData PluginData { get { return pluginData; } set { pluginData = value; } }
    }
}
