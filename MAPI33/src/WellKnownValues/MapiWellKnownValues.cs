/*
 * Gives symbolic names to 32-bit unsigned property values. Some enums are bit sets whose members
 * are single bits combined with |, some are lists of codes where a value means one choice, and a
 * few mix both, with mask members that pull out a field or composite members built from other
 * members. [Flags] is applied to both kinds, so a reader must know which kind an enum is: bit
 * tests for bit sets, equality for codes. Several enums repeat another enum's values, and some
 * give two names to one value. The uint base type stores values such as 0x80000000 and 0xffffffff
 * without sign changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using MAPI33;

namespace MAPI33.WellKnownValues
{
	/// <summary>
	/// Six single-bit members, so any mix can be stored; for example Read | Modify | Delete is 0x2
	/// | 0x1 | 0x4 = 0x7. Test one right with (value &amp; bit) != 0, since a stored value usually
	/// holds several bits and == would miss it.
	/// </summary>
	[Flags()]
	public enum PR_ACCESS : uint
	{
		Delete = unchecked((uint)0x00000004),
		Read = unchecked((uint)0x00000002),
		CreateAssociated = unchecked((uint)0x00000020),
		CreateContents = unchecked((uint)0x00000010),
		CreateHierarchy = unchecked((uint)0x00000008),
		Modify = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// ReadOnly is zero, so HasFlag(ReadOnly) is true for every value; tell the two levels apart by
	/// testing the Modify bit.
	/// </summary>
	[Flags()]
	public enum PR_ACCESS_LEVEL : uint
	{
		Modify = unchecked((uint)0x00000001),
		ReadOnly = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Like PR_ACCESS_LEVEL, the manual mode is zero, so only the 0x1 bit separates the two modes.
	/// </summary>
	[Flags()]
	public enum PR_ACKNOWLEDGEMENT_MODE : uint
	{
		AutomaticAcknowledgment = unchecked((uint)0x00000001),
		ManualAcknowledgment = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// No [Flags]; 0x105 and 0x106 are codes rather than bits, compared with ==.
	/// </summary>
	public enum PR_ACTION : uint
	{
		Forward = unchecked((uint)0x00000106),
		Reply = unchecked((uint)0x00000105),
	}

	/// <summary>
	/// Three codes, 0x66 to 0x68, which overlap as bits, so only equality identifies one.
	/// </summary>
	public enum PR_ACTION_FLAG : uint
	{
		Forward = unchecked((uint)0x00000068),
		ReplyToAll = unchecked((uint)0x00000067),
		ReplyToSender = unchecked((uint)0x00000066),
	}

	/// <summary>
	/// Values 0 to 3 are states, not separate bits: VirusDeleted equals VirusPresent | VirusCleaned
	/// (1 | 2 = 3), so HasFlag(VirusCleaned) is also true for VirusDeleted. Compare the whole value
	/// with == to tell the states apart.
	/// </summary>
	[Flags()]
	public enum PR_ANTIVIRUS_SCAN_INFO : uint
	{
		VirusDeleted = unchecked((uint)0x00000003),
		VirusCleaned = unchecked((uint)0x00000002),
		VirusPresent = unchecked((uint)0x00000001),
		NoVirus = unchecked((uint)0x00000000),

	}

	/// <summary>
	/// Three independent bits, with Default as the empty set; for example InvisibleInHtml |
	/// InvisibleInRtf is 0x3.
	/// </summary>
	[Flags()]
	public enum PR_ATTACH_FLAGS : uint
	{
		MhtmlRef = unchecked((uint)0x00000004),
		InvisibleInRtf = unchecked((uint)0x00000002),
		InvisibleInHtml = unchecked((uint)0x00000001),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Members 0 to 6 are one-of codes even though [Flags] is applied. Bit tests give false matches
	/// (ByRefResolve, 3, holds the ByValue and ByReference bits), and ToString on 7, which no
	/// member has, prints a comma-separated list of names instead of a number. Use ==.
	/// </summary>
	[Flags()]
	public enum PR_ATTACH_METHOD : uint
	{
		Ole = unchecked((uint)0x00000006),
		EmbeddedMsg = unchecked((uint)0x00000005),
		ByRefOnly = unchecked((uint)0x00000004),
		ByRefResolve = unchecked((uint)0x00000003),
		ByReference = unchecked((uint)0x00000002),
		ByValue = unchecked((uint)0x00000001),
		NoAttachment = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Seven single bits from 0x1 to 0x40 that can be combined; for example Oof | AutoReply stores
	/// 0x10 | 0x20 = 0x30. Default 0 means no bit is set.
	/// </summary>
	[Flags()]
	public enum PR_AUTO_RESPONSE_SUPPRESS : uint
	{
		NoRfc821From = unchecked((uint)0x00000040),
		AutoReply = unchecked((uint)0x00000020),
		Oof = unchecked((uint)0x00000010),
		Nrn = unchecked((uint)0x00000008),
		Rn = unchecked((uint)0x00000004),
		Ndr = unchecked((uint)0x00000002),
		Dr = unchecked((uint)0x00000001),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Each member is one bit from 0x1 to 0x40; there is no zero member, so ToString on 0 returns
	/// the number 0 rather than a name.
	/// </summary>
	[Flags()]
	public enum PR_CONTAINER_FLAGS : uint
	{
		UnicodeOk = unchecked((uint)0x00000040),
		NotDefault = unchecked((uint)0x00000020),
		FindOnOpen = unchecked((uint)0x00000010),
		Unmodifiable = unchecked((uint)0x00000008),
		Modifiable = unchecked((uint)0x00000004),
		SubContainers = unchecked((uint)0x00000002),
		Recipients = unchecked((uint)0x00000001),

	}

	/// <summary>
	/// Seven single bits from 0x1 to 0x40, with Default as the empty set.
	/// </summary>
	[Flags()]
	public enum PR_CONTROL_FLAGS : uint
	{
		SetSelection = unchecked((uint)0x00000040),
		AcceptDBCS = unchecked((uint)0x00000020),
		PasswordEdit = unchecked((uint)0x00000010),
		SetImmediate = unchecked((uint)0x00000008),
		Required = unchecked((uint)0x00000004),
		Editable = unchecked((uint)0x00000002),
		MultiLine = unchecked((uint)0x00000001),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Members are codes, not bits: Label and Default both equal 0, so ToString on 0 may return
	/// either name, and combining codes gives other codes (Edit | ListBox = 3 = ComboBox). Only
	/// equality is meaningful.
	/// </summary>
	[Flags()]
	public enum PR_CONTROL_TYPE : uint
	{
		Page = unchecked((uint)0x00000008),
		Button = unchecked((uint)0x00000007),
		GroupBox = unchecked((uint)0x00000006),
		CheckBox = unchecked((uint)0x00000005),
		ComboBox = unchecked((uint)0x00000003),
		ListBox = unchecked((uint)0x00000002),
		Label = unchecked((uint)0x00000000),
		MultiValuesDropDownListBox = unchecked((uint)0x0000000C),
		MultiValuesListBox = unchecked((uint)0x0000000B),
		RadioButton = unchecked((uint)0x00000009),
		DropDownListBox = unchecked((uint)0x00000004),
		Edit = unchecked((uint)0x00000001),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Codes 0 to 3 whose numeric order follows the length of the units from Minutes up to Weeks.
	/// PR_EXPIRY_UNITS uses the same four values.
	/// </summary>
	public enum PR_DEFERRED_SEND_UNITS : uint
	{
		Weeks = unchecked((uint)0x00000003),
		Days = unchecked((uint)0x00000002),
		Hours = unchecked((uint)0x00000001),
		Minutes = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Seven consecutive codes from 0 to 6, compared by equality.
	/// </summary>
	[Flags()]
	public enum PR_DELIVERY_POINT : uint
	{
		MhDpOtherAU = unchecked((uint)0x00000006),	/// mhs-delivery-point-other-au	 
		MhDpPDSPatron = unchecked((uint)0x00000005),	/// mhs-delivery-point-pds-patron	 
		MhDpPDAU = unchecked((uint)0x00000004),	/// mhs-delivery-point-pd-au	 
		MhDpML = unchecked((uint)0x00000003),	/// mhs-delivery-point-ml	 
		MhDpMS = unchecked((uint)0x00000002),	/// mhs-delivery-point-ms	 
		MhDpPrivateUA = unchecked((uint)0x00000001),	/// mhs-delivery-point-private-ua	 
		MhDpPublicUA = unchecked((uint)0x00000000),	/// mhs-delivery-point-public-ua	 
	}

	/// <summary>
	/// Values fall into separate ranges: codes 0 to 6 in the low byte, 0x100 to 0x200 in the second
	/// byte, 0x10000 to 0x50000 in the third byte, and the single bits 0x01000000, 0x02000000 and
	/// 0x04000000 in the top byte. The third-byte values are counts, not bits, so Local (0x30000)
	/// equals Global | Modifiable. Isolate that byte with value &amp; 0x00FF0000 before comparing
	/// it.
	/// </summary>
	[Flags()]
	public enum PR_DISPLAY_TYPE : uint
	{
		AddressBookContainer = unchecked((uint)0x00000100),
		Folder = unchecked((uint)0x01000000),
		AddressBookSearch = unchecked((uint)0x00000200),
		AddressBookOOUser = unchecked((uint)0x00000102),			/// Out-of-Office User
		AddressBookTemplate = unchecked((uint)0x00000101),
		FolderSpecial = unchecked((uint)0x04000000),
		FolderLink = unchecked((uint)0x02000000),
		NotSpecific = unchecked((uint)0x00050000),
		Wan = unchecked((uint)0x00040000),
		Local = unchecked((uint)0x00030000),
		Global = unchecked((uint)0x00020000),
		Modifiable = unchecked((uint)0x00010000),
		RemoteMailUser = unchecked((uint)0x00000006),
		PrivateDistList = unchecked((uint)0x00000005),
		Organization = unchecked((uint)0x00000004),
		Agent = unchecked((uint)0x00000003),
		Forum = unchecked((uint)0x00000002),
		DistList = unchecked((uint)0x00000001),
		MailUser = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Four single bits from 0x1 to 0x8, with no zero member.
	/// </summary>
	[Flags()]
	public enum PR_DL_REPORT_FLAGS : uint
	{

		AllowOof = unchecked((uint)0x00000008),
		ReportToOwner = unchecked((uint)0x00000004),
		ReportToOrig = unchecked((uint)0x00000002),
		HideMembers = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Names come in pairs that share a value: AlwaysUpdate and AlwaysRun are 2,
	/// UpdateAtSelectedTimes and RunAtSelectedTimes are 1, NeverUpdate and NeverRun are 0. Only the
	/// number is stored, so a value cannot show which name was used, and ToString may return either
	/// name of a pair.
	/// </summary>
	public enum PR_EMS_AB_ACTIVATION_STYLE : uint
	{
		RemoteInitiated = unchecked((uint)3),
		AlwaysUpdate = unchecked((uint)2),
		AlwaysRun = unchecked((uint)2),
		UpdateAtSelectedTimes = unchecked((uint)1),
		RunAtSelectedTimes = unchecked((uint)1),
		NeverUpdate = unchecked((uint)0),
		NeverRun = unchecked((uint)0),
	}

	/// <summary>
	/// Codes 0 to 3, declared out of numeric order; compare with ==.
	/// </summary>
	public enum PR_EMS_AB_DELIVERY_MECHANISM : uint
	{
		MessageStore = unchecked((uint)0),
		OSI = unchecked((uint)3),
		XAPIARetrievalQueue = unchecked((uint)2),
		APIADeliveryQueue = unchecked((uint)1),
	}

	/// <summary>
	/// Two codes, 1 and 0, with 0 as the value of an unset field.
	/// </summary>
	public enum PR_EMS_AB_DELIVER_AND_REDIRECT : uint
	{
		CopySentToOriginalRecipient = unchecked((uint)1),
		CopyNotSentToOriginalRecipient = unchecked((uint)0),
	}

	/// <summary>
	/// Same four values as PR_DEFERRED_SEND_UNITS, but a separate type, so moving a value between
	/// the two needs an explicit cast, which keeps the number unchanged.
	/// </summary>
	public enum PR_EXPIRY_UNITS : uint
	{
		Weeks = unchecked((uint)3),
		Days = unchecked((uint)2),
		Hours = unchecked((uint)1),
		Minutes = unchecked((uint)0),
	}

	/// <summary>
	/// Codes 0 to 6, with NoFlagIcon at 0, which is also what an unassigned field of this type
	/// holds.
	/// </summary>
	public enum PR_FLAG_ICON : uint
	{
		RedFlagIcon = unchecked((uint)6),
		BlueFlagIcon = unchecked((uint)5),
		YellowFlagIcon = unchecked((uint)4),
		GreenFlagIcon = unchecked((uint)3),
		OrangeFlagIcon = unchecked((uint)2),
		PurpleFlagIcon = unchecked((uint)1),
		NoFlagIcon = unchecked((uint)0),
	}

	/// <summary>
	/// Codes 0 to 2; NoFlag is 0, the value an unassigned field holds.
	/// </summary>
	public enum PR_FLAG_STATUS : uint
	{
		FlagMarked = unchecked((uint)0x00000002),
		FlagComplete = unchecked((uint)0x00000001),
		NoFlag = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Four single bits, stored in ProcessPublicFolderEventArgs.FolderFlags; for example a stored
	/// 0x5 reads as Ipm | Normal.
	/// </summary>
	[Flags()]
	public enum PR_FOLDER_FLAGS : uint
	{
		Rules = unchecked((uint)0x00000008),
		Normal = unchecked((uint)0x00000004),
		Search = unchecked((uint)0x00000002),
		Ipm = unchecked((uint)0x00000001),

	}

	/// <summary>
	/// Codes 0 to 2 with Root at 0; Generic | Search gives 3, which no member has, so compare with
	/// ==.
	/// </summary>
	[Flags()]
	public enum PR_FOLDER_TYPE : uint
	{
		Generic = unchecked((uint)0x00000001),
		Search = unchecked((uint)0x00000002),
		Root = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Codes with Unspecified at 0, so HasFlag(Unspecified) is true for every value; use equality.
	/// </summary>
	[Flags()]
	public enum PR_GENDER : uint
	{
		Male = unchecked((uint)0x00000002),
		Female = unchecked((uint)0x00000001),
		Unspecified = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Low 0, Normal 1, High 2: numeric order follows the names, so Low &lt; Normal &lt; High
	/// holds, but High | Normal gives 3, which no member has.
	/// </summary>
	[Flags()]
	public enum PR_IMPORTANCE : uint
	{
		High = unchecked((uint)0x00000002),
		Normal = unchecked((uint)0x00000001),
		Low = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Packs three fields into one value: Mac attachment encoding in the bits 0x00600000, body
	/// encoding in the bits 0x00180000, and the separate bits 0x00040000 and 0x00020000. Mask
	/// before comparing: for 0x00140000, value &amp; BodyEncodingMask is 0x00100000 (TextAndHtml),
	/// value &amp; MacAttachEncodingMask is 0 (BinHex), and the 0x00040000 bit is EncodingMime.
	/// </summary>
	[Flags()]
	public enum PR_INET_MAIL_OVERRIDE_FORMAT : uint
	{
		/// <summary>
		/// AppleDouble (0x600000) is AppleSingle | UUEncode and equals the mask, so
		/// HasFlag(AppleSingle) is also true for AppleDouble; compare the masked field with ==.
		/// </summary>
		MacAttachEncodingAppleDouble = unchecked((uint)0x00600000),
		MacAttachEncodingAppleSingle = unchecked((uint)0x00400000),
		MacAttachEncodingUUEncode = unchecked((uint)0x00200000),
		/// <summary>
		/// BinHex, BodyEncodingText and EncodingText are zero: each one means that no bit is set in
		/// its field, so it can be found only after masking, for example (value &amp;
		/// BodyEncodingMask) == BodyEncodingText.
		/// </summary>
		MacAttachEncodingBinHex = unchecked((uint)0x00000000),

		/// <summary>
		/// The mask covers both Mac bits, 0x400000 | 0x200000.
		/// </summary>
		MacAttachEncodingMask = unchecked((uint)0x00600000),

		BodyEncodingTextAndHtml = unchecked((uint)0x00100000),
		BodyEncodingHtml = unchecked((uint)0x00080000),
		BodyEncodingText = unchecked((uint)0x00000000),

		/// <summary>
		/// 0x00180000 = 0x00100000 | 0x00080000; TextAndHtml and Html each use one of these two
		/// bits.
		/// </summary>
		BodyEncodingMask = unchecked((uint)0x00180000),

		EncodingMime = unchecked((uint)0x00040000),
		EncodingText = unchecked((uint)0x00000000),
		EncodingPreference = unchecked((uint)0x00020000),

	}

	/// <summary>
	/// Anonymous (0xffffffff) and NewAce (0xfffffffe) are the uint forms of -1 and -2, and read
	/// into an int they become those numbers. As bits they overlap almost every other value, so use
	/// equality.
	/// </summary>
	[Flags()]
	public enum PR_MEMBER_ID : uint
	{
		NewAce = unchecked((uint)0xfffffffe),
		Anonymous = unchecked((uint)0xffffffff),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// The Role members and RightsAll are unions of the single-bit Rights members declared below
	/// them; C# resolves these references whatever the declaration order, as long as no member
	/// refers to itself. To check that a value grants at least a role, use (value &amp; role) ==
	/// role, since value == role fails as soon as any extra bit is set.
	/// </summary>
	[Flags()]
	public enum PR_MEMBER_RIGHTS : uint
	{
		/// <summary>
		/// RoleNone is 0x400, visibility only, and so differs from RightsNone, which is 0.
		/// </summary>
		RoleNone = unchecked((uint)(PR_MEMBER_RIGHTS.RightsFolderVisible)),
		/// <summary>
		/// RoleContributor is 0x2 | 0x400 = 0x402; RoleReviewer on the next line is 0x1 | 0x400 =
		/// 0x401.
		/// </summary>
		RoleContributor = unchecked((uint)(PR_MEMBER_RIGHTS.RightsCreateItems | PR_MEMBER_RIGHTS.RightsFolderVisible)),
		RoleReviewer = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsFolderVisible)),
		
		/// <summary>
		/// 0x1 | 0x2 | 0x10 | 0x400 = 0x413.
		/// </summary>
		RoleNoneditingAuthor = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsCreateItems |
																	 PR_MEMBER_RIGHTS.RightsDeleteOwn | PR_MEMBER_RIGHTS.RightsFolderVisible)),
		
		/// <summary>
		/// Adds RightsEditOwn to the previous role: 0x413 | 0x8 = 0x41B.
		/// </summary>
		RoleAuthor = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsCreateItems |
																	 PR_MEMBER_RIGHTS.RightsEditOwn | PR_MEMBER_RIGHTS.RightsDeleteOwn | PR_MEMBER_RIGHTS.RightsFolderVisible)),

		/// <summary>
		/// RoleAuthor plus RightsCreateSubfolders: 0x41B | 0x80 = 0x49B.
		/// </summary>
		RolePublishAuthor = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsCreateItems | PR_MEMBER_RIGHTS.RightsEditOwn |
																			PR_MEMBER_RIGHTS.RightsDeleteOwn | PR_MEMBER_RIGHTS.RightsCreateSubfolders | PR_MEMBER_RIGHTS.RightsFolderVisible)),
		
		/// <summary>
		/// RoleAuthor plus RightsEditAll and RightsDeleteAll: 0x41B | 0x20 | 0x40 = 0x47B.
		/// </summary>
		RoleEditor = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsCreateItems | PR_MEMBER_RIGHTS.RightsEditOwn |
																 PR_MEMBER_RIGHTS.RightsDeleteOwn | PR_MEMBER_RIGHTS.RightsEditAll | PR_MEMBER_RIGHTS.RightsDeleteAll | PR_MEMBER_RIGHTS.RightsFolderVisible)),
		
		/// <summary>
		/// RoleEditor plus RightsCreateSubfolders: 0x47B | 0x80 = 0x4FB.
		/// </summary>
		RolePublishEditor = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsCreateItems | PR_MEMBER_RIGHTS.RightsEditOwn |
																 PR_MEMBER_RIGHTS.RightsDeleteOwn | PR_MEMBER_RIGHTS.RightsEditAll | PR_MEMBER_RIGHTS.RightsDeleteAll | PR_MEMBER_RIGHTS.RightsCreateSubfolders | PR_MEMBER_RIGHTS.RightsFolderVisible)),

		/// <summary>
		/// 0x4FB | 0x100 | 0x200 = 0x7FB, the largest composite and the only one holding
		/// RightsFolderContact.
		/// </summary>
		RoleOwner = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsCreateItems | PR_MEMBER_RIGHTS.RightsEditOwn |
																 PR_MEMBER_RIGHTS.RightsDeleteOwn | PR_MEMBER_RIGHTS.RightsEditAll | PR_MEMBER_RIGHTS.RightsDeleteAll | PR_MEMBER_RIGHTS.RightsFolderOwner |
																 PR_MEMBER_RIGHTS.RightsCreateSubfolders | PR_MEMBER_RIGHTS.RightsFolderContact | PR_MEMBER_RIGHTS.RightsFolderVisible)),

		/// <summary>
		/// 0x4FB | 0x100 = 0x5FB. This is RoleOwner without the 0x200 contact bit, so (RoleOwner
		/// &amp; RightsAll) == RightsAll holds while RightsAll does not contain RoleOwner.
		/// </summary>
		RightsAll = unchecked((uint)(PR_MEMBER_RIGHTS.RightsReadItems | PR_MEMBER_RIGHTS.RightsCreateItems | PR_MEMBER_RIGHTS.RightsEditOwn |
																 PR_MEMBER_RIGHTS.RightsDeleteOwn | PR_MEMBER_RIGHTS.RightsEditAll | PR_MEMBER_RIGHTS.RightsDeleteAll | PR_MEMBER_RIGHTS.RightsFolderOwner |
																 PR_MEMBER_RIGHTS.RightsCreateSubfolders | PR_MEMBER_RIGHTS.RightsFolderVisible)),

		/// <summary>
		/// Ten single bits between 0x1 and 0x400; no member uses 0x4, so that bit never appears in
		/// any composite above.
		/// </summary>
		RightsFolderVisible = unchecked((uint)0x00000400),
		RightsFolderContact = unchecked((uint)0x00000200),
		RightsFolderOwner = unchecked((uint)0x00000100),
		RightsCreateSubfolders = unchecked((uint)0x00000080),
		RightsDeleteAll = unchecked((uint)0x00000040),
		RightsEditAll = unchecked((uint)0x00000020),
		RightsDeleteOwn = unchecked((uint)0x00000010),
		RightsEditOwn = unchecked((uint)0x00000008),
		RightsCreateItems = unchecked((uint)0x00000002),
		RightsReadItems = unchecked((uint)0x00000001),
		RightsNone = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Thirteen single bits with no zero member; NewMail.MessageFlags holds this type. Test each
	/// bit with &amp;; for example 0x11 reads as Read | HasAttach.
	/// </summary>
	[Flags()]
	public enum PR_MESSAGE_FLAGS : uint
	{
		Read = unchecked((uint)0x00000001),
		OriginMiscExt = unchecked((uint)0x00008000),
		OriginInternet = unchecked((uint)0x00002000),
		OriginX400 = unchecked((uint)0x00001000),
		NRNPending = unchecked((uint)0x00000200),
		RNPending = unchecked((uint)0x00000100),
		ReSend = unchecked((uint)0x00000080),
		Associated = unchecked((uint)0x00000040),
		FromMe = unchecked((uint)0x00000020),
		HasAttach = unchecked((uint)0x00000010),
		Unsent = unchecked((uint)0x00000008),
		Submit = unchecked((uint)0x00000004),
		Unmodified = unchecked((uint)0x00000002),
	}

	/// <summary>
	/// Codes 0 to 3, with 0 for an unknown format, which is also what an unassigned field holds.
	/// </summary>
	public enum PR_MSG_EDITOR_FORMAT : uint
	{
		Rtf = unchecked((uint)0x00000003),
		Html = unchecked((uint)0x00000002),
		PlainText = unchecked((uint)0x00000001),
		DontKnown = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Ten single bits. The low four, 0x1, 0x2, 0x4 and 0x8, have the same values as PR_STATUS, and
	/// RemoteDownload and RemoteDelete match PR_REMOTE_PROGRESS, so a cast between these types
	/// keeps those bits intact.
	/// </summary>
	[Flags()]
	public enum PR_MSG_STATUS : uint
	{
		MessageDeliveryNotificationSent = unchecked((uint)0x00004000),
		InConflict = unchecked((uint)0x00000800),
		Tagged = unchecked((uint)0x00000002),
		RemoteDownload = unchecked((uint)0x00001000),
		RemoteDelete = unchecked((uint)0x00002000),
		Highlighted = unchecked((uint)0x00000001),
		Hidden = unchecked((uint)0x00000004),
		Draft = unchecked((uint)0x00000100),
		Delmarked = unchecked((uint)0x00000008),
		Answered = unchecked((uint)0x00000200),
	}

	/// <summary>
	/// Consecutive codes from 0 to 0x2f, plus NoDiagnostic at 0xffffffff. OrNameUnrecognized is 0,
	/// so HasFlag(OrNameUnrecognized) is true for every value, and NoDiagnostic shares bits with
	/// every nonzero code, so compare with ==.
	/// </summary>
	[Flags()]
	public enum PR_NDR_DIAG_CODE : uint
	{
		NoDiagnostic = unchecked((uint)0xffffffff),

		OrNameUnrecognized = unchecked((uint)0x00000000),
		OrNameAmbiguous = unchecked((uint)0x00000001),
		MtsCongested = unchecked((uint)0x00000002),
		LoopDetected = unchecked((uint)0x00000003),
		RecipientUnavailable = unchecked((uint)0x00000004),
		MaximumTimeExpired = unchecked((uint)0x00000005),
		EitsUnsupported = unchecked((uint)0x00000006),
		ContentTooLong = unchecked((uint)0x00000007),
		ImpracticalToConvert = unchecked((uint)0x00000008),
		ProhibitedToConvert = unchecked((uint)0x00000009),
		ConversionUnsubscribed = unchecked((uint)0x0000000a),
		ParametersInvalid = unchecked((uint)0x0000000b),
		ContentSyntaxInError = unchecked((uint)0x0000000c),
		LengthConstraintViolated = unchecked((uint)0x0000000d),
		NumberConstraintViolated = unchecked((uint)0x0000000e),
		ContentTypeUnsupported = unchecked((uint)0x0000000f),
		TooManyRecipients = unchecked((uint)0x00000010),

		NoBilateralAgreement = unchecked((uint)0x00000011),
		CriticalFuncUnsupported = unchecked((uint)0x00000012),
		ConversionLossProhibit = unchecked((uint)0x00000013),
		LineTooLong = unchecked((uint)0x00000014),
		PageTooLong = unchecked((uint)0x00000015),
		PictorialSymbolLost = unchecked((uint)0x00000016),
		PunctuationSymbolLost = unchecked((uint)0x00000017),
		AlphabeticCharacterLost = unchecked((uint)0x00000018),
		MultipleInfoLosses = unchecked((uint)0x00000019),
		ReassignmentProhibited = unchecked((uint)0x0000001a),

		RedirectionLoopDetected = unchecked((uint)0x0000001b),
		ExpansionProhibited = unchecked((uint)0x0000001c),
		SubmissionProhibited = unchecked((uint)0x0000001d),
		ExpansionFailed = unchecked((uint)0x0000001e),
		RenditionUnsupported = unchecked((uint)0x0000001f),

		MailAddressIncorrect = unchecked((uint)0x00000020),
		MailOfficeIncorOrInvalid = unchecked((uint)0x00000021),
		MailAddressIncomplete = unchecked((uint)0x00000022),
		MailRecipientUnknown = unchecked((uint)0x00000023),
		MailRecipientDeceased = unchecked((uint)0x00000024),
		MailOrganizationExpired = unchecked((uint)0x00000025),
		MailRefused = unchecked((uint)0x00000026),
		MailUnclaimed = unchecked((uint)0x00000027),
		MailRecipientMoved = unchecked((uint)0x00000028),
		MailRecipientTravelling = unchecked((uint)0x00000029),
		MailRecipientDeparted = unchecked((uint)0x0000002a),
		MailNewAddressUnknown = unchecked((uint)0x0000002b),
		MailForwardingUnwanted = unchecked((uint)0x0000002c),
		MailForwardingProhibit = unchecked((uint)0x0000002d),
		SecureMessagingError = unchecked((uint)0x0000002e),
		DowngradingImpossible = unchecked((uint)0x0000002f)
	}
	

	/// <summary>
	/// Codes 0 to 6; TransferFailed is 0, the value an unassigned field holds.
	/// </summary>
	[Flags()]
	public enum PR_NDR_REASON_CODE : uint
	{
		TransferFailed = unchecked((uint)0x00000000),
		TransferImpossible = unchecked((uint)0x00000001),
		ConversionNotPerformed = unchecked((uint)0x00000002),
		PhysicalRenditionNotDone = unchecked((uint)0x00000003),
		PhysicalDeliveryNotDone = unchecked((uint)0x00000004),
		RestrictedDelivery = unchecked((uint)0x00000005),
		DirectoryOperatnFailed = unchecked((uint)0x00000006),
	}

	/// <summary>
	/// Codes 1 to 12, declared out of order, with no zero member, so default(PR_OBJECT_TYPE) prints
	/// as 0. The trailing /// notes repeat the decimal values, for example 0xc is 12.
	/// </summary>
	[Flags()]
	public enum PR_OBJECT_TYPE : uint
	{
		FormInformation = unchecked((uint)0xc),		/// 12
		Session = 11,
		StatusObject = 10,
		ProfileSection = 9,
		DistributionListRecipient = 8,		/// 8
		Attachment = 7,
		IndividualRecipient = 6,		/// 6
		AddressBookContainer = 4,
		Folder = 3,
		AddressBook = 2,
		MessageStore = 1,
		Message = 5,		/// 5
	}

	/// <summary>
	/// Codes 0, 2 and 4, without [Flags].
	/// </summary>
	public enum PR_OFFLINE_CONNECTION_TYPE : uint
	{
		UsePhoneLine = unchecked((uint)0x00000004),
		UseIEDialer = unchecked((uint)0x00000002),
		UseLan = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Two codes without [Flags]; OnlineOnly is 0.
	/// </summary>
	public enum PR_OFFLINE_FLAGS : uint
	{
		OfflineOrOnline = unchecked((uint)0x00000001),
		OnlineOnly = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Codes 0 to 3, matching PR_SENSITIVITY member for member; CompanyConfidential (3) equals
	/// Personal | Private as bits, so use equality.
	/// </summary>
	[Flags()]
	public enum PR_ORIGINAL_SENSITIVITY : uint
	{
		Private = unchecked((uint)0x00000002),
		CompanyConfidential = unchecked((uint)0x00000003),
		Personal = unchecked((uint)0x00000001),
		None = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Each member is one bit in the top nibble, from 0x10000000 to 0x80000000. NoEncryption sets
	/// the sign bit, so cast to int it becomes negative. PR_PST_ENCRYPTION has the same three
	/// encryption values, without Unicode.
	/// </summary>
	[Flags()]
	public enum PR_OST_ENCRYPTION : uint
	{
		Unicode = unchecked((uint)0x10000000),
		BestEncryption = unchecked((uint)0x20000000),
		CompressableEncryption = unchecked((uint)0x40000000),
		NoEncryption = unchecked((uint)0x80000000),
	}

	/// <summary>
	/// NonUrgent is 0xffffffff, the uint form of -1, so as a uint it compares greater than Urgent
	/// (1). To order by priority, cast to int first, which gives -1, 0 and 1.
	/// </summary>
	[Flags()]
	public enum PR_PRIORITY : uint
	{
		NonUrgent = unchecked((uint)0xffffffff),
		Normal = unchecked((uint)0x00000000),
		Urgent = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Three codes without [Flags]: 9, 10 and 16. They are not a bit set, since 9 and 10 share the
	/// 0x8 bit.
	/// </summary>
	public enum PR_PROFILE_AUTH_PACKAGE : uint
	{
		Kerberos = unchecked((uint)0x00000010),
		Ntlm = unchecked((uint)0x0000000a),
		Kerberos_Ntlm = unchecked((uint)0x00000009),
	}

	/// <summary>
	/// Single bits, except UseCachedExchangeMode, which is 0x100 | 0x80. Test it with (value &amp;
	/// 0x180) == 0x180, because a value with only one of the two bits still gives a nonzero result
	/// from &amp;.
	/// </summary>
	[Flags()]
	public enum PR_PROFILE_CONFIG_FLAGS : uint
	{
		DownloadPublicFolderFavorites = unchecked((uint)0x00000400),
		UseCachedExchangeMode = unchecked((uint)0x00000180),
		UseSMTPAddresses = unchecked((uint)0x00000040),
		OstCacheOnly = unchecked((uint)0x00000020),
		NoAutoDetect = unchecked((uint)0x00000010),
		PromptForCredentials = unchecked((uint)0x00000008),
		ShowConnectUI = unchecked((uint)0x00000004),
		ShowStartupUI = unchecked((uint)0x00000002),
		Service = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Single bits; NoTableNotifications and NoNotifications share 0x20, so setting one sets the
	/// other, and ToString shows only one of the two names.
	/// </summary>
	[Flags()]
	public enum PR_PROFILE_CONNECT_FLAGS : uint
	{
		UseReadWritePrivilege = unchecked((uint)0x00001000),
		UseReadOnlyPrivilege = unchecked((uint)0x00000800),
		UseLegacyUdpNotifications = unchecked((uint)0x00000200),
		UseTransportPrivilege = unchecked((uint)0x00000400),
		UseDelegatedAuthPrivilege = unchecked((uint)0x00000100),
		RestoreDatabase = unchecked((uint)0x00000080),
		NoAddressResolution = unchecked((uint)0x00000040),
		NoTableNotifications = unchecked((uint)0x00000020),
		NoNotifications = unchecked((uint)0x00000020),
		AnonymousAccess = unchecked((uint)0x00000010),
		NoUnderCoverConnection = unchecked((uint)0x00000008),
		UseSeparateConnection = unchecked((uint)0x00000004),
		NoRpcEncryption = unchecked((uint)0x00000002),
		UseAdminPrivilege = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Twenty-four distinct single bits, declared out of numeric order, with none at zero.
	/// RestoreDatabase is 0x100000 here but 0x80 in PR_PROFILE_CONNECT_FLAGS, while
	/// UseAdminPrivilege is 0x1 in both, so a cast between the two types keeps the number, not the
	/// name.
	/// </summary>
	[Flags()]
	public enum PR_PROFILE_OPEN_FLAGS : uint
	{
		Public = unchecked((uint)0x00000002),
		NoMail = unchecked((uint)0x00000400),
		Transport = unchecked((uint)0x00000020),
		ExchangeTransport = unchecked((uint)0x00800000),
		MailboxGuid = unchecked((uint)0x00400000),
		XForestMove = unchecked((uint)0x00200000),
		RestoreDatabase = unchecked((uint)0x00100000),
		NoLocalization = unchecked((uint)0x00080000),
		CliWithReplidGuidMappingFix = unchecked((uint)0x00040000),
		EnableLazyLogging = unchecked((uint)0x00020000),
		CliWithNamedpropFix = unchecked((uint)0x00010000),
		CacheExchange = unchecked((uint)0x00008000),
		FailIfNoMailbox = unchecked((uint)0x00004000),
		Local = unchecked((uint)0x00002000),
		CallbackLogon = unchecked((uint)0x00001000),
		OverrideLastModifier = unchecked((uint)0x00000800),
		IgnoreHomeMdb = unchecked((uint)0x00000200),
		AlternateServer = unchecked((uint)0x00000100),
		InternetAnonymous = unchecked((uint)0x00000080),
		RemoteTransport = unchecked((uint)0x00000040),
		OverrideHomeMdb = unchecked((uint)0x00000010),
		TakeOwnership = unchecked((uint)0x00000008),
		HomeLogon = unchecked((uint)0x00000004),
		UseAdminPrivilege = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Two bits; Upload | Download is 0x3.
	/// </summary>
	[Flags()]
	public enum PR_PROFILE_TRANSPORT_FLAGS : uint
	{
		Upload = unchecked((uint)0x00000002),
		Download = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Codes 1 to 4, not bits: PublicStore (3) equals PrimaryUser | Delegate.
	/// </summary>
	[Flags()]
	public enum PR_PROFILE_TYPE : uint
	{
		Delegate = unchecked((uint)0x00000002),
		Subscription = unchecked((uint)0x00000004),
		PublicStore = unchecked((uint)0x00000003),
		PrimaryUser = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Three bits, 0x100, 0x200 and 0x4000; the type itself does not stop WorkOnline and
	/// WorkOffline from being set together.
	/// </summary>
	[Flags()]
	public enum PR_PROFILE_UI_STATE : uint
	{
		EncryptData = unchecked((uint)0x00004000),
		WorkOffline = unchecked((uint)0x00000200),
		WorkOnline = unchecked((uint)0x00000100),
	}

	/// <summary>
	/// A single member; compare with ==.
	/// </summary>
	[Flags()]
	public enum PR_PROFILE_VERSION : uint
	{
		Version = unchecked((uint)0x00000501),
	}

	/// <summary>
	/// The same three top-nibble bits as the matching members of PR_OST_ENCRYPTION.
	/// </summary>
	[Flags()]
	public enum PR_PST_ENCRYPTION : uint
	{
		BestEncryption = unchecked((uint)0x20000000),
		CompressableEncryption = unchecked((uint)0x40000000),
		NoEncryption = unchecked((uint)0x80000000),
	}

	/// <summary>
	/// Low codes 0 to 4 sit beside high bits, and Discrete and P1 are the same 0x10000000 bit. A
	/// value such as 0x80000002 reads as Submitted together with Cc, so clear the high bits before
	/// comparing the low code.
	/// </summary>
	[Flags()]
	public enum PR_RECIPIENT_TYPE : uint
	{
		Submitted = unchecked((uint)0x80000000),
		Discrete = unchecked((uint)0x10000000),
		Authorize = unchecked((uint)0x00000004),
		P1 = unchecked((uint)0x10000000),
		Bcc = unchecked((uint)0x00000003),
		Cc = unchecked((uint)0x00000002),
		To = unchecked((uint)0x00000001),
		Orig = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// The same two bits as the Remote members of PR_MSG_STATUS.
	/// </summary>
	[Flags()]
	public enum PR_REMOTE_PROGRESS : uint
	{
		RemoteDownload = unchecked((uint)0x00001000),
		RemoteDelete = unchecked((uint)0x00002000),
	}

	/// <summary>
	/// Codes 0 to 2, plus Default at 0xffffffff; Default has every bit set, so only equality
	/// identifies it.
	/// </summary>
	[Flags()]
	public enum PR_REPLICATION_STYLE : uint
	{
		Default = unchecked((uint)0xffffffff),
		Never = unchecked((uint)0x00000000),
		Normal = unchecked((uint)0x00000001),
		Always = unchecked((uint)0x00000002),
	}

	/// <summary>
	/// Two bits, with Default as zero.
	/// </summary>
	[Flags()]
	public enum PR_RESOLVE_METHOD : uint
	{
		NoConflictNotification = unchecked((uint)0x00000002),
		LastWriterWins = unchecked((uint)0x00000001),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Fourteen distinct single bits from 0x1 to 0x2000.
	/// </summary>
	[Flags()]
	public enum PR_RESOURCE_FLAGS : uint
	{
		HookOutBound = unchecked((uint)0x00000400),
		HookInBound = unchecked((uint)0x00000200),
		SecondaryStore = unchecked((uint)0x00002000),
		PrimaryStore = unchecked((uint)0x00001000),
		NeedIPMTree = unchecked((uint)0x00000800),
		OwnStore = unchecked((uint)0x00000100),
		TempSection = unchecked((uint)0x00000080),
		NoDefaultStore = unchecked((uint)0x00000040),
		NoPrimaryIdentity = unchecked((uint)0x00000020),
		XPPreferLast = unchecked((uint)0x00000010),
		SimpleStore = unchecked((uint)0x00000008),
		PrimaryIdentity = unchecked((uint)0x00000004),
		DefaultStore = unchecked((uint)0x00000002),
		DefaultOutbound = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Four single bits from 0x1 to 0x8.
	/// </summary>
	[Flags()]
	public enum PR_RESOURCE_METHODS : uint
	{
		FlushQueues = unchecked((uint)0x00000008),
		ChangePassword = unchecked((uint)0x00000004),
		SettingsDialog = unchecked((uint)0x00000002),
		ValidateState = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Consecutive codes 0x21 to 0x28 that all share the 0x20 bit, so any two overlap under bit
	/// tests and only equality identifies one.
	/// </summary>
	[Flags()]
	public enum PR_RESOURCE_TYPE : uint
	{
		HookProvider = unchecked((uint)0x00000028),
		SubSystem = unchecked((uint)0x00000027),
		ProfileProvider = unchecked((uint)0x00000026),
		Spooler = unchecked((uint)0x00000025),
		TransportProvider = unchecked((uint)0x00000024),
		AbProvider = unchecked((uint)0x00000023),
		Ab = unchecked((uint)0x00000022),
		StoreProvider = unchecked((uint)0x00000021),
	}

	/// <summary>
	/// Bits 0x1, 0x2, 0x4, 0x8 and 0x20, with Default as zero; no member uses 0x10.
	/// </summary>
	[Flags()]
	public enum PR_ROH_FLAGS : uint
	{
		HttpFirstOnSlow = unchecked((uint)0x00000020),
		HttpFirstOnFast = unchecked((uint)0x00000008),

		MutuallyAuthenticate = unchecked((uint)0x00000004),
		UseSslOnly = unchecked((uint)0x00000002),
		UseRpcOnHttp = unchecked((uint)0x00000001),

		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Two codes, 1 and 2.
	/// </summary>
	public enum PR_ROH_PROXY_AUTH_SCHEME : uint
	{
		NtlmAuthentication = unchecked((uint)0x00000002),
		BasicAuthentication = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Codes 1 to 4; ExpandedCategory (3) equals LeafRow | EmptyCategory as bits.
	/// </summary>
	[Flags()]
	public enum PR_ROW_TYPE : uint
	{
		CollapsedCategory = unchecked((uint)0x00000004),
		ExpandedCategory = unchecked((uint)0x00000003),
		EmptyCategory = unchecked((uint)0x00000002),
		LeafRow = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Codes 1 to 13, bounded by FirstError and LastError, which reuse the values of Unknown and
	/// TooManyRecips. A range check FirstError &lt;= value &amp;&amp; value &lt;= LastError accepts
	/// every listed error, and ToString on 1 or 13 may return either name.
	/// </summary>
	[Flags()]
	public enum PR_RULE_ERROR : uint
	{
		LastError = unchecked((uint)0x0000000d),
		FirstError = unchecked((uint)0x00000001),

		TooManyRecips = unchecked((uint)0x0000000d),
		QuotaExceeded = unchecked((uint)0x0000000c),
		Execution = unchecked((uint)0x0000000b),
		NoTemplate = unchecked((uint)0x0000000a),
		NoSendas = unchecked((uint)0x00000009),
		CreateDam = unchecked((uint)0x00000008),
		NoRights = unchecked((uint)0x00000007),
		NoFolder = unchecked((uint)0x00000006),
		CreateDae = unchecked((uint)0x00000005),
		Parsing = unchecked((uint)0x00000004),
		Delivery = unchecked((uint)0x00000003),
		Load = unchecked((uint)0x00000002),
		Unknown = unchecked((uint)0x00000001),

	}

	/// <summary>
	/// Single bits, including ClearOofHist at the top bit 0x80000000, with Disabled at zero.
	/// HasFlag(Disabled) is therefore true for every value, so test the Enabled bit 0x1 instead.
	/// PR_STATE repeats these nine members with the same values.
	/// </summary>
	[Flags()]
	public enum PR_RULE_STATE : uint
	{
		Error = unchecked((uint)0x00000002),
		ClearOofHist = unchecked((uint)0x80000000),
		RuleParseError = unchecked((uint)0x00000040),
		SkipIfSclIsSafe = unchecked((uint)0x00000020),
		ExitLevel = unchecked((uint)0x00000010),
		KeepOofHist = unchecked((uint)0x00000008),
		OnlyWhenOof = unchecked((uint)0x00000004),
		Enabled = unchecked((uint)0x00000001),
		Disabled = unchecked((uint)0x00000000),

	}

	/// <summary>
	/// Two bits; Signed | Encrypted is 0x3.
	/// </summary>
	[Flags()]
	public enum PR_SECURITY : uint
	{
		Encrypted = unchecked((uint)0x00000002),
		Signed = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Same members and values as PR_INET_MAIL_OVERRIDE_FORMAT, so the same masking steps apply and
	/// a cast between the two types keeps every field.
	/// </summary>
	[Flags()]
	public enum PR_SEND_INTERNET_ENCODING : uint
	{
		MacAttachEncodingAppleDouble = unchecked((uint)0x00600000),
		MacAttachEncodingAppleSingle = unchecked((uint)0x00400000),
		MacAttachEncodingUUEncode = unchecked((uint)0x00200000),
		MacAttachEncodingBinHex = unchecked((uint)0x00000000),

		MacAttachEncodingMask = unchecked((uint)0x00600000),

		BodyEncodingTextAndHtml = unchecked((uint)0x00100000),
		BodyEncodingHtml = unchecked((uint)0x00080000),
		BodyEncodingText = unchecked((uint)0x00000000),

		BodyEncodingMask = unchecked((uint)0x00180000),

		EncodingMime = unchecked((uint)0x00040000),
		EncodingText = unchecked((uint)0x00000000),
		EncodingPreference = unchecked((uint)0x00020000),

	}

	/// <summary>
	/// One bit, 0x10000, with Default as zero.
	/// </summary>
	[Flags()]
	public enum PR_SEND_RICH_INFO : uint
	{
		SendNoRichInfo = unchecked((uint)0x00010000),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Same codes as PR_ORIGINAL_SENSITIVITY, so CompanyConfidential again overlaps Personal and
	/// Private as bits.
	/// </summary>
	[Flags()]
	public enum PR_SENSITIVITY : uint
	{
		Private = unchecked((uint)0x00000002),
		CompanyConfidential = unchecked((uint)0x00000003),
		Personal = unchecked((uint)0x00000001),
		None = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Same nine members and values as PR_RULE_STATE.
	/// </summary>
	[Flags()]
	public enum PR_STATE : uint
	{
		Error = unchecked((uint)0x00000002),
		ClearOofHist = unchecked((uint)0x80000000),
		RuleParseError = unchecked((uint)0x00000040),
		SkipIfSclIsSafe = unchecked((uint)0x00000020),
		ExitLevel = unchecked((uint)0x00000010),
		KeepOofHist = unchecked((uint)0x00000008),
		OnlyWhenOof = unchecked((uint)0x00000004),
		Enabled = unchecked((uint)0x00000001),
		Disabled = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Four low bits whose values match the low members of PR_MSG_STATUS.
	/// </summary>
	[Flags()]
	public enum PR_STATUS : uint
	{
		Delmarked = unchecked((uint)0x00000008),
		Hidden = unchecked((uint)0x00000004),
		Tagged = unchecked((uint)0x00000002),
		Highlighted = unchecked((uint)0x00000001),


	}

	/// <summary>
	/// Ten single bits. The inbound members use 0x10000 to 0x40000 and the outbound ones 0x100000
	/// to 0x400000, so value &amp; 0x00070000 isolates the inbound bits and value &amp; 0x00700000
	/// the outbound bits.
	/// </summary>
	[Flags()]
	public enum PR_STATUS_CODE : uint
	{
		Failure = unchecked((uint)0x00000004),
		RemoteAccess = unchecked((uint)0x00800000),
		OutboundFlush = unchecked((uint)0x00400000),
		OutboundActive = unchecked((uint)0x00200000),
		OutboundEnabled = unchecked((uint)0x00100000),
		InboundFlush = unchecked((uint)0x00040000),
		InboundActive = unchecked((uint)0x00020000),
		InboundEnabled = unchecked((uint)0x00010000),
		Offline = unchecked((uint)0x00000002),
		Available = unchecked((uint)0x00000001),

	}

	/// <summary>
	/// Five single bits from 0x1 to 0x10, used by ProcessMailboxEventArgs.StorageLimitInformation;
	/// a value of 0 has no member name.
	/// </summary>
	[Flags()]
	public enum PR_STORAGE_LIMIT_INFORMATION : uint
	{
		Disabled = unchecked((uint)0x10),
		NoCheck = unchecked((uint)0x8),
		ProhibitSend = unchecked((uint)0x4),
		IssueWarning = unchecked((uint)0x2),
		Below = unchecked((uint)0x1),

	}

	/// <summary>
	/// One bit, 0x01000000, with Default as zero.
	/// </summary>
	[Flags()]
	public enum PR_STORE_STATE : uint
	{
		HasSearches = unchecked((uint)0x01000000),
		Default = unchecked((uint)0x00000000),
	}

	/// <summary>
	/// Twenty-two single bits, each tested on its own with (value &amp; bit) != 0; gaps such as
	/// 0x20000 and 0x80000 have no member.
	/// </summary>
	[Flags()]
	public enum PR_STORE_SUPPORT_MASK : uint
	{
		FilterSearchOk = unchecked((uint)0x04000000),
		FulltextQueryOk = unchecked((uint)0x02000000),
		PusherOk = unchecked((uint)0x00800000),
		SharedFoldersOk = unchecked((uint)0x00100000),
		UnicodeOk = unchecked((uint)0x00040000),
		HtmlOk = unchecked((uint)0x00010000),
		UncompressedRtf = unchecked((uint)0x00008000),
		PublicFolders = unchecked((uint)0x00004000),
		SortOk = unchecked((uint)0x00002000),
		RestrictionOk = unchecked((uint)0x00001000),
		RtfOk = unchecked((uint)0x00000800),
		CategorizeOk = unchecked((uint)0x00000400),
		MvPropsOk = unchecked((uint)0x00000200),
		NotifyOk = unchecked((uint)0x00000100),
		SubmitOk = unchecked((uint)0x00000080),
		OleOk = unchecked((uint)0x00000040),
		AttachOk = unchecked((uint)0x00000020),
		CreateOk = unchecked((uint)0x00000010),
		ModifyOk = unchecked((uint)0x00000008),
		SearchOk = unchecked((uint)0x00000004),
		ReadOnly = unchecked((uint)0x00000002),
		EntryidUnique = unchecked((uint)0x00000001),

	}

	/// <summary>
	/// Two bits, 0x1 and 0x2, which can be set together as 0x3.
	/// </summary>
	[Flags()]
	public enum PR_SUBMIT_FLAGS : uint
	{
		PREPROCESS = unchecked((uint)0x00000002),	/// MAPI_PREPROCESS
		LOCKED = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Eight single bits that fill the low byte, so a value with all of them set is 0xFF.
	/// </summary>
	[Flags()]
	public enum PR_VALID_FOLDER_MASK : uint
	{
		FinderValid = unchecked((uint)0x00000080),
		CommonViewsValid = unchecked((uint)0x00000040),
		ViewsValid = unchecked((uint)0x00000020),
		IpmSentMailValid = unchecked((uint)0x00000010),
		IpmWastebasketValid = unchecked((uint)0x00000008),
		IpmOutboxValid = unchecked((uint)0x00000004),
		IpmInboxValid = unchecked((uint)0x00000002),
		IpmSubtreeValid = unchecked((uint)0x00000001),
	}

	/// <summary>
	/// Codes 0, 3 and 7 whose bits nest: FullExt (binary 111) contains ValidRecip (binary 011), so
	/// HasFlag(ValidRecip) is true for FullExt. Use equality to tell them apart.
	/// </summary>
	[Flags()]
	public enum PR_X400_ENVELOPE_TYPE : uint
	{
		FullExt = unchecked((uint)0x00000007),
		ValidRecip = unchecked((uint)0x00000003),
		Plain = unchecked((uint)0x00000000),
	}

}
