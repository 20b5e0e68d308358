using System;
using System.Diagnostics;

namespace GarneVio.Updater.Shared
{
    public static class LoggingHelper
    {
        private const string Source = "ClientUpdater";

        /// <summary>
        /// Writes the error to the standard error and the event log; never throws.
        /// </summary>
        public static void WriteEventLogError(Exception ex, string message)
        {
            string text = string.IsNullOrEmpty(message) ? ex.ToString() : message + Environment.NewLine + ex;
            Console.Error.WriteLine(text);
            try { EventLog.WriteEntry(Source, text, EventLogEntryType.Error); }
            catch { }
        }
    }
}
