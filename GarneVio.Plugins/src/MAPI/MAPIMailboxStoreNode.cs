/*
 * Represents a mailbox store in the backup tree. Its mounted flag decides the icon, the label
 * suffix, whether the ID is copied, the backupable state and the owner color. Nodes rebuilt from
 * XML assume the store is mounted and always read its ID.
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
    public class MAPIMailboxStoreNode : MAPIBaseNode
    {
        private bool _mounted;
        private int _mailboxesCount;
        private string _name;

        public MAPIMailboxStoreNode(MAPIPlugin.Wrapper.MAILBOX_STORE_INFO mailboxStoreInfo)
            : base(false)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { mailboxStoreInfo }, System.Threading.Thread.CurrentThread.Name);
            _name = mailboxStoreInfo.Name;
            _mounted = mailboxStoreInfo.IsMounted;
            // Stays zero until a caller assigns the count.
            _mailboxesCount = 0;
            Type = PluginBackupItemType.Mapi_MailboxStore;
            // A mounted store gets the MailboxStore icon; a dismounted one gets
            // DismountedMailboxStore.
            ImageIndex = (int)Helper.IIf<IMAGE_INDEX>(_mounted, IMAGE_INDEX.MailboxStore, IMAGE_INDEX.DismountedMailboxStore);
            // The ID is copied only for a mounted store. A dismounted store keeps whatever ID the
            // base already holds.
            if (_mounted)
            {
                ID = mailboxStoreInfo.ID;
            }
        }
        public MAPIMailboxStoreNode(XmlNode node)
            : base(false)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { node }, System.Threading.Thread.CurrentThread.Name);
            _name = node.Attributes["Name"].Value;
            _mounted = true;//assume true
            Type = PluginBackupItemType.Mapi_MailboxStore;
            ImageIndex = (int)IMAGE_INDEX.MailboxStore;
            ID = node.Attributes["ID"].Value;
        }

        public override void UpdateColorAfterExpanded()
        {//set color as active
            // Only turns the owner black for a mounted store; it never sets red.
            if (this.IsMounted)
            {
                base.Owner.ForeColor = System.Drawing.Color.Black;
            }
        }

        public int MailboxesCount
        {
            get { return _mailboxesCount; }
            set { _mailboxesCount = value; }
        }
        /// <summary>
        /// Hides the base Text, and reading it also writes the label into base.Text. For example, a
        /// dismounted store named S reads "S (unmounted)".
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
                // Setting the current value returns early, leaving IsBackupable, the icon and the
                // owner untouched.
                if (value == this._mounted)
                {
                    return;
                }
                this._mounted = value;
                // The backupable state follows the mount state directly.
                IsBackupable = _mounted;

                ImageIndex = (int)Helper.IIf<IMAGE_INDEX>(_mounted, IMAGE_INDEX.MailboxStore, IMAGE_INDEX.DismountedMailboxStore);

                // Visual updates are skipped until the node has an owning tree item. Reading
                // this.Text here also refreshes base.Text.
                if (Owner != null)
                {
                    Owner.ForeColor = Helper.IIf<System.Drawing.Color>(_mounted, System.Drawing.Color.Black, System.Drawing.Color.Red);
                    Owner.Text = this.Text;
                }
            }
        }
    }
}
