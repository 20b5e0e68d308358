/*
 * Defines two exception types for the MAPI wrapper, each carrying an integer Code and a settable
 * CustomMessage besides the base message and inner exception, plus a table of integer codes. Every
 * constructor chains to its class's three-argument constructor, which sets both properties.
 */
using System;
using GarneVio.Resources;

namespace MAPIPlugin.Helpers
{
	/// <summary>
	/// Occurs when Configuration Error exception is thrown.
	/// </summary>
	public class MapiConfigurationException : ApplicationException
	{
		/// <summary>
		/// Create a new instance of the <see cref="MapiConfigurationException"/> class.
		/// </summary>
		public MapiConfigurationException()
			: this(0, string.Empty, null)
		{
		}


		/// <summary>
		/// Code is 0 and the message is empty, so any detail about the failure lives only in the
		/// inner exception.
		/// </summary>
		public MapiConfigurationException(Exception exception)
			: this(0, string.Empty, exception)
		{
		}


		public MapiConfigurationException(int number, string message)
			: this(number, message, null)
		{
		}


		/// <summary>
		/// Message and inner exception go to the base class; Code is set here once and has no
		/// public setter afterwards, and CustomMessage starts as an empty string rather than null.
		/// </summary>
		public MapiConfigurationException(int number, string message, Exception exception)
			: base(message, exception)
		{
			CustomMessage = string.Empty;
			Code = number;
		}


		public int Code { get; private set; }


		/// <summary>
		/// Kept apart from Message: it starts empty, and callers may fill it in after construction.
		/// </summary>
		public string CustomMessage { get; set; }
	}


	/// <summary>
	/// Occurs when a MAPI call or a step of the wrapper fails; Code is one of <see cref="MapiErrorCodes"/>.
	/// </summary>
	public class MapiException : ApplicationException
	{
		public MapiException(int number, string message)
			: this(number, message, null)
		{
		}


		/// <summary>
		/// As in the configuration exception, Code is fixed here and CustomMessage starts empty.
		/// </summary>
		public MapiException(int number, string message, Exception exception)
			: base(message, exception)
		{
			CustomMessage = string.Empty;
			Code = number;
		}


		public int Code { get; private set; }


		public string CustomMessage { get; set; }
	}


	/// <summary>
	/// The codes run from 1 to 29 without gaps, then jump to 99 for the unknown case.
	/// </summary>
	public class MapiErrorCodes
	{
		#region Error Codes
		public const int CONFIGURATIONERROR = 1;
		public const int INVALIDARGUMENT = 2;
		public const int NOSYSTEMMAILBOXFOUND = 3;
		public const int INVALIDTRACEMODE = 4;
		public const int UNEXPECTEDEVENTTYPE = 5;
		public const int UNKNOWNEVENTTYPE = 6;
		public const int MAPICALLFAILED = 7;
		public const int PROFILEERROR = 8;
		public const int INITIALIZATIONERROR = 9;
		public const int UNINITIALIZATIONERROR = 10;
		public const int LOGINERROR = 11;
		public const int LOGOFFERROR = 12;
		public const int MAPIHELPERERROR = 13;
		public const int STOREERROR = 14;
		public const int STOREDISMOUNTED = 15;
		public const int MAILBOXERROR = 16;
		public const int USERMAILBOXERROR = 17;
		public const int NOUSERFOUNDFORMAILBOX = 18;
		public const int FOLDERERROR = 19;
		public const int FOLDERNOTFOUND = 20;
		public const int MESSAGEERROR = 21;
		public const int MESSAGENOTFOUND = 22;
		public const int PARTIALCOMPLETIONERROR_COPY = 23;
		public const int PARTIALCOMPLETIONERROR_DELETE = 24;
		public const int BACKUPERROR = 25;
		public const int RESTOREERROR = 26;
		public const int SERVERLEVELERROR = 27;
		public const int REGISTRYERROR = 28;
        public const int NOADMINISTRATORMAILBOXFOUND = 29;
		public const int UNKNOWERROR = 99;
		#endregion
	}
}
