/*
 * Parses the updater's command line into three settings. Each argument is checked against the
 * switches in turn, case-insensitively, and anything else is ignored.
 */
using System;

namespace ClientUpdater.Common
{
    /// <summary>
    /// ClientUpdater.exe [/startclient] [/app:folder] [/settings:folder]
    /// </summary>
    public sealed class CommandLineArgs
    {
        public CommandLineArgs(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.Equals("/startclient", StringComparison.OrdinalIgnoreCase))
                    StartClient = true;
                else if (arg.StartsWith("/app:", StringComparison.OrdinalIgnoreCase))
                    ApplicationFolder = arg.Substring(5);
                else if (arg.StartsWith("/settings:", StringComparison.OrdinalIgnoreCase))
                    SettingsFolder = arg.Substring(10);
            }
        }

        /// <summary>The client ran before the update: start it again afterwards.</summary>
        public bool StartClient { get; private set; }

        /// <summary>
        /// Null when no /app: argument was given.
        /// </summary>
        public string ApplicationFolder { get; private set; }

        public string SettingsFolder { get; private set; }
    }
}
