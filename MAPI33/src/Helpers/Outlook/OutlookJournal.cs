using System;

namespace MAPI33.Helpers.Outlook
{
	[Serializable()]
	public sealed partial class OutlookJournal : Outlook.OutlookCommon
	{
		#region Journal Types
		/// <summary>
		/// The Type of journal object that is concurrently displayed
		/// </summary>
		public enum JournalTypes
		{
			/// <summary>
			/// Journal Entry is a Conversation
			/// </summary>
			Conversation				= 1537,

			/// <summary>
			/// Journal Entry is a EMail Message
			/// </summary>
			EMailMessage				= 1538,

			/// <summary>
			/// Journal Entry is a Meeting request
			/// </summary>
			MeetingRequest				= 1539,

			/// <summary>
			/// Journal Entry is a Meeting Response
			/// </summary>
			MeetingResponse				= 1540,
			
			/// <summary>
			/// Journal Entry is a Visio Object
			/// </summary>
			MicrosoftVisio				= 3,

			/// <summary>
			/// Journal Entry is a Task request
			/// </summary>
			TaskRequest					= 1542,

			/// <summary>
			/// Journal Entry is a task response
			/// </summary>
			TaskResponse				= 1543,

			/// <summary>
			/// Journal Entry is a Note
			/// </summary>
			Note						= 1544,

			/// <summary>
			/// Journal Entry is a Fax
			/// </summary>
			Fax							= 1545,

			/// <summary>
			/// Journal Entry is a Phone Call
			/// </summary>
			PhoneCall					= 1546,

			/// <summary>
			/// Journal Entry is a task
			/// </summary>
			Task						= 1547,

			/// <summary>
			/// Journal Entry is a Letter
			/// </summary>
			Letter						= 1548,

			/// <summary>
			/// Journal Entry is a Document
			/// </summary>
			Document					= 1554,

			/// <summary>
			/// Journal Entry is a Meeting
			/// </summary>
			Meeting						= 1555,

			/// <summary>
			/// Journal Entry is a Canceled Meeting
			/// </summary>
			MeetingCancellation			= 1556,

			/// <summary>
			/// Journal Entry is a Remote Meeting
			/// </summary>
			RemoteSession				= 1557

		}
		#endregion

		#region Forwared to Other
		/// <summary>
		/// Returns the string that's displayed on the Outlook's Journal Type of Entry
		/// </summary>
		private string JournalTypeString()
		{
			switch(JournalType)
			{
				case JournalTypes.Conversation:		return "Conversation";
				case JournalTypes.EMailMessage:		return "E-mail Message";
				case JournalTypes.MeetingRequest:	return "Meeting request";
				case JournalTypes.MeetingResponse:	return "Meeting response";
				case JournalTypes.MicrosoftVisio:	return "Microsoft Visio";
				case JournalTypes.TaskRequest:		return "Task request";
				case JournalTypes.TaskResponse:		return "Task response";
				case JournalTypes.Note:				return "Note";
				case JournalTypes.Fax:				return "Fax";		
				case JournalTypes.PhoneCall:		return "Phone call";
				case JournalTypes.Task:				return "Task";
				case JournalTypes.Letter:			return "Letter";
				case JournalTypes.Document:			return "Document";
				case JournalTypes.Meeting:			return "Meeting";
				case JournalTypes.MeetingCancellation:  return "Meeting cancellation";
				case JournalTypes.RemoteSession:		return "Remote session";
				default:							return "Unknown journal type";
			}
		}
		#endregion

		#region FromIMessage
		internal sealed override void FromIMessage(IMessage message)
		{
			MapiTypes.Value tag=null;

			base.FromIMessage(message);

			// Reset Tag to null, we need it for the following operations
			tag=null;
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , Tags.PR_SUBJECT_A ,out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK))
				this.Subject=tag.ToString();

			// Reset Tag to null, we need it for the following operations
			tag=null;
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , Tags.PR_ACTION ,out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				JournalType=(JournalTypes)((MapiTypes.MapiInt32)tag).Value;

			// Reset Tag to null, we need it for the following operations
			tag=null;
			// Get Start Time
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message, NamedProps.Outlook.Journal.Start , out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				Start=((MapiTypes.MapiSysTime)tag).Value;

			// Reset Tag to null, we need it for the following operations
			tag=null;
			// Get Duration
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message, NamedProps.Outlook.Journal.Duration , out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				this.Duration=((MapiTypes.MapiInt32)tag).Value;

			// Reset Tag to null, we need it for the following operations
			tag=null;
			// Get End Time
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message, NamedProps.Outlook.Journal.End , out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				this.End=((MapiTypes.MapiSysTime)tag).Value;
		
			// Reset Tag to null, we need it for the following operations
			tag=null;
			// Get DocPrinted
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message, NamedProps.Outlook.Journal.DocPrinted , out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				this.DocPrinted=((MapiTypes.MapiBoolean)tag).Value;

			// Reset Tag to null, we need it for the following operations
			tag=null;
			// Get DocSaved
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message, NamedProps.Outlook.Journal.DocSaved , out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				this.DocSaved=((MapiTypes.MapiBoolean)tag).Value;

			// Reset Tag to null, we need it for the following operations
			tag=null;
			// Get DocRouted
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message, NamedProps.Outlook.Journal.DocRouted , out tag)==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				this.DocRouted=((MapiTypes.MapiBoolean)tag).Value;

			// Reset Tag to null, we need it for the following operations
			tag=null;
			// Get DocPosted
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message, NamedProps.Outlook.Journal.DocPosted , out tag )==(uint)Result.S_OK && tag!=null && ((uint)Property.IfError(tag)==(uint)Result.S_OK)) 
				this.DocPosted=((MapiTypes.MapiBoolean)tag).Value;
		}
		#endregion

		/// <summary>
		/// Class Constructor. Set's default values
		/// </summary>
		public OutlookJournal () 
		{
			this.Duration=0;
		}
	}
}
