using System;
using MAPIPlugin.Wrapper;

namespace GarneVio.Plugins.MAPI
{
    /// <summary>
    /// Class holding information about actions performed on a MAPI object.
    /// </summary>
    public class MAPIEventArgs
    {
        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="e">Plugin level info for the action performed.</param>
        public MAPIEventArgs(ObjectEventArgs e)
        {
            this.Timestamp = DateTime.Now;
            this.ActionType = (MAPI_ACTION_TYPE)e.ActionType;
            this.Info = e.Info;
            this.ObjectName = e.ObjectName;
            this.ObjectFileSize = e.ObjectFileSize;
            this.ObjectFilePath = e.ObjectFilePath;
            this.FullDisplayPath = e.FullDisplayPath;
        }
        #endregion constructors

        #region accessors
        /// <summary>
        /// Gets ObjectFilePath
        /// </summary>
        public string ObjectFilePath { get; private set; }

        /// <summary>
        /// Gets ObjectFileSize
        /// </summary>
        public long ObjectFileSize { get; private set; }

        /// <summary>
        /// Gets FullDisplayPath 
        /// </summary>
        public string FullDisplayPath { get; private set; }

        /// <summary>
        /// Gets ObjectName.
        /// </summary>
        public string ObjectName { get; private set; }

        /// <summary>
        /// Gets Info.
        /// </summary>
        public string Info { get; private set; }

        /// <summary>
        /// Gets ActionType.
        /// </summary>
        public MAPI_ACTION_TYPE ActionType { get; private set; }

        /// <summary>
        /// Gets Timestamp.
        /// </summary>
        public DateTime Timestamp { get; private set; }
        #endregion accessors
    }
}
