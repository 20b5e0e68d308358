/*
 * Wraps one trace message for event handlers, stamping it with local time when constructed and
 * building a formatted log line from its fields.
 */
#region Using Directives

using System;

using MAPIPlugin.Helpers;

#endregion

namespace MAPIPlugin.Wrapper
{
    public class TraceEventArgs : EventArgs
    {
        private void ClassInitialize(string text, string function)
        {
            Timestamp = DateTime.Now;

            Text = text;

            Function = function;
        }

        /// <summary>
        /// Leaves Function null, which string.Format prints as an empty function column in Line.
        /// </summary>
        public TraceEventArgs(string text) : this(text, null)
        { }

        public TraceEventArgs(string text, string function)
        {
            Text = "";

            Function = "";

            ClassInitialize(text, function);
        }

        public string Line
        {
            // Reads the clock again on every access, so the printed time can differ from
            // Timestamp.
            get { return string.Format("{0} | {1}\t\t{2}", Global.GetFormattedDateTime(), Function, Text); }
        }

        public string Function { get; private set; }

        public string Text { get; private set; }

        public DateTime Timestamp { get; private set; }
    }
}
