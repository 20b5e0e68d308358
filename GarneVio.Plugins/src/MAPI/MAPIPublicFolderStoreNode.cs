/*
 * Represents a public folder store in the backup tree. Its mounted flag drives the icon, the label
 * suffix, whether the ID is copied, the backupable state and the owner color. HasMessages is set
 * once at construction, from the store's message count or from child message elements. The three
 * ulong counters and the write-only Size are filled in later by callers.
 */
using GarneVio.Client.Shared.Common;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Plugins.Enums;
using System;
using System.Xml;
using DiagnosticsService = GarneVio.Diagnostics.Interfaces.DiagnosticsService;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIPublicFolderStoreNode : MAPIBaseNode
    {
        private bool _hasMessages;
        private bool _mounted;
        private ulong _publicFoldersCount, _messagesCount, _totalItemsCount;
        private string _name;

        public MAPIPublicFolderStoreNode(MAPIPlugin.Wrapper.PUBLIC_FOLDER_STORE_INFO publicFolderStoreInfo)
            : base(false)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { publicFolderStoreInfo }, System.Threading.Thread.CurrentThread.Name);
            _name = publicFolderStoreInfo.Name;
            _mounted = publicFolderStoreInfo.IsMounted;
            // A store reporting a MessagesCount of 0 gets HasMessages false, and any positive
            // count gives true. The node's own counters below still start at zero.
            _hasMessages = publicFolderStoreInfo.MessagesCount > 0;
            _publicFoldersCount = 0;
            _messagesCount = 0;
            _totalItemsCount = 0;
            Type = PluginBackupItemType.Mapi_PublicFolderStore;
            ImageIndex = (int)Helper.IIf<IMAGE_INDEX>(_mounted, IMAGE_INDEX.PublicFolderStore, IMAGE_INDEX.DismountedPublicFolderStore);
            // The ID is copied only for a mounted store. A dismounted store keeps the base's ID.
            if (_mounted)
            {
                ID = publicFolderStoreInfo.ID;
            }
        }
        public MAPIPublicFolderStoreNode(XmlNode node)
            : base(false)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { node }, System.Threading.Thread.CurrentThread.Name);
            _name = node.Attributes["Name"].Value;
            // The XML holds no mount state, so the store is taken as mounted, which is why the
            // PublicFolderStore icon is set directly.
            _mounted = true;//assume true
            // Counts only direct child elements named message.
            _hasMessages = node.SelectNodes("message").Count > 0;
            Type = PluginBackupItemType.Mapi_PublicFolderStore;
            ImageIndex = (int)IMAGE_INDEX.PublicFolderStore;
            ID = node.Attributes["ID"].Value;
        }

        public override void UpdateColorAfterExpanded()
        {//set color as active
            if (this.IsMounted)
            {
                base.Owner.ForeColor = System.Drawing.Color.Black;
            }
        }

        /// <summary>
        /// Write-only; it forwards to SizeBytes. Neither constructor here sets a size.
        /// </summary>
        public long Size
        {
            set { SizeBytes = value; }
        }
        
        public ulong TotalItemsCount
        {
            get { return _totalItemsCount; }
            set { _totalItemsCount = value; }
        }
        public ulong PublicFoldersCount
        {
            get { return _publicFoldersCount; }
            set { _publicFoldersCount = value; }
        }
        public ulong MessagesCount
        {
            get { return _messagesCount; }
            set { _messagesCount = value; }
        }

        /// <summary>
        /// Hides the base Text, and reading it also writes the label into base.Text. For example, a
        /// dismounted store named P reads "P (unmounted)".
        /// </summary>
        public new string Text
        {
            get
            {
                string text;
                if (!_mounted)
                {
                    text = String.Format("{0} (unmounted)", this._name);
                }
                else
                {
                    text = _name;
                }
                base.Text = text;
                return text;
            }
        }
        public bool IsMounted
        {
            get { return _mounted; }
            set
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], System.Threading.Thread.CurrentThread.Name);
                // Setting the current value returns early, so backupable state, icon and owner are
                // left as they are.
                if (value == this._mounted)
                {
                    return;
                }
                this._mounted = value;
                IsBackupable = _mounted;

                ImageIndex = (int)Helper.IIf<IMAGE_INDEX>(_mounted, IMAGE_INDEX.PublicFolderStore, IMAGE_INDEX.DismountedPublicFolderStore);

                // The color and label are refreshed only once the node has an owning tree item.
                if (Owner != null)
                {
                    Owner.ForeColor = Helper.IIf<System.Drawing.Color>(_mounted, System.Drawing.Color.Black, System.Drawing.Color.Red);
                    Owner.Text = this.Text;
                }
            }
        }
        public bool HasMessages
        {
            get { return _hasMessages; }
        }
    }
}
