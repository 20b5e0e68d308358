/*
 * Declares one NOTIFICATION subclass per notification kind, each a plain set of public fields with
 * no behavior, so the runtime type of an instance shows which kind it is.
 */
using System;

using MAPI33;
using MAPI33.MapiTypes;
using MAPI33.WellKnownValues;


namespace MAPI33.MapiNotifications
{
	[Serializable()]
	public class NewMail : NOTIFICATION
	{
		public ENTRYID EntryID;
		public ENTRYID ParentID;
		public string MessageClass;
		public PR_MESSAGE_FLAGS MessageFlags;
	}

	/// <summary>
	/// Inside this namespace the simple name Object means this class, not System.Object; the
	/// lowercase keyword object still means System.Object.
	/// </summary>
	[Serializable()]
	public class Object : NOTIFICATION
	{
		public ENTRYID EntryID;
		public MAPI.TYPE ObjType;
		
		public ENTRYID ParentID;
		public ENTRYID OldID;

		public ENTRYID OldParentID;
		public Tags[] Tags;
	}

	[Serializable()]
	public class Extended : NOTIFICATION
	{
		public uint Event;
		public byte[] EventParameters;
	}

	[Serializable()]
	public class CriticalError : NOTIFICATION
	{
		public ENTRYID EntryID;
		public int SCode;
		public MAPIERROR MAPIError;
	}

	[Serializable()]
	public class TableModified : NOTIFICATION
	{
		/// <summary>
		/// The values start at 1, so a TableEvent that was never assigned holds 0, which matches no
		/// member.
		/// </summary>
		public enum ap : uint
		{
			Changed = 1,
			Error = 2,
			RowAdded = 3,
			RowDeleted = 4,
			RowModified = 5,
			SortDone = 6,
			RestrictDone = 7,
			SetColDone = 8,
			Reload = 9
		}

		public ap TableEvent;
		public Error Result;
		public Value Index;
		public Value Prior;
		public Value[] Row;
	}

	[Serializable()]
	public class StatusObjectModified : NOTIFICATION
	{
		public ENTRYID EntryID;
		public Value[] Values;
	}
}
