/*
 * Event payload for one action, carrying info text, details, an importance flag and the local time
 * it was created; every property is set once in the constructor and is read-only outside it.
 */
using System;

namespace MAPIPlugin.Wrapper
{
    public class ActionEventArgs : EventArgs
    {
        private void ClassInitialize(string info, string details, bool important)
        {
            // Taken at construction in local time.
            Timestamp = DateTime.Now;
            // Null inputs become empty strings, so handlers can read Info and Details without null
            // checks.
            Info = info ?? string.Empty;
            Details = details ?? string.Empty;
            Important = important;
        }

        public ActionEventArgs(string info, string details) 
            : this(info, details, false)
        { }

        public ActionEventArgs(string info, string details, bool important)
        {
            Important = false;
            ClassInitialize(info, details, important);
        }

        public string Info
        {
            get; private set;
        }

        public string Details
        {
            get; private set;
        }

        public DateTime Timestamp
        {
            get; private set;
        }

        public bool Important
        {
            get; private set;
        }
    }
}
