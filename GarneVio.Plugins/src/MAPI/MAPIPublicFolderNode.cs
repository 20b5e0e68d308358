using System;
using System.Xml;
using MAPIPlugin.Wrapper;
using GarneVio.Plugins.Enums;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIPublicFolderNode : MAPIBaseNode
    {
        #region fields
        private string _name;
        private bool _hasSubfolders;
        private bool _hasMessages;
        /// <summary>
        /// Total sub folder in this node
        /// </summary>
        private long _subfoldersCount;

        /// <summary>
        /// Total Message count in this node
        /// </summary>
        private long _messagesCount;

        /// <summary>
        /// Total item count
        /// </summary>
        private long _totalItemsCount;



        #endregion fields

        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="publicFolder">Folder properties.</param>
        public MAPIPublicFolderNode(FOLDER publicFolder)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { publicFolder }, System.Threading.Thread.CurrentThread.Name);

            this._name = publicFolder.Name;
            this._hasSubfolders = publicFolder.HasSubfolders;
            this._hasMessages = publicFolder.HasMessages;

            this._subfoldersCount = 0;
            this._messagesCount =0;
            this._totalItemsCount = 0;

            this.ID = publicFolder.ID;
            this.SizeBytes = publicFolder.Size;
            this.Text = this._name;
            this.Type = PluginBackupItemType.Mapi_PublicFolder;
            this.ImageIndex = (int)IMAGE_INDEX.UserFolder;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">Xml node.</param>
        public MAPIPublicFolderNode(XmlNode node)
            : base(node)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { node }, System.Threading.Thread.CurrentThread.Name);

            this._name = node.Attributes["Name"].Value;
            this._hasSubfolders = node.SelectNodes("folder").Count > 0;
            this._hasMessages = node.SelectNodes("message").Count > 0;

            this.Text = this._name;
            this.Type = PluginBackupItemType.Mapi_PublicFolder;
            this.ImageIndex = (int)IMAGE_INDEX.UserFolder;
        }
        #endregion constructors

        #region accessors

        /// <summary>
        /// Gets or sets the TotalItemsCount.
        /// </summary>
        public long TotalItemsCount
        {
            get
            {
                return this._totalItemsCount;
            }
            set
            {
                this._totalItemsCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the SubfoldersCount.
        /// </summary>
        public long SubfoldersCount
        {
            get
            {
                return this._subfoldersCount;
            }
            set
            {
                this._subfoldersCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the MessagesCount.
        /// </summary>
        public long MessagesCount
        {
            get
            {
                return this._messagesCount;
            }
            set
            {
                this._messagesCount = value;
            }
        }

        /// <summary>
        /// Gets the node name.
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
        }

        /// <summary>
        /// Gets a value indiciating whether there are subfolders.
        /// </summary>
        public bool HasSubfolders
        {
            get
            {
                return this._hasSubfolders;
            }
        }

        /// <summary>
        /// Gets a value indiciating whether there are messages.
        /// </summary>
        public bool HasMessages
        {
            get
            {
                return this._hasMessages;
            }
        }
        #endregion accessors

    }
}
