/*
 * Numbers the kinds of backup items across backends, giving each backend its own hexadecimal
 * block: 0x1000 Exchange, 0x1100 Exchange VSS, 0x2000 SQL Server, 0x3000 system state and 0x4000
 * MAPI, with generic kinds from zero.
 */
namespace GarneVio.Plugins.Enums
{
    public enum PluginBackupItemType
    {
        //GENERIC
        Unknown = 0,
        File,

        //EXCHANGE
        ExchangeServerNode = 0x1000,
        ExchangeStorageGroup = 0x1001,
        ExchangeStore = 0x1002,
        /// <summary>
        /// Unassigned members count on from the one before, so ExchangeServer is 0x1003 and
        /// ExchangeToken is 0x1005.
        /// </summary>
        ExchangeServer,
        ExchangeIS,
        ExchangeToken,

        //EXCHANGE VSS
		ExchangeVssBaseNode		 = 0x1100,
		ExchangeVssStore		 = 0x1101,
		ExchangeVssServer		 = 0x1102,
		ExchangeVssStorageGroup  = 0x1103,
		ExchangeVssPublicFolder	 = 0x1104,
		ExchangeVssMailbox		 = 0x1105,
		/// <summary>
		/// These follow ExchangeVssMailbox as 0x1106 to 0x1108.
		/// </summary>
		ExVssMailboxStoreCollection,
		ExVssMailboxArchive,
		ExVssMailboxLocalContent,

        //SQLSERVER BACKEND
        SQLServer = 0x2000,
        SQLDatabase = 0x2001,

        //SYSTEMSTATE BACKEND
        SystemState = 0x3000,

        //MAPI BACKEND
        Mapi_Dummy = 0x4000,
        Mapi_Root,
        Mapi_Server,
        Mapi_MailboxStore,
        Mapi_PublicFolderStore,
        Mapi_Mailbox,
        Mapi_PublicFolder,
        Mapi_Folder,
        Mapi_Message,
        Mapi_Attachment,
        MAPIFolderMsg,
        MAPIFolderCalendar,
        MAPIInboxFolder,
        MAPIOutboxFolder,
        MAPISentItemsFolder,
        MAPIDeletedItemsFolder,
    }
}
