/*
 * Plugin data backed by a file on the local filesystem. Every read goes through ResultPath, which
 * prefers VssFileName when it is non-empty and otherwise falls back to LocalPath, so a VSS copy of
 * the file is read instead of the live one. Timestamps, existence, length and the input stream are
 * all taken fresh from that path on each call.
 */
using System;
using System.IO;
using GarneVio.Plugins.Common.Implementation.Base;

namespace GarneVio.Plugins.Common.Implementation
{
    /// <summary>
    /// Used when we need to backup local files from the local filesystem.
    /// </summary>
    public class LocalFilePluginData : BasePluginData
    {
        #region Properites

        private string ResultPath
        {
            get
            {
                if (!string.IsNullOrEmpty(VssFileName))
                {
                    return this.VssFileName;
                }
                else
                {
                    return this.LocalPath;
                }
            }
        }

        public override DateTime CreationTime
        {
            get { return new FileInfo(this.ResultPath).CreationTime; }
        }

        public override DateTime LastWriteTime
        {
            get { return new FileInfo(this.ResultPath).LastWriteTime; }
        }

        public override bool Exists
        {
            get { return new FileInfo(this.ResultPath).Exists; }
        }

        /// <summary>
        /// Represents a temporary filename used by VSS to backup the file in the local location.
        /// </summary>
        public string VssFileName { get; set; }

        #endregion Properites

        #region Constructors

        public LocalFilePluginData() : base()
        {

        }

        public LocalFilePluginData(string localPath, string serverPathPrefix, string vssFilename) : base(localPath, serverPathPrefix)
        {
            this.VssFileName = vssFilename;
        }

        #endregion Constructors

        #region Methods

        public override System.IO.Stream GetDataInputStream()
        {
            // FileShare.ReadWrite lets the file be opened while other processes still have it open
            // for reading or writing.
            return File.Open(this.ResultPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public override long GetLength()
        {
            // A missing file yields -1 instead of the exception FileInfo.Length would throw.
            if (!this.Exists)
            {
                return -1;
            }

            return new FileInfo(this.ResultPath).Length;
        }

        #endregion Methods
    }
}
