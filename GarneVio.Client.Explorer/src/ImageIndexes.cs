namespace GarneVio.Client.Explorer
{
    /// <summary>Pictures of the explorer's check-box state image list.</summary>
    public enum CBCheckBoxImageIndexes
    {
        None = 0,
        UncheckedWhite = 1,
        CheckedBlack = 2,
        Partial = 3,
        UncheckedGrey = 4,
        Disabled = 4,
        CheckedGrey = 6
    }

    /// <summary>Pictures of the Exchange image list.</summary>
    public enum ExchangeImageIndex
    {
        ServerNoStores,
        StorageGroup,
        PrivateStore,
        Mailbox,
        StoreService
    }

    /// <summary>Pictures of the MAPI image list shown for nodes that failed to load.</summary>
    public enum MAPIImageType
    {
        ServerMapi_Error = 37,
        ClosedBox_Error = 53
    }
}
