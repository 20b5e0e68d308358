using System;
using System.IO;
using System.Runtime.Serialization;
using GarneVio.Business.ResourceModel;
using GarneVio.Entities;

namespace GarneVio.Business.Backuper.BackupEntities
{
    /// <summary>
    /// A file or folder of the local machine taken as a backup resource; Resource.Name holds its full path.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class CustomFileSystemInfo : Resource
    {
        protected CustomFileSystemInfo() { }

        protected CustomFileSystemInfo(string path) : base(path) { }

        protected abstract FileSystemInfo Info { get; }

        public string FullName { get { return base.Name; } }

        public new string Name { get { return Info.Name; } }

        /// <summary>The path as the user knows it, without the shadow copy volume.</summary>
        public string OriginalPath { get { return VssNameCorrector.GetFriendlyName(FullName); } }

        public virtual bool Exists { get { return Info.Exists; } }

        public FileAttributes Attributes { get { return Info.Attributes; } }

        public string Extension { get { return Info.Extension; } }

        public virtual DateTime CreationTime { get { return Info.CreationTime; } }

        public DateTime CreationTimeUtc { get { return CreationTime.ToUniversalTime(); } }

        public virtual DateTime LastWriteTime { get { return Info.LastWriteTime; } }

        public DateTime LastWriteTimeUtc { get { return LastWriteTime.ToUniversalTime(); } }

        public override string ToString()
        {
            return FullName;
        }
    }
}
