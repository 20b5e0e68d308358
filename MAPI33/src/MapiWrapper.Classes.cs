/*
 * Declares the public sealed wrapper type for each MAPI and Exchange interface. Each one derives
 * from its counterpart in __MAPI33__INTERNALS__ and adds only three members: a static IID field,
 * an internal constructor that forwards a raw native pointer to the base, and a public Finalize
 * that suppresses GC finalization before running the base cleanup. All other behavior comes from
 * the base classes. Because the constructors are internal, only code in this assembly can build a
 * wrapper from a pointer. Being sealed, no wrapper can be subclassed, so the wrappers never derive
 * from one another.
 */
namespace MAPI33
{
	using System;
	using System.Runtime.InteropServices;
	using System.Security;

	using MAPI33.MapiErrors;
	using MAPI33.MapiAllocators;
	using MAPI33.MapiStreams;
	using MAPI33.MapiProperties;
	using MAPI33.MapiStructures;
	using MAPI33.MapiTags;
	using MAPI33.MapiRestrictions;
	using MAPI33.MapiActions;
	using MAPI33.MapiRules;
	using MAPI33.MapiNotifications;
	using MAPI33.MapiTypes;

    public sealed partial class IUnknown : __MAPI33__INTERNALS__.Unknown
    {public static Guid IID;internal unsafe IUnknown(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// IID is static, so each wrapper type holds one value shared by all its instances, separate
    /// from every other wrapper's IID.
    /// </summary>
    public sealed class IABContainer : __MAPI33__INTERNALS__.ABContainer
    {public static Guid IID;internal unsafe IABContainer(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// The internal constructor keeps raw-pointer construction inside this assembly; the pointer
    /// goes to AddrBook unchanged.
    /// </summary>
    public sealed class IAddrBook : __MAPI33__INTERNALS__.AddrBook
    {public static Guid IID;internal unsafe IAddrBook(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Finalize is declared new, so it hides the base method; calling it stops the GC finalizer for
    /// this object, then runs the base cleanup.
    /// </summary>
    public sealed class IAttachment : __MAPI33__INTERNALS__.Attachment
    {public static Guid IID;internal unsafe IAttachment(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Because Finalize hides rather than overrides, a call through a DistList reference runs the
    /// base version, not this one.
    /// </summary>
    public sealed class IDistList : __MAPI33__INTERNALS__.DistList
    {public static Guid IID;internal unsafe IDistList(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Every member beyond the three declared here comes from MailUser.
    /// </summary>
    public sealed class IMailUser : __MAPI33__INTERNALS__.MailUser
    {public static Guid IID;internal unsafe IMailUser(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Being sealed, its behavior can only change in MAPIContainer.
    /// </summary>
    public sealed class IMAPIContainer : __MAPI33__INTERNALS__.MAPIContainer
    {public static Guid IID;internal unsafe IMAPIContainer(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Suppressing finalization first keeps the GC from cleaning up again an object already cleaned
    /// up by this explicit call.
    /// </summary>
    public sealed class IMAPIFolder : __MAPI33__INTERNALS__.MAPIFolder
    {public static Guid IID;internal unsafe IMAPIFolder(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// The pointer given to the constructor reaches MAPIProp without change.
    /// </summary>
    public sealed class IMAPIProp : __MAPI33__INTERNALS__.MAPIProp
    {public static Guid IID;internal unsafe IMAPIProp(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// The Stores helpers take this type to look up store entry IDs.
    /// </summary>
    public sealed class IMAPISession : __MAPI33__INTERNALS__.MAPISession
    {public static Guid IID;internal unsafe IMAPISession(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// No table logic lives here; all of it sits in MAPITable.
    /// </summary>
    public sealed class IMAPITable : __MAPI33__INTERNALS__.MAPITable
    {public static Guid IID;internal unsafe IMAPITable(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// MessageRaw also derives from Message, so a message wrapped as IMessageRaw has these Message
    /// members as well.
    /// </summary>
    public sealed class IMessage : __MAPI33__INTERNALS__.Message
    {public static Guid IID;internal unsafe IMessage(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Same three-member shape; admin calls are inherited from MsgServiceAdmin.
    /// </summary>
    public sealed class IMsgServiceAdmin : __MAPI33__INTERNALS__.MsgServiceAdmin
    {public static Guid IID;internal unsafe IMsgServiceAdmin(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Store operations are inherited from MsgStore.
    /// </summary>
    public sealed class IMsgStore : __MAPI33__INTERNALS__.MsgStore
    {public static Guid IID;internal unsafe IMsgStore(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Profile operations are inherited from ProfAdmin.
    /// </summary>
    public sealed class IProfAdmin : __MAPI33__INTERNALS__.ProfAdmin
    {public static Guid IID;internal unsafe IProfAdmin(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Section access is inherited from ProfSect.
    /// </summary>
    public sealed class IProfSect : __MAPI33__INTERNALS__.ProfSect
    {public static Guid IID;internal unsafe IProfSect(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Provider operations are inherited from ProviderAdmin.
    /// </summary>
    public sealed class IProviderAdmin : __MAPI33__INTERNALS__.ProviderAdmin
    {public static Guid IID;internal unsafe IProviderAdmin(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Since this class is sealed, IExchangeManageStore2 to 5 cannot derive from it and are not
    /// IExchangeManageStore instances.
    /// </summary>
    public sealed class IExchangeManageStore : __MAPI33__INTERNALS__.ExchangeManageStore
    {public static Guid IID;internal unsafe IExchangeManageStore(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Built on ExchangeManageStore2, its own base, not on the unnumbered wrapper.
    /// </summary>
    public sealed class IExchangeManageStore2 : __MAPI33__INTERNALS__.ExchangeManageStore2
    {public static Guid IID;internal unsafe IExchangeManageStore2(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Built on ExchangeManageStore3.
    /// </summary>
    public sealed class IExchangeManageStore3 : __MAPI33__INTERNALS__.ExchangeManageStore3
    {public static Guid IID;internal unsafe IExchangeManageStore3(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Built on ExchangeManageStore4.
    /// </summary>
    public sealed class IExchangeManageStore4 : __MAPI33__INTERNALS__.ExchangeManageStore4
    {public static Guid IID;internal unsafe IExchangeManageStore4(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Built on ExchangeManageStore5.
    /// </summary>
    public sealed class IExchangeManageStore5 : __MAPI33__INTERNALS__.ExchangeManageStore5
    {public static Guid IID;internal unsafe IExchangeManageStore5(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Table-editing members come from ExchangeModifyTable.
    /// </summary>
    public sealed class IExchangeModifyTable : __MAPI33__INTERNALS__.ExchangeModifyTable
    {public static Guid IID;internal unsafe IExchangeModifyTable(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Status members come from MAPIStatus.
    /// </summary>
    public sealed class IMAPIStatus : __MAPI33__INTERNALS__.MAPIStatus
    {public static Guid IID;internal unsafe IMAPIStatus(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Being sealed, ISequentialStream cannot be a base for IStream, whatever their own bases
    /// share.
    /// </summary>
    public sealed class ISequentialStream : __MAPI33__INTERNALS__.SequentialStream
    {public static Guid IID;internal unsafe ISequentialStream(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Stream members come from Stream.
    /// </summary>
    public sealed class IStream : __MAPI33__INTERNALS__.Stream
    {public static Guid IID;internal unsafe IStream(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// TNEF stream members come from StreamTnef.
    /// </summary>
    public sealed class IStreamTnef : __MAPI33__INTERNALS__.StreamTnef
    {public static Guid IID;internal unsafe IStreamTnef(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Docfile stream members come from StreamDocfile.
    /// </summary>
    public sealed class IStreamDocfile : __MAPI33__INTERNALS__.StreamDocfile
    {public static Guid IID;internal unsafe IStreamDocfile(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Storage members come from Storage.
    /// </summary>
    public sealed class IStorage : __MAPI33__INTERNALS__.Storage
    {public static Guid IID;internal unsafe IStorage(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Favorites members come from ExchangeFavorites.
    /// </summary>
    public sealed class IExchangeFavorites : __MAPI33__INTERNALS__.ExchangeFavorites
    {public static Guid IID;internal unsafe IExchangeFavorites(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// TNEF members come from Tnef.
    /// </summary>
    public sealed class ITnef : __MAPI33__INTERNALS__.Tnef
    {public static Guid IID;internal unsafe ITnef(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Export members come from ExchangeExportChanges.
    /// </summary>
    public sealed class IExchangeExportChanges : __MAPI33__INTERNALS__.ExchangeExportChanges
    {public static Guid IID;internal unsafe IExchangeExportChanges(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Built on ExchangeExportChanges2, not on IExchangeExportChanges.
    /// </summary>
    public sealed class IExchangeExportChanges2 : __MAPI33__INTERNALS__.ExchangeExportChanges2
    {public static Guid IID;internal unsafe IExchangeExportChanges2(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Built on ExchangeExportChanges3.
    /// </summary>
    public sealed class IExchangeExportChanges3 : __MAPI33__INTERNALS__.ExchangeExportChanges3
    {public static Guid IID;internal unsafe IExchangeExportChanges3(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Hierarchy import members come from ExchangeImportHierarchyChanges.
    /// </summary>
    public sealed class IExchangeImportHierarchyChanges : __MAPI33__INTERNALS__.ExchangeImportHierarchyChanges
    {public static Guid IID;internal unsafe IExchangeImportHierarchyChanges(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Contents import members come from ExchangeImportContentsChanges.
    /// </summary>
    public sealed class IExchangeImportContentsChanges : __MAPI33__INTERNALS__.ExchangeImportContentsChanges
    {public static Guid IID;internal unsafe IExchangeImportContentsChanges(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Built on ExchangeImportContentsChanges2, not on the unnumbered wrapper.
    /// </summary>
    public sealed class IExchangeImportContentsChanges2 : __MAPI33__INTERNALS__.ExchangeImportContentsChanges2
    {public static Guid IID;internal unsafe IExchangeImportContentsChanges2(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Newsfeed members come from ExchangeNntpNewsfeed.
    /// </summary>
    public sealed class IExchangeNntpNewsfeed : __MAPI33__INTERNALS__.ExchangeNntpNewsfeed
    {public static Guid IID;internal unsafe IExchangeNntpNewsfeed(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Conversion members come from ExchangeMessageConversion.
    /// </summary>
    public sealed class IExchangeMessageConversion : __MAPI33__INTERNALS__.ExchangeMessageConversion
    {public static Guid IID;internal unsafe IExchangeMessageConversion(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Change-advisor members come from ExchangeChangeAdvisor.
    /// </summary>
    public sealed class IExchangeChangeAdvisor : __MAPI33__INTERNALS__.ExchangeChangeAdvisor
    {public static Guid IID;internal unsafe IExchangeChangeAdvisor(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Its base ExchangeRuleAction derives from Unknown and has its own Finalize with the same
    /// suppress-then-cleanup order.
    /// </summary>
    public sealed class IExchangeRuleAction : __MAPI33__INTERNALS__.ExchangeRuleAction
    {public static Guid IID;internal unsafe IExchangeRuleAction(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
    /// <summary>
    /// Its base MessageRaw derives from Message.
    /// </summary>
    public sealed class IMessageRaw : __MAPI33__INTERNALS__.MessageRaw
    {public static Guid IID;internal unsafe IMessageRaw(void* p) : base(p) {}public new void Finalize(){GC.SuppressFinalize(this);base.Finalize();}}
}
