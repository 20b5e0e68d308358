/*
 * Keeps a bounded in-memory list of log events and persists it through an ILogsSaver at
 * FilePathProvider.LogsFilePath. One shared instance is created by Init, or lazily with a
 * LogsSaver on the first Instance access, and its constructor loads the saved file. Each added
 * event trims the oldest entries beyond maxEntries, saves the whole list and then raises the
 * static change event. Members that read or change the list inside the class take itemsLock. The
 * static LogError, LogEvent, LogInformation and LogWarning helpers wrap text into a LogEvent and
 * route it through Instance.AddEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GarneVio.Client.Shared.IO;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging.Encoding;
using System.Diagnostics;

namespace GarneVio.Logging
{
    /// <summary>
    /// Log Collection Changed Event
    /// </summary>
	public delegate void LogsQueueChanged();

	public class LoggerService : ILoggerService
	{
		/// <summary>
		/// Load replaces this list with a new object, so a reference obtained earlier from GetItems
		/// can point to the old list after a reload.
		/// </summary>
		public LogEvents Items = new LogEvents();

		private readonly object itemsLock = new object();

		/// <summary>
		/// The cap on stored events; SetMaxEntries changes it, and trimming drops the oldest
		/// entries.
		/// </summary>
		private int maxEntries = 200;
		
		/// <summary>
		/// Setting this replaces the whole invocation list of the private event, so earlier
		/// subscribers are dropped, and null removes them all.
		/// </summary>
		public static LogsQueueChanged LogsQueueChanged
		{
			get { return LogsChanged; }
			set { LogsChanged = value; }
		}

		private static event LogsQueueChanged LogsChanged;

		/// <summary>
		/// Shared by all callers; saver must be set before the instance is constructed, because the
		/// constructor loads through it.
		/// </summary>
		private static ILoggerService instance;
		private static ILogsSaver saver;
		private static readonly object instanceLock = new object();

		#region properties

		/// <summary>
		/// Gets the instance of the current logging service.
		/// </summary>
		/// <value>The instance.</value>
		public static ILoggerService Instance
		{
			// The null check is repeated inside the lock so that two threads racing here create
			// only one instance; a direct Init call elsewhere replaces the instance without taking
			// this lock.
			get
			{
				if (instance == null)
				{
					lock (instanceLock)
					{
						if (instance == null)
						{
							Init(new LogsSaver());
						}
					}
				}
				return instance;
			}
		}

		#endregion

		#region constructors

		private LoggerService()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[0], "Thread name: " + Thread.CurrentThread.Name);
			// Loading here means the instance starts with the events saved earlier, already
			// trimmed to maxEntries.
			Load();
		}

		#endregion

		#region private methods

		/// <summary>
		/// Callers hold itemsLock. Events are appended at the end, so index 0 holds the oldest:
		/// with 203 items and a cap of 200, the first 3 are removed, and at exactly 200 nothing is
		/// removed.
		/// </summary>
		private void DeleteOverheadLogs()
		{
			if (Items.Count >= maxEntries)
			{
				int logsToRemove = Items.Count - maxEntries;
				Items.RemoveRange(0, logsToRemove);
			}
		}

		#endregion

		#region public static methods

		/// <summary>
		/// Raises the Log Collection Changed event.
		/// </summary>
		private static void RaiseLogsChanged()
		{
			// Handlers run synchronously on the caller's thread; the callers invoke this after
			// releasing itemsLock.
			if (LogsChanged != null)
				LogsChanged();
		}

		#endregion

		#region ILoggerService Members

		/// <summary>
		/// Adds new LogEvent into Collection.
		/// </summary>
		/// <param name="logEvent">LogEvent item.</param>
		void ILoggerService.AddEvent(LogEvent logEvent)
		{
			// Implemented explicitly, so it can be called only through ILoggerService, which is
			// the type that Instance returns.
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { logEvent }, "Thread name: " + Thread.CurrentThread.Name);

            lock (itemsLock)
            {
                Items.Add(logEvent);
                DeleteOverheadLogs();
            }
            
            // Each added event rewrites the whole file; Save takes the lock again, so it may also
            // save events added by other threads in between.
            Save();
            RaiseLogsChanged();
		}

		/// <summary>
		/// Clear the Collection of Log messages.
		/// </summary>
		public void Clear()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[0], "Thread name: " + Thread.CurrentThread.Name);
            lock (itemsLock)
            {
                Items.Clear();
                // The emptied list is saved through the saver while the lock is still held, so no
                // add can slip in between the clear and the save.
                saver.Save(Items, FilePathProvider.LogsFilePath);
            }
            RaiseLogsChanged();
		}

		/// <summary>
		/// Walks the list from newest to oldest, keeping events dated at or after the given date,
		/// and reverses the result to restore stored order. For example, events on days 1, 2 and 3
		/// queried from day 2 are collected as 3, 2 and returned as 2, 3. Messages are taken from
		/// MessageForServer and passed through XmlEncoder.
		/// </summary>
		public List<LogShortInfo> FillLogMessagesAndDatesFromDate(DateTime date)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { date.ToUniversalTime().ToString(), "ref string[] logMessages", "ref DateTime[] logDates" }, "Thread name: " + Thread.CurrentThread.Name);
			List<LogShortInfo> resultList = new List<LogShortInfo>();
			lock (itemsLock)
			{
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					var item = Items[i];
					if (item.EventDate >= date)
					{
						LogShortInfo resultItem = new LogShortInfo(XmlEncoder.Encode(item.MessageForServer), item.EventDate);
						resultList.Add(resultItem);
					}
				}
			}
			resultList.Reverse();
			return resultList;
		}

		/// <summary>
		/// Both arrays are replaced with new ones, ignoring what was passed in, and their entries
		/// line up by index.
		/// </summary>
		public void FillLogMessagesAndDatesFromDate(DateTime startDate, ref string[] backupLogMessages, ref DateTime[] backupLogDates)
		{
			var logShortInfoList = FillLogMessagesAndDatesFromDate(startDate);
			backupLogDates = new DateTime[logShortInfoList.Count];
			backupLogMessages = new string[logShortInfoList.Count];
			for (int i = 0; i < logShortInfoList.Count; i++)
			{
				backupLogDates[i] = logShortInfoList[i].EventDate;
				backupLogMessages[i] = logShortInfoList[i].Message;
			}
		}

		/// <summary>
		/// Gets all events from the Collection.
		/// </summary>
		public LogEvents GetItems()
		{
			// Returns the live list, not a copy, and does not take itemsLock.
			return Items;
		}

		public int GetMaxEntries()
		{
			return maxEntries;
		}

		/// <summary>
		/// Loads the saved Log messages from the logs file.
		/// </summary>
		public void Load()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[0], "Thread name: " + Thread.CurrentThread.Name);
            lock (itemsLock)
            {
                try
                {
                    // Trimming after the load applies the current cap to a file that may hold more
                    // entries.
                    Items = saver.Load(FilePathProvider.LogsFilePath);
                    DeleteOverheadLogs();
                }
                catch (Exception ex)
                {
                    // Any load failure is written to the Windows event log with the reseller title
                    // as the source, and the service starts with an empty list.
                    EventLog.WriteEntry(GarneVio.Resources.ResellerResources.Instance.Title, "Unable to load reports", EventLogEntryType.Error);
                    Items = new LogEvents();
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[0], "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                }
            }
		}

		/// <summary>
		/// Removes the log from list of logs.
		/// </summary>
		/// <param name="log">The log called for remove.</param>
		public void RemoveLog(LogEvent log)
		{
			// Matches by date, severity and message rather than by reference, and removes only the
			// first match. The change stays in memory until the next Save and raises no change
			// event.
			lock (itemsLock)
			{
				foreach (LogEvent item in Items)
				{
					if (item.EventDate == log.EventDate &&
						item.Severity == log.Severity &&
						item.Message == log.Message)
					{
						Items.Remove(item);
						// Ends the loop right after Remove, so enumeration does not continue over
						// the changed collection.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Saves the Collection into the logs file.
		/// </summary>
		public void Save()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[0], "Thread name: " + Thread.CurrentThread.Name);
            lock (itemsLock)
            {
                // Holding the lock keeps the list unchanged while it is serialized.
                saver.Save(Items, FilePathProvider.LogsFilePath);
            }
		}

		public void SetMaxEntries(int newValue)
		{
			// Lowering the cap trims the oldest events at once, and raising it keeps what is
			// there; the new cap reaches the file only on the next Save.
			this.maxEntries = newValue;
			lock (itemsLock)
			{
				DeleteOverheadLogs();
			}
		}

		#endregion

		#region public statics

		public static void Init(ILogsSaver logsSaver)
		{
			// The saver is set first because the constructor's Load uses it; calling Init again
			// replaces the instance and reloads from the file.
			saver = logsSaver;
			instance = new LoggerService();
		}

		/// <summary>
		/// Logs an error to the service.
		/// </summary>
		/// <param name="e">The Exception instance.</param>
		public static void LogError(System.Exception e)
		{
			// The exception must not be null, because e.Message and e.StackTrace are read here.
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { e }, "Thread name: " + Thread.CurrentThread.Name, e.Message, e.StackTrace);
			Instance.AddEvent(new LogEvent("Unhandled exception occured.", Severity.Error, LoggingHelper.RenderExceptionDetails(e)));
		}

		public static void LogError(string message, System.Exception e)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { message, e }, "Thread name: " + Thread.CurrentThread.Name, e.Message, e.StackTrace);
			Instance.AddEvent(new LogEvent(message, Severity.Error, LoggingHelper.RenderExceptionDetails(e)));
		}

		/// <summary>
		/// Logs an service event (error or message).
		/// </summary>
		public static void LogEvent(string message, Severity severity)
		{
			// EventLogWriter forwards through this overload; unlike most helpers, it writes no
			// diagnostics trace.
			Instance.AddEvent(new LogEvent(message, severity));
		}

		public static void LogEvent(string message, System.Exception ex, Severity severity)
		{
			// A null exception gives empty details, because RenderExceptionDetails returns an
			// empty string for null.
			Instance.AddEvent(new LogEvent(message, severity, LoggingHelper.RenderExceptionDetails(ex)));
		}

		/// <summary>
		/// Logs a message to the service.
		/// </summary>
		/// <param name="message">The message to log.</param>
		public static void LogInformation(string message)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { message }, "Thread name: " + Thread.CurrentThread.Name);
			Instance.AddEvent(new LogEvent(message, Severity.Information));
		}

		/// <summary>
		/// Logs a warning.
		/// </summary>
		public static void LogWarning(string message)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { message }, "Thread name: " + Thread.CurrentThread.Name);
			Instance.AddEvent(new LogEvent(message, Severity.Warning));
		}

		public static void LogWarning(string message, System.Exception e)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { message, e }, "Thread name: " + Thread.CurrentThread.Name);
			Instance.AddEvent(new LogEvent(message, Severity.Warning, LoggingHelper.RenderExceptionDetails(e)));
		}

		#endregion
	}
}
