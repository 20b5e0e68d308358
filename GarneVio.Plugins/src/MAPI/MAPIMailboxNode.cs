/*
 * Represents one mailbox in the backup tree and keeps its display in step with two flags:
 * accessibility and user linkage. These flags drive the backupable state, the icon, the suffixed
 * label and the owning tree item's color. Changing either flag through its setter recomputes all
 * of these in that order. Nodes rebuilt from XML assume both flags are true.
 */
using System;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Plugins.Enums;
using GarneVio.Client.Shared.Common;
using System.Xml;
using DiagnosticsService = GarneVio.Diagnostics.Interfaces.DiagnosticsService;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIMailboxNode : MAPIBaseNode
    {

        private string _name;
        private bool _IsErrorNode;
        private bool _hasMessages;
        private bool _accessible;
        private bool _linkedToUser;
        private int _foldersCount, _messagesCount, _totalItemsCount;

        /// <summary>
        /// The base receives true only when the mailbox is accessible, linked to a user and reports
        /// no error. For example, an accessible, linked mailbox with HasError set gives false.
        /// </summary>
        public MAPIMailboxNode(MAPIPlugin.Wrapper.MAILBOX mailbox)
            : base(mailbox.IsAccessible && mailbox.IsLinkedToUser && !mailbox.HasError)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { mailbox }, System.Threading.Thread.CurrentThread.Name);
            _IsErrorNode = mailbox.HasError;
            _name = mailbox.Name;
            _hasMessages = mailbox.HasMessages;
            _accessible = mailbox.IsAccessible;
            _linkedToUser = mailbox.IsLinkedToUser;
            _foldersCount = 0;
            _messagesCount = 0;
            _totalItemsCount = 0;
            this.ID = mailbox.ID;
            this.SizeBytes = mailbox.Size;
            Type = PluginBackupItemType.Mapi_Mailbox;
            ImageIndex = GetMailboxImageIndex();
        }

        public MAPIMailboxNode(XmlNode node)
            : base(node)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { node }, System.Threading.Thread.CurrentThread.Name);
            _name = node.Attributes["Name"].Value;
            // The XML carries no accessibility or linkage data, so both are taken as true, which
            // selects the plain Mailbox icon. The error flag keeps its default of false.
            _accessible = true;//assume true
            _linkedToUser = true;//assume true
            _hasMessages = node.SelectNodes("message").Count > 0;
            Type = PluginBackupItemType.Mapi_Mailbox;
            ImageIndex = GetMailboxImageIndex();
        }

        public override void UpdateColorAfterExpanded()
        {//set color as active
            // Only turns the owner black for a backupable mailbox. It never sets red, so an item
            // that is already red stays red here.
            if (this.IsBackupable)
            {
                base.Owner.ForeColor = System.Drawing.Color.Black;
            }
        }

        private void UpdateBackupableState()
        {
            // Recomputed from the two flags alone; the error flag is not part of it.
            this.IsBackupable = _accessible && _linkedToUser;
        }

        private void UpdateOwnerColorAndText()
        {
            // Nothing visual changes while the node has no owning tree item. Reading this.Text
            // also refreshes base.Text with the suffixed label.
            if (Owner != null)
            {
                Owner.ForeColor = Helper.IIf<System.Drawing.Color>(this.IsBackupable, System.Drawing.Color.Black, System.Drawing.Color.Red);
                Owner.Text = this.Text;
            }
        }

        /// <summary>
        /// Inaccessibility is checked before linkage, so a mailbox that is both inaccessible and
        /// unlinked shows DeletedMailbox.
        /// </summary>
        private int GetMailboxImageIndex()
        {
            IMAGE_INDEX index;
            if (!_accessible)
            {
                index = IMAGE_INDEX.DeletedMailbox;
            }
            else if (!_linkedToUser)
            {
                index = IMAGE_INDEX.MailboxNotLinked;
            }
            else
            {
                index = IMAGE_INDEX.Mailbox;
            }
            return (int)index;
        }

        public bool IsErrorNode
        {
            get { return _IsErrorNode; }
        }
        public int TotalItemsCount
        {
            get { return _totalItemsCount; }
            set { _totalItemsCount = value; }
        }
        public int FoldersCount
        {
            get { return _foldersCount; }
            set { _foldersCount = value; }
        }
        public int MessagesCount
        {
            get { return _messagesCount; }
            set { _messagesCount = value; }
        }
        
        /// <summary>
        /// Hides the base Text. The getter builds the label from the flags and writes it into
        /// base.Text as a side effect, so base.Text is current only after this getter has been
        /// read. Checks run in the order error, inaccessible, unlinked. For example, a mailbox
        /// named S with an error reads "S (unknown error)" whatever its other flags are.
        /// </summary>
        public new string Text
        {
            get
            {
                string text;
                if (_IsErrorNode)
                {
                    text = String.Format("{0} (unknown error)", _name);
                }
                else if (!_accessible)
                {
                    text = String.Format("{0} (inaccessible)", this._name);
                }
                else if (!this._linkedToUser)
                {
                    text = String.Format("{0} (not linked to any/valid user)", this._name);
                }
                else
                {
                    text = _name;
                }
                base.Text = text;
                return text;
            }
        }
        public bool IsLinkedToUser
        {
            get { return _linkedToUser; }
            set
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], System.Threading.Thread.CurrentThread.Name);
                // Assigning the current value returns early, so the owner is not redrawn.
                if (value == this._linkedToUser)
                {
                    return;
                }
                this._linkedToUser = value;
                // The backupable state must be updated first, because UpdateOwnerColorAndText
                // picks black or red from it.
                UpdateBackupableState();

                ImageIndex = GetMailboxImageIndex();

                UpdateOwnerColorAndText();
            }
        }
        public bool IsAccessible
        {
            get { return _accessible; }
            set
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], System.Threading.Thread.CurrentThread.Name);
                if (value == this._accessible)
                {
                    return;
                }
                this._accessible = value;
                UpdateBackupableState();

                ImageIndex = GetMailboxImageIndex();

                UpdateOwnerColorAndText();
            }
        }
        public string Name
        {
            get { return _name; }
        }
        public bool HasMessages
        {
            get { return _hasMessages; }
        }
    }
}
