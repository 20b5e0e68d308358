/*
 * Holds one mailbox's figures and settings in public fields that callers read and assign directly.
 * The only code is the internal constructor, which passes an identifier value and a
 * two-dimensional value table to ProcessObjectEventArgs, so instances can be created only inside
 * this assembly. [Serializable] marks the class for runtime serialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using MAPI33;
using MAPI33.WellKnownValues;

namespace MAPI33.Helpers.Processors
{
	[Serializable()]
	public class ProcessMailboxEventArgs : ProcessObjectEventArgs
	{
		public IMAPISession Session;
		public IExchangeManageStore Store;
		public string ServerDn;
		public string StoreDn;

		public string DisplayName;

		public string MailboxDn;

		public uint LocaleId;
		/// <summary>
		/// MessageSize is a uint and tops out at 4,294,967,295, so any larger size fits only in
		/// MessageSizeExtended, which is a ulong.
		/// </summary>
		public uint MessageSize;
		public ulong MessageSizeExtended;

		public uint ContentCount;
		public uint AssocContentCount;

		public string NtUserName;

		public DateTime LastLogonTime;
		public DateTime LastLogoffTime;

		public PR_STORAGE_LIMIT_INFORMATION StorageLimitInformation;

		public ulong DeletedMessageSizeExtended;

		public ulong DeletedNormalMessageSizeExtended;
		public ulong DeletedAssocMessageSizeExtended;

		public uint DeletedMsgCount;
		public uint DeletedAssocMsgCount;

		public Guid UserGuid;

		public DateTime DateDiscoveredAbsentInDs;

		public string AdminNickName;

		public uint QuotaWarningThreshold;
		public uint QuotaSendThreshold;
		public uint QuotaReceiveThreshold;

		internal ProcessMailboxEventArgs(MAPI33.MapiTypes.Value id, MAPI33.MapiTypes.Value[,] rows): base(id, rows)
		{
		}
	}
}
