/*
 * Declares delegate types that define call shapes only, with no bodies, and whose parameters
 * mostly point at structures such as _NOTIFICATION, _SPropValue and _MAPIERROR. Every delegate
 * except NET_Dispose_Delegate returns an int status code, and the two GetLastError shapes take
 * such a code back in as hResult. Those with pointer parameters are declared unsafe, so any code
 * that invokes them must run in an unsafe context.
 */
using System;
using System.Security;

using __MAPI33__INTERNALS__;

namespace __MAPI33__INTERNALS__
{
    internal delegate void NET_Dispose_Delegate();

	internal unsafe delegate int MAPIAdviseSinkOnNotifyDelegate(uint Notif, _NOTIFICATION* Notifications);

	internal delegate int MAPIProgressProgressDelegate(uint Value, uint Count, uint Total);

	internal unsafe delegate int MAPIProgressGetFlagsDelegate(uint* Flags);
	
	internal unsafe delegate int MAPIProgressGetMinDelegate(uint* Min);

	internal unsafe delegate int MAPIProgressGetMaxDelegate(uint* Max);

	/// <summary>
	/// Min, Max and Flags are pointers, so the implementation reads or writes the caller's
	/// variables directly instead of working on copies.
	/// </summary>
	internal unsafe delegate int MAPIProgressSetLimitsDelegate(uint* Min, uint* Max, uint* Flags);

	internal unsafe delegate int ExchangeImportContentsChanges2ConfigForConversionStreamDelegate(IStream* lpStream, uint ulFlags, uint cValuesConversion, _SPropValue* lpPropArrayConversion);

	/// <summary>
	/// The final IStream** is a pointer to a pointer, so the callee can write an object pointer
	/// back into the caller's variable; the IMessage** and _MAPIERROR** parameters below work the
	/// same way.
	/// </summary>
	internal unsafe delegate int ExchangeImportContentsChanges2ImportMessageChangeAsAStreamDelegate(uint cpvalChanges, _SPropValue* ppvalChanges, uint ulFlags, IStream** lppstream);

	internal unsafe delegate int ExchangeImportContentsChangesConfigDelegate(IStream* lpStream, uint ulFlags);

	internal unsafe delegate int ExchangeImportContentsChangesGetLastErrorDelegate(int hResult, uint ulFlags, _MAPIERROR** lppMAPIError);

	internal unsafe delegate int ExchangeImportContentsChangesImportMessageChangeDelegate(uint cpvalChanges, _SPropValue* ppvalChanges, uint ulFlags, IMessage** lppmessage);

	internal unsafe delegate int ExchangeImportContentsChangesImportMessageDeletionDelegate(uint ulFlags, _SBinaryArray* lpSourceEntryList);

	/// <summary>
	/// The ten parameters form five pairs, each a uint named cb followed by a byte pointer named
	/// pb, so every buffer is passed as a byte length together with its start.
	/// </summary>
	internal unsafe delegate int ExchangeImportContentsChangesImportMessageMoveDelegate(uint cbSourceKeySrcFolder, byte* pbSourceKeySrcFolder, uint cbSourceKeySrcMessage, byte* pbSourceKeySrcMessage, uint cbPCLMessage, byte* pbPCLMessage, uint cbSourceKeyDestMessage, byte* pbSourceKeyDestMessage, uint cbChangeNumDestMessage, byte* pbChangeNumDestMessage);

	internal unsafe delegate int ExchangeImportContentsChangesImportPerUserReadStateChangeDelegate(uint cElements, _ReadState* lpReadState);

	internal unsafe delegate int ExchangeImportContentsChangesUpdateStateDelegate(IStream* lpStream);

	internal unsafe delegate int ExchangeImportHierarchyChangesConfigDelegate(IStream* lpStream, uint ulFlags);

	internal unsafe delegate int ExchangeImportHierarchyChangesGetLastErrorDelegate(int hResult, uint ulFlags, _MAPIERROR** lppMAPIError);

	internal unsafe delegate int ExchangeImportHierarchyChangesImportFolderChangeDelegate(uint cpvalChanges, _SPropValue* ppvalChanges);

	internal unsafe delegate int ExchangeImportHierarchyChangesImportFolderDeletionDelegate(uint ulFlags, _SBinaryArray* lpSourceEntryList);

	internal unsafe delegate int ExchangeImportHierarchyChangesUpdateStateDelegate(IStream* lpStream);

}
