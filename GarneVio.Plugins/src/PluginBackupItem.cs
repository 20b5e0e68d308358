using System.Collections;
using GarneVio.Plugins.Enums;
using GarneVio.Client.Shared.Common;

namespace GarneVio.Plugins
{
    [System.Serializable]
    public abstract class PluginBackupItem
    {
        private string text;
        private string fullPath;
        private PluginBackupItemType type;
        private long length;
        private PluginBackupMethod backupMethod;

        private string tempDirectoryBase;
        private ArrayList tempFiles = null;
        private CheckBoxStates checkBoxState;

        /// <summary>
        /// The Text property represents the text, the node will have in the GarneVio client's
        /// file and database treeview.
        /// </summary>
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        /// <summary>
        /// The FullPath property represents the identifier that is used in the job script.
        /// 
        /// Use the backslash as seperator
        /// </summary>
        public string FullPath
        {
            get { return this.fullPath; }
            set { this.fullPath = value; }
        }

        /// <summary>
        /// The type represents the node type.
        /// </summary>
        /// <remarks>
        /// Although most functions are the same by node type, sometimes it's desireable to 
        /// select by node type only in a plugin. For example: When extending a plugin, it might
        /// be important for your to select only node of a certain type to attach you extension
        /// features to.
        /// </remarks>
        public PluginBackupItemType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// The length represents the node length in bytes.
        /// </summary>
        /// <remarks>
        /// For ExchangeStores for example, this value should represent the size the store
        /// have. This value will be used in a progress bar during backup as well as in a display
        /// of the "To be Backup..." size. Therefore, this value is also put into the Size column 
        /// in the file browser. If unknown, set this to -1.
        /// </remarks>
        public long Length
        {
            get { return this.length;}
            set { this.length = value; }
        }

        public virtual PluginBackupMethod BackupMethod
        {
            get { return this.backupMethod; }
            set { this.backupMethod = value; }
        }

        public virtual string TempDirectoryBase
        {
            get { return this.tempDirectoryBase; }
            set { this.tempDirectoryBase = value; }
        }

        public ArrayList TempFiles
        {
            get { return this.tempFiles; }
            set { this.tempFiles = value; }
        }

        public virtual string ZipFileName
        {
            get { return null; }
        }

        public virtual bool IsBackupable
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Allows Windows forms checkboxes to be displayed on right click
        /// </summary>
        public CheckBoxStates CheckBoxState
        {
            get
            {
                return this.checkBoxState;
            }
            set
            {
                this.checkBoxState = value;
            }
        }
    }
}
