/*
 * Serializable pair of a message and its event date, settable directly or through the constructor.
 */
using System;

namespace GarneVio.KnownObjects
{
	[Serializable]
	public class LogShortInfo
	{
		public string Message { get; set; }
		public DateTime EventDate { get; set; }


		public LogShortInfo()
		{

		}

		public LogShortInfo(string message, DateTime eventDate)
		{
			Message = message;
			EventDate = eventDate;
		}
	}
}
