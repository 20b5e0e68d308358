/*
 * Holds one public folder's figures, dates, flags and settings in public fields that callers read
 * and assign directly. The only code is the internal constructor, which passes an identifier value
 * and a two-dimensional value table to ProcessObjectEventArgs, so instances are created only
 * inside this assembly. FolderFlags holds a PR_FOLDER_FLAGS bit set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using MAPI33;
using MAPI33.WellKnownValues;

namespace MAPI33.Helpers.Processors
{
	[Serializable()]
	public class ProcessPublicFolderEventArgs : ProcessObjectEventArgs
	{
		public IMAPISession Session;
		public IExchangeManageStore Store;
		public string ServerDn;
		public string StoreDn;
		public string DisplayName;
		public string PublicFolderDn;

		public string AdminDisplayName;

		/// <summary>
		/// Each size here has a 32-bit field and a 64-bit Extended field; the uint form cannot
		/// exceed 4,294,967,295, so larger sizes fit only in the ulong form.
		/// </summary>
		public uint MessageSize;
		public ulong MessageSizeExtended;
		public uint ContentCount;
		public uint AssocContentCount;

		public PR_FOLDER_FLAGS FolderFlags;
		public uint RestrictionCount;
		public uint CategCount;
		public uint CachedColumnCount;

		public uint NormalMsgWithAttachCount;
		public uint AssocMsgWithAttachCount;

		public uint RecipientOnNormalMsgCount;
		public uint RecipientOnAssocMsgCount;
		public uint AttachOnNormalMsgCount;
		public uint AttachOnAssocMsgCount;

		public uint NormalMessageSize;
		public ulong NormalMessageSizeExtended;

		public uint AssocMessageSize;
		public ulong AssocMessageSizeExtended;

		public string FolderPathName;

		public DateTime CreationTime;
		public DateTime LastModificationTime;
		public DateTime LastAccessTime;

		public uint OwnerCount;
		public uint ContactCount;

		public ulong DeletedMessageSizeExtended;

		public ulong DeletedNormalMessageSizeExtended;
		public ulong DeletedAssocMessageSizeExtended;

		public uint DeletedMsgCount;
		public uint DeletedAssocMsgCount;

		public uint DeletedFolderCount;
		public string UrlName;

		public bool AttrHidden;
		public bool AttrSystem;
		public bool AttrReadOnly;

		public string Comment;
		/// <summary>
		/// Until assigned, this array and the string fields are null and the bool fields are false,
		/// so a reader must handle those defaults.
		/// </summary>
		public byte[] NtSecurityDescriptor;
		public bool IsNewsGroup;
		public bool HasModeratorRules;
		public uint FolderChildCount;

		public string InternetNewsGroupName;
		public uint ContentUnread;

		internal ProcessPublicFolderEventArgs(MAPI33.MapiTypes.Value id, MAPI33.MapiTypes.Value[,] rows): base(id, rows)
		{
		}
	}
}
