/*
 * Holds the outcome of a script run: the exit code, captured output and error text, and whether
 * the run was cancelled.
 */
using System;
using System.Runtime;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.IO;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;

namespace GarneVio.Business.Scripts
{
    [Serializable()]
    public class ScriptRunResult
    {
        /// <summary>
        /// ExitCode
        /// </summary>
        public int ExitCode { get; set; }

        public ScriptRunResult(string stdOut, string stdErr, int exitCode, bool isCanceled)
        {
            StandardOutput = stdOut;
            // A non-zero exit with empty stderr copies stdout into StandardError, so the failure
            // carries a message. Exit code 0 keeps stderr as given.
            StandardError = string.IsNullOrEmpty(stdErr) && exitCode != 0 ? stdOut : stdErr;
            ExitCode = exitCode;
            IsCanceled = isCanceled;
        }

        public ScriptRunResult()
        {
            StandardOutput = string.Empty;
            StandardError = string.Empty;
            ExitCode = 0;
        }

        public bool IsCanceled { get; set; }

        public bool IsSuccess
        {
            get
            {
                bool isStdError = !string.IsNullOrEmpty(StandardError);
                // Any stderr text counts as failure even with exit code 0; IsCanceled is not
                // considered.
                return ExitCode == 0 && isStdError == false;
            }
        }
        public string StandardError { get; set; }

        public string StandardOutput { get; set; }
    }
}
