/*
 * Abstract base for one piece of plugin data: it stores a local path and a prefix, and leaves
 * timestamps, existence, length and the content stream to subclasses, which read them from
 * wherever their data lives.
 */
using System;
using System.IO;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation.Base
{
    public abstract class BasePluginData : IPluginData
    {
        protected BasePluginData()
        {
        }

        /// <summary>
        /// serverPathPrefix is stored as PluginPrefix.
        /// </summary>
        protected BasePluginData(string localPath, string serverPathPrefix)
        {
            LocalPath = localPath;
            PluginPrefix = serverPathPrefix;
        }

        #region File Info

        public abstract DateTime CreationTime { get; }
        public abstract DateTime LastWriteTime { get; }
        public abstract bool Exists { get; }


        public string LocalPath { get; set; }
        public string PluginPrefix { get; set; }

        #endregion

        #region Action Role

        public virtual Guid WriterId { get; set; }
        public virtual string WriterName { get; set; }

        #endregion

        public abstract Stream GetDataInputStream();

        public abstract long GetLength();
    }
}
