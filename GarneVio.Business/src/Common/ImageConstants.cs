namespace GarneVio.Business.Common
{
    /// <summary>
    /// Provides index constants for display icons, which lists in the application
    /// </summary>
    public class ImageConstants
    {
        /// <summary>
        /// Contains computer icon index
        /// </summary>
        public const int ComputerImageIndex = 0;
        /// <summary>
        /// Contains drive icon index
        /// </summary>
        public const int DriveImageIndex = 1;
        /// <summary>
        /// Contains folder icon index
        /// </summary>
        public const int FolderImageIndex = 2;
        /// <summary>
        /// Contains file icon index
        /// </summary>
        public const int FileImageIndex = 3;
        /// <summary>
        /// Contains image from network computers for my computer node
        /// </summary>
        public const int MyComputersImageIndex = 4;
        /// <summary>
        /// Contains icon for Root Exchange
        /// </summary>
        public const int RootExchangeImageIndex = 5;
        /// <summary>
        /// Contains icon for Exchange Server
        /// </summary>
        public const int ExchangeServerImageIndex = 6;
        /// <summary>
        /// Contains icon for Exchange Storage Group
        /// </summary>
        public const int ExchangeStorageGroupImageIndex = 7;
        /// <summary>
        /// Contains icon for Exchange Public Folder Store
        /// </summary>
        public const int ExchangePublicFolderStoreImageIndex = 8;
        /// <summary>
        /// Contains icon for Exchange MailBox Store
        /// </summary>
        public const int ExchangeMailBoxStoreImageIndex = 9;
        /// <summary>
        /// Contains icon for System state data representing
        /// </summary>
        public const int SystemStateImageIndex = 10;
        /// <summary>
        /// Represents icon for sql server instance.
        /// </summary>
        public const int SQLServerImageIndex = 11;
        /// <summary>
        /// Represents icon for sql server database(s).
        /// </summary>
        public const int SQLDatabaseImageIndex = 12;
    }
}
