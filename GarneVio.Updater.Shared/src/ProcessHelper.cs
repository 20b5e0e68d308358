/*
 * Runs an external program, optionally without a visible window, blocks until it ends and returns
 * its exit code.
 */
using System.Diagnostics;

namespace GarneVio.Updater.Shared
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Runs a program and waits for it; returns its exit code.
        /// </summary>
        public static int StartProcessWaitForExit(string fileName, string arguments, string workingDirectory, bool hidden)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                CreateNoWindow = hidden,
                WindowStyle = hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
            };
            using (Process process = Process.Start(startInfo))
            {
                // Waits with no timeout, so a program that never exits blocks the caller
                // indefinitely.
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
