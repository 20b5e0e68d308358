namespace MAPI33 
{
	/// <summary>
	/// Return Values from MAPI Calls
	/// </summary>
	public enum Error:uint 
	{
		StgInvalidFlag = 2147680511,

		StgMultipleOpens = 197124,

		StgConverted = 197120,

		StgReverted= 2147680514,

		StgNotCurrent = 2147680513,

		StgInvalidName = 2147680508,

		StgWriteFault = 2147680285,

		StgCannotConsolidate = 197126,

		StgConsolidationFailed = 197125,

		StgCantSave = 2147680515,

		StgLockViolation = 2147680289,

		StgFileNotFound = 2147680258,

		StgInvalidFunction = 2147680257,

		StgFileAlreadyExists = 2147680336,

		StgInvalidPointer = 2147680265,

		StgInsufficientMemory = 2147680264,

		StgAccessDenied = 2147680261,

		StgTooManyOpenFiles = 2147680260,

		StgMediumFull = 2147680368,

		StgInvalidParameter = 2147680343,

		/// <summary>
		/// StgOpenAsync returns this value when another storage operation
		/// is in progress on the same instance
		/// </summary>
		StgPending = 2147483658,

		/// <summary>
		/// Local change wins, and it is considered newer
		/// than the server change
		/// </summary>
		SyncClientChangeNewer = 264225,

		SyncUnsynchronized = 2147747845,

		SyncIncest = 2147747844,

		/// <summary>
		/// Parent is not synchronized
		/// (This is a recoverable situation; simply synchronize the
		/// current folder's parent for the folder being synchronized.)
		/// </summary>
		SyncNoParent = 2147747843,

		/// <summary>
		/// Local change conflicts with server change
		/// </summary>
		SyncConflict = 2147747842,

		/// <summary>
		/// Local change will be silently ignored
		/// </summary>
		SyncIgnore = 2147747841,

		SyncObjectDeleted = 2147747840,

		SyncProgress = 264224,

		SyncError = 2147500037,

		/// <summary>
		/// An invalid parameter was found
		/// </summary>
		SyncInvalidParameter = 2147942487,

		/// <summary>
		/// ulFlags had some bits set that are unknown
		/// </summary>
		SyncUnknownFlags = 2147746054,

		/// <summary>
		/// Not enough memory to perform operation
		/// </summary>
		OutOfMemory = 2147942414,

		/// <summary>
		/// Invalid interface
		/// </summary>
		NoInterface = 2147500034,

		/// <summary>
		/// Generic MAPI failure
		/// </summary>
		Fail = 2147500037,

		/// <summary>
		/// Function not supported
		/// </summary>
		NotSupported = 26,

		/// <summary>
		/// Recipient(s) did not resolve to entry
		/// </summary>
		InvalidRecips = 25,

		/// <summary>
		/// Invalid field count or empty SPropProblemArray
		/// </summary>
		InvalidEditFields = 24,

		/// <summary>
		/// Operation failed due to a network problem
		/// </summary>
		NetworkFailure = 23,

		/// <summary>
		/// Message is open and cannot be modified
		/// </summary>
		MessageInUse = 22,

		/// <summary>
		/// Recipient matches more than one address book entry
		/// </summary>
		AmbiguousRecipient = 21,

		/// <summary>
		/// Property type not supported
		/// </summary>
		TypeNotSupported = 20,

		/// <summary>
		/// MAPI session was invalid or could not be established
		/// </summary>
		InvalidSession = 19,

		/// <summary>
		/// Message content is not valid
		/// </summary>
		InvalidMessage = 17,

		/// <summary>
		/// The store no longer contains any more messages to read.
		/// </summary>
		NoMessages = 16,

		/// <summary>
		/// Message recipient was of unrecognized type
		/// </summary>
		BadRecipType = 15,

		/// <summary>
		/// Specified recipient could not be located in the address book
		/// </summary>
		UnknownRecipient = 14,

		/// <summary>
		/// Unable to write to file/stream while saving an attachment
		/// </summary>
		AttachmentWriteFailure = 13,

		/// <summary>
		/// Unable to open file/stream while saving an attachment
		/// </summary>
		AttachmentOpenFailure = 12,

		/// <summary>
		/// Message has no attachment(s)
		/// </summary>
		AttachmentNotFound = 11,

		/// <summary>
		/// Recipient limit for the message exceeded
		/// </summary>
		TooManyRecipients = 10,

		/// <summary>
		/// Attachment limit for the message exceeded
		/// </summary>
		TooManyFiles = 9,

		/// <summary>
		/// The session limit of MAPI has been exceeded for a pre-Level 2
		/// client
		/// </summary>
		TooManySessions = 8,

		/// <summary>
		/// User doesn't have permission for the desired action.
		/// </summary>
		AccessDenied = 6,

		/// <summary>
		/// Insufficient resources to complete operation.
		/// </summary>
		InsufficientMemory = 5,

		/// <summary>
		/// Insufficient disk space to complete operation.
		/// </summary>
		DiskFull = 4,

		/// <summary>
		/// Unable to establish a session.
		/// </summary>
		LogonFailure = 3,

		/// <summary>
		/// Generic failure.
		/// </summary>
		Failure = 2,

		/// <summary>
		/// Return value; user pressed the Cancel button.
		/// </summary>
		UserAbort = 1,

		/// <summary>
		/// Specified message text is too long.
		/// </summary>
		TextTooLarge = 18,

		/// <summary>
		/// Address book index Recipient passed is ambiguous
		/// </summary>
		AmbiguousRecip = 2147747584,

		/// <summary>
		/// The call was not fully carried out
		/// </summary>
		PartialCompletion = 263808,

		/// <summary>
		/// [COLLECTIONS] can't remove/ungroup since folder cycle will exist
		/// </summary>
		FolderCycle = 2147747339,

		/// <summary>
		/// [COLLECTIONS] can't remove/unmember since messages will still exist
		/// [COLLECTIONS] ungrouping with unremove
		/// </summary>
		HasMessages = 2147747338,

		/// <summary>
		/// [COLLECTIONS] can't remove since subfolder will still exist
		/// </summary>
		HasFolders = 2147747337,

		/// <summary>
		/// [COLLECTIONS] grouping w/o recipients
		/// </summary>
		NoRecipients = 2147747335,

		/// <summary>
		/// [COLLECTIONS] attempting group something of non-standard object type
		/// </summary>
		NonStandard = 2147747334,

		/// <summary>
		/// [COLLECTIONS] subobject haven't been initialized
		/// </summary>
		NotInitialized = 2147747333,

		/// <summary>
		/// [STORES]name collision during a folder move (copy is OK)
		/// </summary>
		Collision = 2147747332,

		NoSuppress = 2147747330,

		/// <summary>
		/// [STORES]not queued for submission
		/// </summary>
		NotInQueue = 2147747329,

		/// <summary>
		/// [MAPI / SERVER]store integrity suspect
		/// </summary>
		CorruptStore = 2147747328,

		/// <summary>
		/// [STORES]cancellation successful
		/// </summary>
		CancelMessage = 263552,

		NotMe = 2147747074,

		/// <summary>
		/// [STREAM]asynchronous operation cancelled.
		/// </summary>
		Cancel = 2147747073,

		/// <summary>
		/// [TABLES]approximate count
		/// </summary>
		ApproxCount = 263298,

		/// <summary>
		/// [TABLES]position changed
		/// </summary>
		PositionChanged = 263297,

		/// <summary>
		/// [TABLES]invalid bookmark
		/// </summary>
		InvalidBookmark = 2147746821,

		/// <summary>
		/// [TABLES]resulting axis set too large for this include method of table
		/// </summary>
		TableTooBig = 2147746819,

		/// <summary>
		/// [TABLES]empty axis set
		/// </summary>
		TableEmpty = 2147746818,

		/// <summary>
		/// [SERVER]unable to complete function within wait-timeout
		/// </summary>
		UnableToComplete = 2147746816,

		ErrorsReturned = 263040,

		UnexpectedId = 2147746567,

		/// <summary>
		/// [COPY]returned by client copyprops only
		/// </summary>
		DeclineCopy = 2147746566,

		TooBig = 2147746565,

		UnexpectedType = 2147746564,

		TypeNoSupport = 2147746563,

		/// <summary>
		/// [PROPERTIES]called API (not server) doesn't like property tag
		/// </summary>
		InvalidType = 2147746562,

		/// <summary>
		/// [PROPERTIES]value referred to memory outside client's providedbuffer
		/// </summary>
		BadValue = 2147746561,

		NoService = 262659,

		MissingRequiredColumn = 2147746306,

		/// <summary>
		/// [OTHER]passed entryid is neither mv-string8 nor decodable
		/// </summary>
		UnknownEntryId = 2147746305,

		/// <summary>
		/// [LOGON AND PROFILES]returned by logoff
		/// </summary>
		EndOfSession = 2147746304,

		/// <summary>
		/// [SECURITY] logon failed, account administratively disabled
		/// </summary>
		AccountDisabled = 2147746084,

		/// <summary>
		/// [SECURITY] logon failed, access not allowed at this account at this
		/// time of day
		/// </summary>
		InvalidAccessTime = 2147746083,

		/// <summary>
		/// [SECURITY] logon failed, access not allowed for this account logon at
		/// this workstation
		/// </summary>
		InvalidWorkstationAccount = 2147746082,

		/// <summary>
		/// [SECURITY] logon failed, password has expired
		/// </summary>
		PasswordExpired = 2147746081,

		/// <summary>
		/// [SECURITY] logon failed, must change password at next logon
		/// </summary>
		PasswordChangeRequired = 2147746080,

		/// <summary>
		/// [MAPI & PROVIDER]specified locale ID unrecognized by server or client
		/// </summary>
		UnknownLcid = 2147746079,

		/// <summary>
		/// [MAPI & PROVIDER]specified code page ID unrecognized by server or
		/// client
		/// </summary>
		UnknownCpid = 2147746078,

		FailOneProvider = 2147746077,

		Unconfigured = 2147746076,

		/// <summary>
		/// [PROPERTY / MESSAGES / DATABASES]One or more fields in the database
		/// don't contain proper values - this can result from imports, data
		/// conversion and/or bugs.
		/// </summary>
		CorruptData = 2147746075,

		/// <summary>
		/// [PROPERTY]return status of addiprop when property is computed
		/// </summary>
		Computed = 2147746074,

		/// <summary>
		/// [PROPERTIES & SERVER]Server error - use getlasterror to get the related
		/// mapi_e_computed/ mapi_e_corrupt_data error, if desired.
		/// </summary>
		ExtendedError = 2147746073,

		/// <summary>
		/// [PROPERTIES]bad column passed to queryallrows!
		/// </summary>
		BadColumn = 2147746072,

		/// <summary>
		/// [PROPERTIES]restriction too complex: constant-constant, too many or too
		/// deep
		/// </summary>
		TooComplex = 2147746071,

		/// <summary>
		/// [RESOURCES]Generic MAPI disk error, unable to complete requested
		/// operation
		/// </summary>
		DiskError = 2147746070,

		/// <summary>
		/// [RESOURCES]Generic MAPI network error, unable to complete requested
		/// operation
		/// </summary>
		NetworkError = 2147746069,

		/// <summary>
		/// [RESOURCES]Operation is too complicated to abort
		/// </summary>
		UnableToAbort = 2147746068,

		/// <summary>
		/// [RESOURCES]User insisted that it be killed
		/// </summary>
		UserCancel = 2147746067,

		/// <summary>
		/// [RESOURCES]Profile limits on number of sessions was exceeded
		/// </summary>
		SessionLimit = 2147746066,

		/// <summary>
		/// [LOGON AND PROFILES]logon failed
		/// </summary>
		LogonFailed = 2147746065,

		NotFound = 2147746063,

		NotEnoughResources = 2147746062,

		/// <summary>
		/// [RESOURCES]unable to write a temporary file
		/// </summary>
		NotEnoughDisk = 2147746061,

		Busy = 2147746059,

		ObjectDeleted = 2147746058,

		ObjectChanged = 2147746057,

		InvalidObject = 2147746056,

		InvalidEntryId = 2147746055,

		UnknownFlags = 2147746054,

		StringTooLong = 2147746053,

		BadCharWidth = 2147746051,

		NoSupport = 2147746050,

		InterfaceNotSupported = 2147500034,

		InvalidParameter = 2147942487,

		NotEnoughMemory = 2147942414,

		CallFailed = 2147500037,

		Success = 0,

		NoAccess = 2147942405,

		StoreFull = 2147747340,

		Submitted = 2147747336,

		Timeout = 2147746817,

		/// <summary>
		/// [MAPI]dll doesn't support this version of interface
		/// </summary>
		Version = 2147746064,

		/// <summary>
		/// [SERVER] operation failure can be retried after backoff
		/// </summary>
		Wait = 2147747072,

		False = 0x00000001,

		StoreOffline = 0x80040701,

		FolderExists = 0x80040702,

		InvalidFormVersion = 0x80040703
	}
}
