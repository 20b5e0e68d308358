/*
 * Writes log messages to the Windows event log under a fixed source name and forwards most of them
 * to LoggerService as well. The static constructor tries once to register the source, and
 * InitEventLogWriter sets the flag that gates event-log output. The overloads funnel into the
 * five-argument Write, which writes to the event log only when the flag is on but always passes
 * the message to LoggerService.LogEvent with a mapped severity. The four-argument Write without a
 * step reaches only the event log, and WriteError(string) writes directly without checking the
 * flag. Every event-log write swallows its exceptions.
 */
using System.Collections.Generic;
using System.Diagnostics;
using GarneVio.KnownObjects;
using GarneVio.Resources;

namespace GarneVio.Logging
{
	/// <summary>
	/// Write messages to EventViewer
	/// </summary>
	public static class EventLogWriter
	{
		#region constants

		/// <summary>
		/// Constant that is used to create the event source for Event Log.
		/// </summary>
		public const string SourceName = "Online Backup System";

		/// <summary>
		/// Event id used when a LogResult has no entry type in the mapping below.
		/// </summary>
		private const int UnknownFailCode = 9999;

		#endregion

		#region private static members

		/// <summary>
		/// Stays false until InitEventLogWriter is called, so by default only LoggerService
		/// receives messages.
		/// </summary>
		private static bool writeToWindowsEventLog;

		/// <summary>
		/// Fail and NotOk both become warnings, and Ok is written as a SuccessAudit entry.
		/// </summary>
		private static readonly Dictionary<LogResult, EventLogEntryType> MapLogResultToEventLogEntryType =
			new Dictionary<LogResult, EventLogEntryType>
			{
				{LogResult.Fail, EventLogEntryType.Warning},
				{LogResult.Success, EventLogEntryType.Information},
				{LogResult.Error, EventLogEntryType.Error},
				{LogResult.Ok, EventLogEntryType.SuccessAudit},
				{LogResult.NotOk, EventLogEntryType.Warning}
			};

		/// <summary>
		/// Used by the forwarding path; results missing here fall back to Severity.Warning.
		/// </summary>
		private static readonly Dictionary<LogResult, Severity> MapLogResultToSeverity =
			new Dictionary<LogResult, Severity>
			{
				{LogResult.Fail, Severity.Warning},
				{LogResult.Success, Severity.Information},
				{LogResult.Error, Severity.Error},
				{LogResult.Ok, Severity.Information},
				{LogResult.NotOk, Severity.Warning}
			};

		#endregion

		#region constructors

		/// <summary>
		/// Registering a source can throw, for example without rights to create it; the error is
		/// ignored, and later writes then fail inside their own try blocks.
		/// </summary>
		static EventLogWriter()
		{
			try
			{
				if (!EventLog.SourceExists(SourceName))
				{
					EventLog.CreateEventSource(SourceName, "Application");
				}
			}
			catch
			{
			}
		}

		#endregion

		#region public static methods

		/// <summary>
		/// Sets the flag that determines where the logs should be written to.
		/// </summary>
		/// <param name="writeToEventViewer">Write logs to Windows Event Log as well if true.</param>
		public static void InitEventLogWriter(bool writeToEventViewer)
		{
			writeToWindowsEventLog = writeToEventViewer;
		}

		public static void Write(string message, System.Exception exception, LogAction action, LogType type, LogStep step, LogResult result)
		{
			// With a null exception the message stays unchanged; otherwise a newline and the
			// rendered exception details are appended.
			message = $"{message}{(exception != null ? System.Environment.NewLine : string.Empty)}{(exception != null ? LoggingHelper.RenderExceptionDetails(exception) : string.Empty)}";
			Write(message, action, type, step, result);
		}

		public static void Write(string message, LogAction action, LogType type, LogStep step, LogResult result)
		{
			if (writeToWindowsEventLog)
			{
				// The event log write happens before forwarding, so it is made even if
				// LoggerService later fails.
				int eventId = CombineEventLogCode(action, type, step, result);
				Write(message, eventId, result);
			}
			// Forwarding runs whether or not the event-log flag is set.
			LoggerService.LogEvent(message, MapLogResultToSeverity.TryGetValue(result, out var severity) ? severity : Severity.Warning);
		}

