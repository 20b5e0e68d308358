namespace MAPIPlugin.Wrapper
{
     using System;  //  .NET
     using MAPI33;  //  MAPILab 3.3

     using MAPIPlugin;
     using MAPIPlugin.Helpers;

     internal interface IMapi : IDisposable
     {
          void Initialize(bool remote, string exchangeServer);
          void Uninitialize();
          void Uninitialize(bool forceLogoff);
          void Logon(string serverName);
          void Logoff();
     }

     public struct ATTACHMENT
     {
          public UInt32 Number;
          public string FileName;
          public long Size;
     }

     public struct BACKUP_INFO
     {
          public bool IsFull;
          public string ReferenceDirectory;
          public int NextNumber;
     }

     public enum ACTION_TYPE
     {
          UNKNOWN = 0,
          NOTIFIED = 1,
          DELETED = 2,
          CREATED = 3,
          SAVED = 4,
          BACKED_UP = 5,
          RESTORED = 6,
          NO_MAILBOXES = 7,
          STORE_DISMOUNTED = 8,
          NOT_FOUND = 9,
          PARENT_FOLDER_NOT_FOUND = 10,
          INACCESSIBLE = 11,
     }

     public struct MAILBOX
     {
          internal ENTRYID EID;  //  Entry ID of a user's private store (has the form <flags>:<server_name>:<store_name>)
          public string ID;  //  Entry ID of a user's primary public folder store (has the form <flags>:<server_name>:<store_name>)
          public string Name;  //  The short name (the first part, up to the '@' sign, of the display name) of the user
          public string LegacyExchangeDN;
          public UInt64 TotalMessagesCount;
          // The following props either are initialized by GetMailbox(MAILBOX_ITEM) or aren't initialized at all:
          public string NTuserName;  //  Ntmbrsdmailbox
          public byte[] LinkedUserSID;  //  PR_EMS_AB_SID
          public string LinkedUserHomeMDB;  //  PR_EMS_AB_HOME_MDB
          public string LinkedUserName;  //  PR_TRANSMITABLE_DISPLAY_NAME (typically gets set to something like 'First Last', as found in AD)
          public long Size;
          internal string LastLogon;  //  Ntmbrlastlogontime converted to date/time string
          internal string LastLogoff;  //  Ntmbrlastlogofftime converted to date/time string
          public bool HasMessages;  //  set to true if folders tree has at least one message starting from this folder
          public bool HasFolders;  //  set if folders tree has at least one subfolder starting from this folder
          public bool IsAccessible;  //  set if folders tree can be read starting from this folder
          public string Comment;  //  PR_COMMENT0 (might occur as PR_COMMENT)
          internal USER User;  //  AD user linked to this mailbox
          public bool IsLinkedToUser;  //  set if there's an AD user linked to this mailbox
          public string Created;  //  Date/time string
          public string Modified;  //  Date/time string
          public bool Checked;  //  set by outside environment (to be used in GUI)
          public bool HasError;  //  set if the mailbox is somehow innaccessible
          public Guid UserGUID;  //  MAILBOX_USER_INFORMATION.objectGUID

          public MESSAGE[] Messages;
          public FOLDER[] Folders;
     };

     public struct MAILBOX_STORE_INFO
     {
          public string ID;  //  Entry ID of a user's private store (has the form <flags>:<server_name>:<store_name>)
          public bool IsMounted;  //  set if the store is mounted, otherwise it's dismounted which means its content is innaccessible
          public string Name;  //  The second part, after ':', of the ID
          public bool IsContainer;  //  set true, if there's either at least one MAILBOX defined or
                                    //  DeletedMailboxCount > 0, otherwise the store is considered to be empty
                                    //  (means there are no mailboxes defined and no deleted mailboxes to restore)
          public int MailboxesCount;  //  Full mailbox count (including deleted mailboxes if any)
     }

     public struct MAILBOX_INFO
     {
          public bool IsContainer;  //  When values greater than zero are returned, means that the mailbox is not empty
          public int FoldersCount;  //  Number of subfolders (recursive)
          public int MessagesCount;  //  Number of messages as stored in the default folders of each folder
          public int TotalItemsCount;
          public long Size;  //  Number of bytes occupied by the mailbox
     }

     public struct SERVER_INFO
     {
          public bool IsContainer;  //  When FolderCount or/and StoreCount is/are greater than zero, indicates that the server is declared as container
          //                         //  otherwise (i.e. if any of PublicStore or MailboxesCount is missing) the server is considered empty
          public int StoresCount;  //  Returns number of message stores (retrieved from the store groups)
     }

     public enum OBJECT_TYPE
     {
          UNKNOWN = 0,
          DISK_FILE,
          DISK_DIRECTORY,
          MAPI_STORE,
          MAPI_MAILBOX,
          MAPI_FOLDER,
          MAPI_MESSAGE,
          MAPI_ATTACHMENT,
          MAPI_PST_FOLDER,
          SYSTEM
     }

     public struct FOLDER
     {
          internal ENTRYID EID;  //  Entry ID, a PT_BINARY used in IMAPISession.OpenEntry() method
          public string ID;  //  Entry ID formatted string: has the form <flags>:<mailbox_guid>:<server_name>:<mailbox_dn>
          public string Name;
          public FOLDER_TYPE Type;
          public bool IsSystem;
          public bool IsTop;
          public bool HasSubfolders;
          public bool HasMessages;
          public long Size;
          public long PstFileSize;  //  Size of the folder in the PST file if this is an archive
          public string PstFilePath;  //  Full path to the PST file
          public string Created;
          public string Modified;
          public bool Checked;  //  set by outside environment (to be used in GUI)
          internal IMAPIFolder Parent;

          public MESSAGE[] Messages;
          public FOLDER[] Folders;
     };

     public struct FOLDER_INFO
     {
          public bool IsContainer;  //  When FoldersCount > 0 or MessagesCount > 0 means that the folder contains subfolders and/or messages
                                    //  - for each subfolder an extra folder container is created to put its items in
          public int SubfoldersCount;
          public int MessagesCount;
          public int TotalItemsCount;  //  Note: this property is not used in GetFolderInfo method
          public long Size;
     };

     public struct PUBLIC_FOLDER_STORE
     {
          internal ENTRYID EID;  //  In this structure is used only for recipients retrieval on POP3 sites (0x1000001F|0x2901)
          public string ID;  //  Only for POP3 sites
          public string Name;  //  In this structure is used only for recipients retrieval on POP3 sites (0x1000001F|0x2903 or "Public Folders - <tenant.domain.tld>")
          public int TotalMessagesCount;  //  Total number of messages
          public long TotalSize;  //  Total size of the public folder store in bytes
          public bool HasMessages;  //  set if hierarchy tree has at least one message starting from this folder
          public bool HasFolders;  //  set if hierarchy tree has at least one subfolder starting from this folder
          public string Comment;  //  PR_COMMENT0 (might occur as PR_COMMENT)
          public bool IsMounted;  //  set if the store is mounted, otherwise it's dismounted which means its content is innaccessible
          public bool Checked;  //  set by outside environment (to be used in GUI)

          public MESSAGE[] Messages;
          public FOLDER[] Folders;
     };

     public struct PUBLIC_FOLDER_STORE_INFO
     {
          public string ID;  //  Entry ID of a user's primary public folder store (has the form <flags>:<server_name>:<store_name>)
          public bool IsMounted;  //  set if the store is mounted, otherwise it's dismounted which means its content is innaccessible
          public string Name;
          public bool IsContainer;  //  When PublicFoldersCount or/and MessagesCount is/are greater than zero, indicates that the store is declared as container
                                    //  otherwise (i.e. if any of PublicFoldersCount or MessagesCount is missing) the store is considered empty
          public int PublicFoldersCount;  //  Number of public folders
          public int MessagesCount;  //  Number of messages
          public int TotalItemsCount;  //  Note: this property is not used in GetFolderInfo method
          public long Size;  //  Returns the size of a public folder store in bytes
     }

     public enum FOLDER_TYPE : uint
     {
          UNKNOWN,
          USER,
          CALENDAR,
          CONTACTS,
          DELETED_ITEMS,
          DRAFTS,
          INBOX,
          JOURNAL,
          JUNK,
          NOTES,
          OUTBOX,
          SENT_ITEMS,
          TASKS,
          TOP
     }

     public enum IMPORTANCE_TYPE : uint
     {
          LOW,
          NORMAL,
          HIGH
     }

     public struct MESSAGE
     {
          internal ENTRYID EID;  //  Entry ID, a PT_BINARY used in IMAPIFolder.OpenEntry() method
          public string ID;  //  Entry ID formatted string: has the form <flags>:<mailbox_guid>:<server_name>:<mailbox_dn>

          public bool HasAttachments;
          public bool IsRead;
          public bool IsSent;

          public string From;  //  Free form text: user name plus email address
          public string To;  //  Free form text: user name plus email address
          public string Cc;  //  Free form text: user name plus email address
          public string Bcc;  //  Free form text: user name plus email address

          public string Subject;
          public string Body;

          public string Sent;  //  The time message is sent
          public string Received;  //  The time message is received
          public long Size;
          public string Class;  //  This property derived from actual message class by appending default extension for that message class: .eml, .msg, etc.
          public IMPORTANCE_TYPE Importance;
          public string Created;
          public string Modified;
          public bool IsRTF;  //  set if RTF body exists
          public bool Checked;  //  set by outside environment (to be used in GUI)
          internal IMAPIFolder Parent;

          public ATTACHMENT[] Attachments;
          public string AttachmentsFullList;

     };

     public struct SERVER
     {
          public string ID;
          public string Name;
          public string DistinguishedName;
          public bool HasMailboxes;
          public MAILBOX[] Mailboxes;
     }

     public struct USER
     {
          public byte[] SID;
          public string Name;
          public string DN;
          public string HomeMDB;
     }
}
