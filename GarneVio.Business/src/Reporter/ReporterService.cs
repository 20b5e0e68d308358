/*
 * Keeps a single process-wide, in-memory history of report events, capped at MaxEntries, and
 * mirrors it to ReportSettings. The private constructor loads the stored list once, when the
 * static instance is created. AddReport then inserts the event, saves the whole list and raises
 * ReportAddedHandler. Every change to Items happens under a lock on that list, and GetItems hands
 * out a copy so callers can enumerate it without holding the lock.
 */
using System;
using System.Threading;
using System.Linq;
using GarneVio.Business.Backuper;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Entities.Reporting;

namespace GarneVio.Business.Reporter
{
    public class ReporterService
    {
        /// <summary>
        /// The field initializer builds the instance, so the constructor and its Load run once, on
        /// first use of the type.
        /// </summary>
        private static ReporterService instance = new ReporterService();
        private readonly INotifier subject;
        public ISubject Subject
        {
            get { return subject; }
        }

        private const int MaxEntries = 200;
        /// <summary>
        /// Each method here that reads or changes this list locks it first. GetItems returns a
        /// locked copy for enumeration.
        /// </summary>
        public ReportEvents Items = new ReportEvents();

        public static ReporterService Instance
        {
            get { return instance; }
        }
        public event ReportItemAdded ReportAddedHandler;

        #region CTOR
        private ReporterService()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug,new object[0],"Thread name: "+Thread.CurrentThread.Name);

            subject = new Subject(GetType().ToString());
            Load();
        }

        #endregion CTOR

        /// <summary>
        /// Loads all known reports from ReportSettings
        /// </summary>
        public void Load()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug,new object[0],"Thread name: "+Thread.CurrentThread.Name+" - Nb reports before load: "+Items.Count);
            lock (Items)
            {
                try
                {
                    ReportSettings.LoadReports(Items);
                    // Sorting before trimming decides which entries survive: the loop below drops
                    // entries from the end, keeping the first MaxEntries in comparer order.
                    Items.Sort(new ReportEventsComparer(Items));

                    // With 250 loaded entries, i runs from 250 down to 201, removing indices 249
                    // to 200 and leaving exactly 200.
                    for (int i = Items.Count; i > MaxEntries; i--)
                        Items.RemoveAt(i - 1);
                }
                catch (Exception e)
                {
                    EventLogWriter.WriteWarning("Unable to load reports", e, LogAction.Load, LogType.DeffaultFile);
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug,new object[0],"Thread name: "+Thread.CurrentThread.Name,e.ToString(),e.StackTrace);
                    // A failed load leaves an empty history rather than a partly filled one.
                    Items.Clear();
                }
            }
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug,new object[0],"Thread name: "+Thread.CurrentThread.Name+" - Nb reports after load: "+Items.Count);
        }
        
        /// <summary>
        /// Saves all known reports to ReportSettings
        /// </summary>
        public void Save()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug,new object[0],"Thread name: "+Thread.CurrentThread.Name+" - Nb reports before save: "+Items.Count);
            lock (Items)
            {
                ReportSettings.SaveReports(Items);
            }
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug,new object[0],"Thread name: "+Thread.CurrentThread.Name+" - Nb reports after save: "+Items.Count);
        }

        /// <summary>
        /// Raises the ReportAdded event
        /// </summary>
        private void RaiseReportAdded()
        {
            if (ReportAddedHandler != null)
            {
                ReportAddedHandler();
            }
        }


        /// <summary>
        /// Removes the report.
        /// </summary>
        /// <param name="report">The report.</param>
        public void RemoveReport(ReportEvent report)
        {
            lock (Items)
            {
                int i;
                for (i = 0; i < Items.Count; i++)
                {
                    // Matches on EventDate alone and removes only the first hit. The list is not
                    // saved here, so the stored copy keeps the entry until Save runs.
                    if (Items[i].EventDate == report.EventDate)
                    {
                        Items.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <returns></returns>
        public ReportEvents GetItems()
        {

            // Shallow copy: the list is new but holds the same ReportEvent objects.
            ReportEvents items = new ReportEvents();
            lock (Items)
            {
                items.AddRange(Items);
            }
            return items;
        }
        public void AddReport(ReportEvent reportEvent)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug,new object[]{reportEvent},"Thread name: "+Thread.CurrentThread.Name);
            try
            {
                // On the singleton, Instance.Items is the same list as Items, so this locks the
                // same object as the other methods.
                lock (Instance.Items)
                {

                    // At the cap, the last slot is overwritten and the list is re-sorted. Below
                    // the cap, the new event goes to index 0 without sorting.
                    if (Items.Count == MaxEntries)
                    {
                        Items[Instance.Items.Count - 1] = reportEvent;
                        Items.Sort(new ReportEventsComparer(Items));
                    }
                    else
                    {
                        Items.Insert(0, reportEvent);
                    }
                }

                // Save and the event run after the lock is released, and Save takes the lock again
                // itself. Any exception from this block, including one thrown by a handler, is
                // logged as a warning and not rethrown.
                Save();
                RaiseReportAdded();
            }
            catch(Exception e)
            {
                EventLogWriter.WriteWarning("Failed to add report", e, LogAction.Load, LogType.DeffaultFile);
            }
            
        }

        public ReportEvent GetReportByProcessId(long processId)
        {
            lock (Items)
            {
                // Returns the first event with that process id, or null when none matches.
                return Items.Cast<ReportEvent>().FirstOrDefault(report => report.ProcessId == processId);
            }
        }
    }
}