		/// <summary>
		/// Unlike the overload with a step, this one never forwards to LoggerService and does
		/// nothing when the flag is off.
		/// </summary>
		public static void Write(string message, LogAction action, LogType type, LogResult result)
		{
			if (writeToWindowsEventLog)
			{
				int eventId = CombineEventLogCode(action, type, LogStep.NotSpecified, result);
				Write(message, eventId, result);
			}
		}

		/// <summary>
		/// The WriteError, WriteInformation and WriteWarning overloads fix the step to NotSpecified
		/// and the result to Error, Success or NotOk, and all go through the five-argument Write,
		/// so they also reach LoggerService.
		/// </summary>
		public static void WriteError(string message, System.Exception exception, LogAction action, LogType type)
		{
			Write(message, exception, action, type, LogStep.NotSpecified, LogResult.Error);
		}

		public static void WriteError(string message, LogAction action, LogType type)
		{
			Write(message, action, type, LogStep.NotSpecified, LogResult.Error);
		}

		public static void WriteInformation(string message, System.Exception exception, LogAction action, LogType type)
		{
			Write(message, exception, action, type, LogStep.NotSpecified, LogResult.Success);
		}

		public static void WriteInformation(string message, LogAction action, LogType type)
		{
			Write(message, action, type, LogStep.NotSpecified, LogResult.Success);
		}

		public static void WriteWarning(string message, System.Exception exception, LogAction action, LogType type)
		{
			Write(message, exception, action, type, LogStep.NotSpecified, LogResult.NotOk);
		}

		public static void WriteWarning(string message, LogAction action, LogType type)
		{
			Write(message, action, type, LogStep.NotSpecified, LogResult.NotOk);
		}

		/// <summary>
		/// Looks up the text by resource id and writes it as an error entry directly, bypassing the
		/// flag and LoggerService.
		/// </summary>
		public static void WriteMessage(string messageId)
		{
			WriteError(ResourceStrings.GetString(messageId));
		}

		#endregion

		#region public methods

		/// <summary>
		/// Requests error logging 
		/// </summary>
		/// <param name="exception">Exception that occured.</param>
		public static void WriteError(System.Exception exception)
		{
			// The exception must not be null, because ToString is called on it.
			WriteError(exception.ToString());
		}

		#endregion

		#region private static members
		/// <summary>
		/// Combines LogAction, LogStep, LogResult, LogType into EventId for logging
		/// </summary>
		/// <param name="action">Action</param>
		/// <param name="type">Type</param>
		/// <param name="step">Step</param>
		/// <param name="result">Result</param>
		private static int CombineEventLogCode(LogAction action, LogType type, LogStep step, LogResult result)
		{
			// Packs the four enum values into decimal digits: action 2, type 3, step 4 and result
			// 1 give 2341. The ids stay distinct only while type, step and result are 0 to 9, and
			// the event log accepts only ids from 0 to 65535.
			return ((int)action * 1000) + ((int)type * 100) + ((int)step * 10) + (int)result;
		}

		/// <summary>
		/// A new EventLog is built on each call. If the result has no mapping, a warning naming the
		/// result is written with UnknownFailCode in place of the message, and any failure is
		/// silently dropped.
		/// </summary>
		private static void Write(string message, int eventId, LogResult result)
		{
			try
			{
				var eventLog = new EventLog { Source = SourceName };
				if (MapLogResultToEventLogEntryType.ContainsKey(result))
				{
					eventLog.WriteEntry(message, MapLogResultToEventLogEntryType[result], eventId);
				}
				else
				{
					eventLog.WriteEntry(
						string.Format("There is no EventLogEntryType mapping for the LogResult: {0}", result),
						EventLogEntryType.Warning,
						UnknownFailCode);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Logs the error.
		/// </summary>
		/// <param name="message">The message.</param>
		public static void WriteError(string message)
		{
			// Writes an error entry with no event id, without checking writeToWindowsEventLog and
			// without forwarding to LoggerService.
			try
			{
				var eventLog = new EventLog { Source = SourceName };
				eventLog.WriteEntry(message, EventLogEntryType.Error);
			}
			catch
			{
			}
		}

		#endregion
	}
}
