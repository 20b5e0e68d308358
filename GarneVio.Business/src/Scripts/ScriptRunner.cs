using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Diagnostics;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Business.Scripts
{
    /// <summary>
    /// ScripRunner uses for executing batch files and wait for process exist.
    /// For interrupting process .NET uses Process.Kill() method with bInheritHandles = true. 
    /// Process with bInheritHandles = true does not terminate child external commands. 
    /// As result Cancel method interrupts cmd.exe console window but waits for child process terminiates, but it is not. 
    /// And the method kill bat file until that moment.
    /// </summary>
    public class ScriptRunner
    {
        private static bool isCanceled;
        private static Process running = null;
        private static readonly object runningLock = new object();

        /// <summary>
        /// Interrupts execution of bat script
        /// </summary>
        public static void CancelRunningProcess()
        {
            lock (runningLock)
            {
                if (running != null && !running.HasExited)
                {
                    isCanceled = true;
                    KillProcessTree(running);
                }
            }
        }

        /// <summary>
        /// Excutes batch file and wait for it complete
        /// </summary>
        /// <param name="script">script with arguments</param>
        /// <returns></returns>
        public static ScriptRunResult RunScript(string script)
        {
            try
            {
                isCanceled = false;
                string arguments = string.Format("/c \"{0}\"", script);
                running = new Process();
                var info = new ProcessStartInfo
                               {
                                   FileName = @"cmd",
                                   Arguments = arguments,
                                   UseShellExecute = false,
                                   CreateNoWindow = true,
                                   RedirectStandardInput = true,
                                   RedirectStandardOutput = true,
                                   RedirectStandardError = true
                               };
                running.StartInfo = info;
                var errorBuilder = new StringBuilder();
                running.ErrorDataReceived += (sender, args) =>
                                                 {
                                                     if (args.Data != null)
                                                     {
                                                         errorBuilder.AppendLine(args.Data);
                                                     }
                                                 };
                running.Start();
                running.StandardInput.Close();
                running.BeginErrorReadLine();
                var output = running.StandardOutput.ReadToEnd();
                running.WaitForExit();

                var error = errorBuilder.ToString();
                var exitCode = running.ExitCode;
                Console.WriteLine("Error: {0} Out : {1}", error, output);
                return new ScriptRunResult(output, error, running.ExitCode, isCanceled);

            }
            catch (Exception ex)
            {
                isCanceled = true;
                return new ScriptRunResult(string.Empty, ex.Message, -1, isCanceled);
            }
            finally
            {
                lock (runningLock)
                {
                    if (running != null)
                    {
                        running.Dispose();
                        running = null;
                    }
                }
            }
        }

        /// <summary>
        /// kills a process and all of its children
        /// </summary>
        /// <param name="proc">the process to kill</param>
        private static void KillProcessTree(Process proc)
        {
            try
            {
                TerminateProcessTree(proc.Handle, (uint)proc.Id, 0);
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { proc}, e);
            }
            catch
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { proc}, "Exception in TerminateProcessTree");
            }
        }

        /// <summary>
        /// recursively kills process and all of its children
        /// </summary>
        /// <param name="hProcess">the SafeHandle of the process to kill</param>
        /// <param name="processId">the PID of the process</param>
        /// <param name="exitCode">the exitCode to assign to the process being killed</param>
        private static void TerminateProcessTree(IntPtr hProcess, uint processId, int exitCode)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                PROCESS_BASIC_INFORMATION pbi = new PROCESS_BASIC_INFORMATION();
                try
                {
                    uint bytesWritten;
                    int val = NtQueryInformationProcess(p.Handle, 0, ref pbi, (uint)Marshal.SizeOf(pbi), out bytesWritten);
                    if (pbi.InheritedFromUniqueProcessId.ToInt64() == processId)
                    {
                        TerminateProcessTree(p.Handle, (uint)pbi.UniqueProcessId.ToInt64(), exitCode);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    p.Dispose();
                }
            }
            Win32Native.TerminateProcess((uint) (int)hProcess, exitCode);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PROCESS_BASIC_INFORMATION
        {
            public int ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public int BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll", CharSet = CharSet.Unicode)]
        private static extern int NtQueryInformationProcess(IntPtr hProcess, int processInformationClass, ref PROCESS_BASIC_INFORMATION processBasicInformation, uint processInformationLength, out uint returnLength);
    }
}
