/*
 * Represents one log entry that XML serialization writes as an Event element with message,
 * severity, a culture-invariant date string and exception details. A static table, filled once
 * from resource strings, maps three severities to display text. MessageForServer joins the message
 * and any exception details into a single text block.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml.Serialization;
using GarneVio.Resources;

namespace GarneVio.KnownObjects
{
	[Serializable]
	[XmlType("Event")]
	public class LogEvent
	{
		private Severity severity;
		private string message;
		private DateTime eventDate;
		private string exceptionDetails;

		private static Hashtable mapTypeToName;

		public LogEvent()
		{
		}

		public LogEvent(string message, Severity severity)
		{
			Message = message;
			Severity = severity;
			// Stamped with local machine time.
			EventDate = DateTime.Now;
		}

		public LogEvent(string message, Severity severity, string exceptionDetails)
			: this(message, severity)
		{
			ExceptionDetails = exceptionDetails;
		}

		static LogEvent()
		{
			mapTypeToName = new Hashtable();

			// LIGHT_ERROR gets no entry, so SeverityText returns null for it.
			mapTypeToName.Add(Severity.Information, ResourceStrings.GetString("INFORMATION_LOG_TYPE"));
			mapTypeToName.Add(Severity.Warning, ResourceStrings.GetString("WARNING_LOG_TYPE"));
			mapTypeToName.Add(Severity.Error, ResourceStrings.GetString("ERROR_LOG_TYPE"));
		}

		[XmlElement("message")]
		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		[XmlElement("severity")]
		public Severity Severity
		{
			get { return severity; }
			set { severity = value; }
		}

		[XmlIgnore]
		public DateTime EventDate
		{
			get { return eventDate; }
			set { eventDate = value; }
		}

		/// <summary>
		/// EventDate is skipped by the serializer, so the date travels only through this text. It
		/// is written and parsed with the invariant culture, which keeps it independent of the
		/// machine's locale, but fractions of a second are not written.
		/// </summary>
		[XmlElement("EventDate")]
		public string DateTimePresentation
		{
			get
			{
				return eventDate.ToString(CultureInfo.InvariantCulture);
			}
			set
			{
				eventDate = DateTime.Parse(value, CultureInfo.InvariantCulture);
			}
		}

		public string ExceptionDetails
		{
			get { return exceptionDetails; }
			set { exceptionDetails = value; }
		}

		[XmlIgnore]
		public string MessageForServer
		{
			get 
			{
				if (!String.IsNullOrEmpty(ExceptionDetails))
				{
					// Example: message "Disk full" with details "IOException" gives "Disk full",
					// newline, "Exception Details", newline, "IOException".
					return String.Format("{1}{0}Exception Details{0}{2}", Environment.NewLine, Message, ExceptionDetails);
				}
				return Message;	
			}
		}

		public string SeverityText
		{
			get { return mapTypeToName[Severity] as string; }
		}
	}
}
