/*
 * Stops an installed Windows service by name, waiting up to 30 seconds, and kills a process of the
 * same name if that fails. Main fills the shared static controller, stops the service, then
 * releases it, in that order. Any failure is written to the event log and reported on the console.
 */
using System;
using System.ServiceProcess;
using System.Collections;
using System.Threading;
using System.Diagnostics;

namespace ServiceStopper {
	/// <summary>
	/// Stops the BackupAgent service.
	/// </summary>
	class ServiceStopper {
		/// <summary>The service name.</summary>
		private const string SERVICE_NAME = "OnlineBackupService";
		/// <summary>The service executable.</summary>
		private const string SERVICE_EXECUTABLE = SERVICE_NAME + ".exe";
		/// <summary>The common dll.</summary>
		private const string SERVICE_DLL = "BackupAgent Common.dll";
		/// <summary>
		/// Stays null when the service isn't installed, and StopService and ReleaseService then do
		/// nothing.
		/// </summary>
		private static ServiceController service;

		[STAThread]
		static void Main(string[] args) {
			try {
				GetService();
				StopService();
				ReleaseService();
			} catch (Exception ex) {
				// The inner exception is present when StopService found no process to kill, so its
				// message is added to the entry.
				if (ex.InnerException == null) {
					EventLog.WriteEntry("ServiceStopper", "Error running the configuration.\r\n Error message: " + ex.Message + "\r\n Stack trace: " + ex.StackTrace, EventLogEntryType.Error);
				} else {
					EventLog.WriteEntry("ServiceStopper", "Error running the configuration.\r\nError message: " + ex.Message + "\r\nStack trace: " + ex.StackTrace + "\r\nInner exception message: " + ex.InnerException.Message, EventLogEntryType.Error);
				}
				Console.WriteLine("Problem while stopping " + SERVICE_NAME + ".\r\nPlease check your Windows Event Viewer for a detailed error message.\r\nPress [Enter] to continue.");
				// IndexOf must be greater than zero, so "/visible" only counts after the start of
				// the command line; only then does it wait for Enter.
				if (Environment.CommandLine.IndexOf("/visible") > 0) {
					Console.ReadLine();
				}
			}
		}

		/// <summary>
		/// If the Backup Agent service is installed get it's ServiceController to
		/// allow it to be stopped.
		/// </summary>
		private static void GetService() {
			ServiceController[] services = ServiceController.GetServices();
			foreach (ServiceController serviceController in services) {
				// The exact, case-sensitive name is used, and the first match is kept.
				if (serviceController.ServiceName == SERVICE_NAME) {
					service = serviceController;
					return;
				}
			}
		}

		/// <summary>
		/// Release the service controller.
		/// </summary>
		private static void ReleaseService() {
			if (service != null) {
				service.Close();
				service.Dispose();
				service = null;
			}
		}

		/// <summary>
		/// Stop the Online Backup service if is is running.
		/// </summary>
		private static void StopService() {
			Exception stopError = null;

			if (service != null) {
				Console.WriteLine("Stopping service ...");
				try {
					// An already stopped service skips everything, and a pending stop only waits
					// without sending Stop again.
					if (service.Status != ServiceControllerStatus.Stopped) {
						if (service.Status != ServiceControllerStatus.StopPending) {
							service.Stop();
						}
						// A 30-second timeout throws, which leads to the kill fallback below.
						service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
					}
				} catch (Exception ex) {
					stopError = ex;
				}
				if (stopError != null) {
					Process process = GetProcess();
					if (process != null) {
						process.Kill();
					} else {
						// The original error becomes the inner exception that Main logs.
						throw new InvalidOperationException("Unable to stop " + SERVICE_NAME + ".", stopError);
					}
					// Waits 5 seconds after Kill before reporting the stop.
					Thread.Sleep(5000);
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
				Console.WriteLine("Service stopped.");
			}
		}

		/// <summary>
		/// Get the OnlineBackupService process.
		/// </summary>
		/// <returns>Process if found.</returns>
		private static Process GetProcess() {
			Process[] processes = Process.GetProcesses();
			foreach (Process process in processes) {
				// ProcessName has no ".exe", so the bare service name matches.
				if (process.ProcessName == SERVICE_NAME) {
					return process;
				}
			}
			return null;
		}
	}
}
