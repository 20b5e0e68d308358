/*
 * Describes a log store that adds, removes and clears events, queries those at or after a date,
 * loads and saves them, and caps the entry count.
 */
using System;
using System.Collections.Generic;
using GarneVio.KnownObjects;

namespace GarneVio.Logging
{
    public interface ILoggerService
	{
		void AddEvent(LogEvent logEvent);

		void Clear();

		List<LogShortInfo> FillLogMessagesAndDatesFromDate(DateTime date);

		void FillLogMessagesAndDatesFromDate(DateTime startDate, ref string[] backupLogMessages, ref DateTime[] backupLogDates);

		LogEvents GetItems();

		int GetMaxEntries();

		void Load();

		void RemoveLog(LogEvent log);

		void Save();

		void SetMaxEntries(int newValue);
	}
}
