/*
 * Represents a mail folder in the backup tree, built from either a live wrapper folder or a saved
 * XML element. Both constructors fill the same private state (name, folder type, system flag and
 * child flags) and then derive the icon from it through GetFolderImageIndex, so those fields must
 * be set before that call. The three counters start at zero and change only through their public
 * setters.
 */
using System;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Plugins.Enums;
using System.Xml;
using DiagnosticsService = GarneVio.Diagnostics.Interfaces.DiagnosticsService;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIFolderNode : MAPIBaseNode
    {
        /// <summary>
        /// Shown in place of the Name attribute when the XML node's IsTop attribute is true.
        /// </summary>
        private const string ROOT_MESSAGES_FOLDER_NAME = "<Root messages>";

        private string _name;
        private MAPIPlugin.Wrapper.FOLDER_TYPE _type;
        private bool _hasSubfolders;
        private bool _hasMessages;
        private bool _isSystem;
        private long _subfoldersCount;
        private long _messagesCount;
        private long _totalItemsCount;

        public MAPIFolderNode(MAPIPlugin.Wrapper.FOLDER folder)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { folder }, System.Threading.Thread.CurrentThread.Name);
            _name = folder.Name;
            _type = folder.Type;
            _isSystem = folder.IsSystem;
            _hasSubfolders = folder.HasSubfolders;
            _hasMessages = folder.HasMessages;
            // Counts are not known when the node is built, so they stay zero until a caller
            // assigns them.
            _subfoldersCount = 0;
            _messagesCount = 0;
            _totalItemsCount = 0;
            this.ID = folder.ID;
            this.SizeBytes = folder.Size;
            Text = _name;
            Type = PluginBackupItemType.Mapi_Folder;
            ImageIndex = GetFolderImageIndex();
        }
        public MAPIFolderNode(XmlNode node)
            : base(node)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { node }, System.Threading.Thread.CurrentThread.Name);
            // Boolean.Parse accepts only "True" or "False" (in any case) and throws
            // FormatException for anything else. A missing attribute throws
            // NullReferenceException.
            if (!Boolean.Parse(node.Attributes["IsTop"].Value))
            {//1. this is node for MAPI folder
                _name = node.Attributes["Name"].Value;
            }
            else
            {//2. this is node for messages in the root MAPI folder
                _name = ROOT_MESSAGES_FOLDER_NAME;
            }
            _type = StringToEnum(node.Attributes["Type"].Value);
            _isSystem = Boolean.Parse(node.Attributes["IsSystem"].Value);
            // Both child flags come from direct child elements, not from stored values. For
            // example, one <folder> child and no <message> child give HasSubfolders true and
            // HasMessages false.
            _hasSubfolders = node.SelectNodes("folder").Count > 0;
            _hasMessages = node.SelectNodes("message").Count > 0;
            this.Text = this._name;
            Type = PluginBackupItemType.Mapi_Folder;
            ImageIndex = GetFolderImageIndex();
        }

        /// <summary>
        /// Looks the string up by name in FOLDER_TYPE through Enum.Parse, which is case-sensitive
        /// here and throws ArgumentException for a name that is not in the enum. A numeric string
        /// is also accepted.
        /// </summary>
        private MAPIPlugin.Wrapper.FOLDER_TYPE StringToEnum(string value)
        {
            Type folderType = MAPIPlugin.Wrapper.FOLDER_TYPE.CONTACTS.GetType();
            return (MAPIPlugin.Wrapper.FOLDER_TYPE)Enum.Parse(folderType, value);
        }

        public long TotalItemsCount
        {
            get { return _totalItemsCount; }
            set { _totalItemsCount = value; }
        }
        public long SubfoldersCount
        {
            get { return _subfoldersCount; }
            set { _subfoldersCount = value; }
        }
        public long MessagesCount
        {
            get { return _messagesCount; }
            set { _messagesCount = value; }
        }
        public string Name
        {
            get { return _name; }
        }
        public bool IsSystem
        {
            get { return _isSystem; }
        }
        public bool HasSubfolders
        {
            get { return _hasSubfolders; }
        }
        public bool HasMessages
        {
            get { return _hasMessages; }
        }

        /// <summary>
        /// Only system folders get a type-specific icon. A non-system folder always shows
        /// UserFolder, even when its type is INBOX. A system folder whose type matches none of the
        /// cases also falls back to UserFolder. Example: a system CALENDAR folder gets the Calendar
        /// icon, while a non-system CALENDAR folder gets UserFolder.
        /// </summary>
        private int GetFolderImageIndex()
        {
            IMAGE_INDEX index = IMAGE_INDEX.UserFolder;
            if (_isSystem)
            {
                switch (_type)
                {
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.CALENDAR:
                        index = IMAGE_INDEX.Calendar;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.CONTACTS:
                        index = IMAGE_INDEX.Contacts;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.DELETED_ITEMS:
                        index = IMAGE_INDEX.DeletedItems;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.DRAFTS:
                        index = IMAGE_INDEX.Drafts;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.INBOX:
                        index = IMAGE_INDEX.Inbox;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.JOURNAL:
                        index = IMAGE_INDEX.Journal;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.JUNK:
                        index = IMAGE_INDEX.Junk;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.NOTES:
                        index = IMAGE_INDEX.Notes;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.OUTBOX:
                        index = IMAGE_INDEX.Outbox;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.SENT_ITEMS:
                        index = IMAGE_INDEX.SentItems;
                        break;
                    case MAPIPlugin.Wrapper.FOLDER_TYPE.TASKS:
                        index = IMAGE_INDEX.Tasks;
                        break;
                    default:
                        break;
                }
            }
            return (int)index;
        }
    }
}
