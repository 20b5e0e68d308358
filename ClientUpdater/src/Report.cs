/*
 * Collects the updater's progress messages. Each line is written to the console and also appended
 * to Content. When the format string and the arguments do not match, the formatting overload
 * writes the exception message instead.
 */
using System;
using System.Text;

namespace ClientUpdater
{
    public static class Report
    {
        public static readonly StringBuilder Content = new StringBuilder();

        public static void WriteLine(string format, params object[] args)
        {
            try
            {
                WriteLine(string.Format(format, args));
            }
            catch (Exception ex)
            {
                WriteLine(ex.Message);
            }
        }

        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
            Content.AppendLine(message);
        }
    }
}
