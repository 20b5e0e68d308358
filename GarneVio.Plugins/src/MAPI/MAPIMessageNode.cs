/*
 * Wraps one mail item as a Mapi_Message node, built either from a live MESSAGE returned by the
 * wrapper or from a saved XML element. Both constructors fall back to a fixed untitled label for
 * an empty subject. Both pick an icon with GetMessageImageIndex and turn each attachment into a
 * MAPIAttachmentNode. Those attachment nodes sit under a private detached TreeNode, whose children
 * ChildNodes and AttachmentsCount expose. MAPIBaseNode.AddNode later walks ChildNodes to give each
 * attachment a FullPath.
 */
using System;
using System.Xml;
using GarneVio.Diagnostics.Interfaces;
using MAPIPlugin.Wrapper;
using GarneVio.Plugins.Enums;
using GarneVio.Client.Shared.Common;
using System.Windows.Forms;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIMessageNode : MAPIBaseNode
    {
        #region consts
        private const string UNTITLED_MESSAGE = "<Untitled Message>";
        #endregion consts

        #region fields
        /// <summary>
        /// A detached TreeNode used only as a container: its Nodes are the attachments, and it is
        /// not itself added to any tree here.
        /// </summary>
        private System.Windows.Forms.TreeNode _rootNode;
        private string _subject;
        #endregion fields

        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message data. This is sent and returned to the user interface.</param>
        public MAPIMessageNode(MESSAGE message)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { message }, System.Threading.Thread.CurrentThread.Name);

            // Only an exactly empty subject is replaced; a subject of spaces is kept as is.
            this._subject = Helper.IIf<string>((message.Subject != ""), message.Subject, UNTITLED_MESSAGE);

            this.ID = message.ID;
            this.SizeBytes = message.Size;
            this.Text = this._subject;
            this.Type = PluginBackupItemType.Mapi_Message;
            // The icon depends on the message class and its sent, read and attachment flags.
            this.ImageIndex = this.GetMessageImageIndex(message);

            this._rootNode = new System.Windows.Forms.TreeNode();
            // Each attachment becomes a child TreeNode labelled with its Text and tagged with its
            // MAPIAttachmentNode, so AddNode can later reach it through ChildNodes.
            foreach (ATTACHMENT child in message.Attachments)
            {
                MAPIAttachmentNode node = new MAPIAttachmentNode(child);
                System.Windows.Forms.TreeNode newNode = this._rootNode.Nodes.Add(node.Text);
                newNode.Tag = node;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">Xml node.</param>
        public MAPIMessageNode(XmlNode node)
            : base(node)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { node }, System.Threading.Thread.CurrentThread.Name);

            // The Subject attribute must exist; a missing attribute throws before any fallback
            // applies.
            this._subject = Helper.IIf<string>((node.Attributes["Subject"].Value != ""), node.Attributes["Subject"].Value, UNTITLED_MESSAGE);

            this.Text = this._subject;
            this.Type = PluginBackupItemType.Mapi_Message;

            // Only the four fields GetMessageImageIndex reads are filled. This MESSAGE is used
            // just for the icon choice and is not kept.
            MESSAGE message = new MESSAGE();
            message.Class = node.Attributes["Class"].Value;
            message.IsSent = bool.Parse(node.Attributes["IsSent"].Value);
            message.IsRead = bool.Parse(node.Attributes["IsRead"].Value);
            message.HasAttachments = bool.Parse(node.Attributes["HasAttachments"].Value);
            this.ImageIndex = this.GetMessageImageIndex(message);

            this._rootNode = new System.Windows.Forms.TreeNode();
            // Only attachment elements that are direct children of this message element are read.
            foreach (System.Xml.XmlNode childNode in node.SelectNodes("attachment"))
            {
                MAPIAttachmentNode attachmentNode = new MAPIAttachmentNode(childNode);
                System.Windows.Forms.TreeNode newNode = this._rootNode.Nodes.Add(attachmentNode.Text);
                newNode.Tag = attachmentNode;
            }
        }
        #endregion constructors

        #region methods
        public uint AttachmentsCount
        {
            get
            {
                // The count of container children cast to uint, so zero attachments give 0.
                return (uint)this._rootNode.Nodes.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsBackupable.
        /// </summary>
        public override bool IsBackupable
        {
            get
            {
                // Always true for messages, whatever value the base class field holds.
                return true;
            }
        }

        /// <summary>
        /// Gets the root node.
        /// </summary>
        public System.Windows.Forms.TreeNodeCollection ChildNodes
        {
            get
            {
                // The live collection of the container node, not a copy.
                return this._rootNode.Nodes;
            }
        }

        /// <summary>
        /// Gets the subject 
        /// </summary>
        public string Subject
        {
            get
            {
                return this._subject;
            }
        }
        #endregion methods

        /// <summary>
        /// Chooses an icon from the message class; classes it does not recognise keep Unresolved.
        /// </summary>
        private int GetMessageImageIndex(MESSAGE message)
        {
            IMAGE_INDEX imageIndex = IMAGE_INDEX.Unresolved;
            // Matches the whole class string exactly and case-sensitively. For example,
            // IPM.Note.Custom matches no case and reaches default.
            switch (message.Class)
            {
                case "IPM.Post":
                    imageIndex = IMAGE_INDEX.Post;
                    break;
                case "IPM.Post.Rss":
                    imageIndex = IMAGE_INDEX.RssPost;
                    break;
                case "IPM.Contact":
                    imageIndex = IMAGE_INDEX.Contact;
                    break;
                case "REPORT.IPM.Note.NDR":
                    imageIndex = IMAGE_INDEX.MessageUndeliverable;
                    break;
                case "IPM.StickyNote":
                    imageIndex = IMAGE_INDEX.StickyNote;
                    break;
                case "IPM.InkNotes":
                    imageIndex = IMAGE_INDEX.InkNote;
                    break;
                case "IPM.Note.Rules.OofTemplate.Microsoft":
                    imageIndex = IMAGE_INDEX.RuleAbsent;
                    break;
                case "IPM.Task":
                    imageIndex = IMAGE_INDEX.Task;
                    break;
                case "IPM.TaskRequest":
                    imageIndex = IMAGE_INDEX.TaskRequest;
                    break;
                case "IPM.TaskRequest.Accept":
                    imageIndex = IMAGE_INDEX.TaskRequestAccepted;
                    break;
                case "IPM.Schedule.Meeting.Request":
                    imageIndex = IMAGE_INDEX.MeetingRequest;
                    break;
                case "IPM.Schedule.Meeting.Canceled":
                    imageIndex = IMAGE_INDEX.MeetingCanceled;
                    break;

                case "IPM.Activity":
                    imageIndex = IMAGE_INDEX.JournalEntry;
                    break;
                case "REPORT.IPM.Schedule.Meeting.Request.NDR":
                    imageIndex = IMAGE_INDEX.MessageUndeliverable;
                    break;
                case "IPM.Schedule.Meeting.Resp.Tent":
                    imageIndex = IMAGE_INDEX.MeetingResponseTentative;
                    break;
                case "IPM.Schedule.Meeting.Resp.Neg":
                    imageIndex = IMAGE_INDEX.MeetingResponseNegative;
                    break;
                case "IPM.Schedule.Meeting.Resp.Pos":
                    imageIndex = IMAGE_INDEX.MeetingResponsePositive;
                    break;
                case "IPM.Appointment":
                    imageIndex = IMAGE_INDEX.Appointment;
                    break;
                case "IPM.DistList":
                    imageIndex = IMAGE_INDEX.DistributionList;
                    break;

                case "IPM.Note":
                case "IPM.Note.StorageQuotaWarning":
                case "IPM.Note.SMIME.MultipartSigned":
                    // For plain notes, an unsent item shows as a draft. A sent item picks read or
                    // unread, each with or without the attachment variant.
                    if (!message.IsSent)
                    {
                        imageIndex = IMAGE_INDEX.Draft;
                    }
                    else if (message.IsRead)
                    {
                        imageIndex = Helper.IIf<IMAGE_INDEX>(message.HasAttachments,
                            IMAGE_INDEX.MessageReadWithAttachment, IMAGE_INDEX.MessageRead);
                    }
                    else
                    {
                        imageIndex = Helper.IIf<IMAGE_INDEX>(message.HasAttachments,
                            IMAGE_INDEX.MessageUnreadWithAttachment, IMAGE_INDEX.Message);
                    }
                    break;

                default:
                    // IndexOf returning 0 is a prefix test, so IPM.Note.SpamReportForm followed by
                    // any suffix counts. IsSent is ignored on this branch.
                    if (message.Class.IndexOf("IPM.Note.SpamReportForm") == 0 || message.Class.IndexOf("IPM.Note.ApprovedSenderForm") == 0)
                    {
                        if (message.IsRead)
                        {
                            imageIndex = Helper.IIf<IMAGE_INDEX>(message.HasAttachments,
                                IMAGE_INDEX.SpamMessageReadWithAttachment, IMAGE_INDEX.SpamMessageRead);
                        }
                        else
                        {
                            imageIndex = Helper.IIf<IMAGE_INDEX>(message.HasAttachments,
                                IMAGE_INDEX.SpamMessageUnreadWithAttachment, IMAGE_INDEX.SpamMessageUnread);
                        }
                    }
                    else
                    {
                        // Unknown classes are written to the trace and keep the Unresolved icon.
                        System.Diagnostics.Trace.WriteLine(String.Format("{0}", message.Class));
                    }

                    break;
            }

            return (int)imageIndex;
        }
    }
}
