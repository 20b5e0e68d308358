/*
 * Manages the client's connection to the GarneVio web service: sign-in checks, computer
 * registration, password changes, server version checks and a rough bandwidth measurement.
 * Connection settings and credentials live in static properties shared by all threads, set by
 * InitCommunicationService. Each thread lazily gets its own long-lived client through the Service
 * property. A global credentials version counter, bumped whenever credentials change, tells every
 * thread to rebuild its client on its next access. The Try* methods instead build a temporary
 * client from the credentials they are given and dispose it before returning.
 */
using System;
using System.Net;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.KnownObjects.Framework;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

using System.ServiceModel;
using System.Text;
using System.Threading;

using Application = System.Windows.Forms.Application;
using GarneVio.GarneVioWebService.ExceptionHelpers;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Client.Shared.Text;

namespace GarneVio.Service.Communication
{
    /// <summary>
    /// The instance methods act on the shared settings or use temporary clients, while the static
    /// Service property and the static helpers work with the calling thread's cached client.
    /// </summary>
    public class CommunicationService : Singleton<CommunicationService>
    {
        /// <summary>
        /// Put in diagnostics argument lists in place of real passwords, so the passwords passed in
        /// here are not handed to the diagnostics service.
        /// </summary>
        private const string HiddenPassword = "******";

        /// <summary>
        /// Runs once, when the singleton instance is first created, and does a forced refresh. Any
        /// exception is only reported, so connection problems never stop the instance from being
        /// created.
        /// </summary>
        private CommunicationService()
        {
            try
            {
                RefreshService(true);
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo, new object[] { ServerUrl },
                                                                  "Thread name: " +
                                                                    Thread.CurrentThread.Name,
                                                                  ex.ToString(),
                                                                  ex.StackTrace);
            }
        }

        /// <summary>
        /// Disposes the field directly instead of going through Service, which could first build a
        /// fresh client only to discard it. The field is not cleared, so the next Service access
        /// decides from the client's state and credentials stamp whether to rebuild it.
        /// </summary>
        public void RestartService()
        {
            // The empty argument list and empty message only record that the method was entered.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo, new object[0], string.Empty);

            try
            {
                if (service != null)
                {
                    service.Dispose();
                }

                RefreshService(true);
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo, new object[0], string.Empty,
                                                                  ex.ToString(),
                                                                  ex.StackTrace);
            }
        }


        public void SetNewPassword(string newPassword)
        {
            // Bumping the counter after storing the password makes the client of every thread
            // stale. Each thread rebuilds its client lazily on its next Service access, not at
            // once.
            UserPassword = newPassword;
            Interlocked.Increment(ref credentialsVersion);
        }

        /// <summary>
        /// Returns false and disposes nothing when no user name is stored, or when the server
        /// version is known and below 4.0, for example 3.10.4.1. Otherwise it returns true, and
        /// with force set it disposes the calling thread's client.
        /// </summary>
        public bool RefreshService(bool force)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                              new object[] { force },
                                                              string.Empty);

            if (string.IsNullOrEmpty(UserName))
            {
                return false;
            }

            // A null version means the server version is not known yet, and that does not block
            // the refresh.
            if (ServerService.Instance.Version != null && ServerService.Instance.Version < new Version(4, 0))
            {
                return false;
            }

            if (force)
            {
                // Goes through the Service getter, so a missing or stale client for this thread is
                // created first and then disposed.
                Service.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Replaces the shared credentials, bumps the version so every thread goes stale, then
        /// restarts this thread's client. Always returns true, even when the restart reports an
        /// exception.
        /// </summary>
        public bool RefreshService(string userName, string userPassword)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                              new object[] { userName, HiddenPassword },
                                                              string.Empty);


            UserName = userName;
            UserPassword = userPassword;
            Interlocked.Increment(ref credentialsVersion);
            
            this.RestartService();

            return true;
        }

        /// <summary>
        /// Try to sign in using a temporary service object
        /// </summary>
        public bool TrySignIn(string userName, string password, out Exception exception)
        {
            return TrySignIn(userName, password,true, out exception);
        }

        public bool TrySignIn(string userName, string password, bool logFail, out Exception outException)
        {
            return TrySignIn(userName, password, logFail, out outException, DiagnosticsService.Instance);
        }

        /// <summary>
        /// Builds a throwaway client for the given credentials against the shared ServerUrl, so the
        /// shared credentials and the cached clients stay untouched. The result is whatever
        /// CheckServer returns for this product version. Any exception becomes false, with the
        /// exception passed back through outException. The diagnostics service is a parameter so
        /// callers can supply their own.
        /// </summary>
        public bool TrySignIn(string userName, string password, bool logFail, out Exception outException, DiagnosticsService diagnosticsService)
        {
            outException = null;
        
            using (var service = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(ServerUrl, userName, password))
            {
                try
                {
                    return service.CheckServer(Application.ProductVersion);
                }
                catch (Exception exception)
                {
                    diagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                            new object[] { userName, HiddenPassword, logFail, "out Exception exception" },
                                                            string.Empty,
                                                            exception.ToString(),
                                                            exception.StackTrace);
                    // Logs the endpoint URL of the temporary client so the failing server address
                    // can be seen next to the exception.
                    diagnosticsService.Log(DiagnosticLevel.DebugInfo, "Service - " + service.Url);

                    outException = exception;
                    // TryChangePassword passes false here, so its probing sign-ins do not write
                    // error entries to the event log.
                    if (logFail)
                    {
                        EventLogWriter.WriteError(ResourceStrings.GetString("SIGN_IN_FAILED"),
                            exception, LogAction.None, LogType.ClientToServerMethodCall);
                    }
                    
                    return false;
                }
            }
        }


        /// <summary>
        /// Try to add computer using a temporary service object
        /// </summary>
        public bool TryRegisterComputer(string userName, string password, string computer, ref string error)
        {
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                              new object[] { userName, HiddenPassword, computer, "ref out error" },
                                                              string.Empty);

                // The temporary client is disposed in the finally block on every path, including
                // success.
                IGarneVioServiceClient service = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(ServerUrl, userName, password);
                try
                {
                    int addComputer = service.AddComputer(computer);

                    // Only 0 counts as failure. Any other value, negative ones included, returns
                    // true and leaves error unchanged.
                    switch (addComputer)
                    {
                        case 0:
                            error = MessageFormat.DoFormat(ResourceStrings.GetString("ADD_COMPUTER_FAILED"), computer);
                            return false;
                        default:
                            return true;
                    }
                }
                catch (Exception exception)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                              new object[] { userName, HiddenPassword, computer, "ref out error" },
                                                              string.Empty,
                                                              exception.ToString(),
                                                              exception.StackTrace);

                    // A thrown exception produces the same user-facing message as a 0 result. The
                    // exception details go to diagnostics only.
                    error = MessageFormat.DoFormat(ResourceStrings.GetString("ADD_COMPUTER_FAILED"), computer);
                    return false;
                }
                finally
                {
                    if (service != null)
                    {
                        service.Dispose();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Checks the current password with a sign-in, changes it, then confirms the new password
        /// with a second sign-in. The shared credentials are not updated here; SetNewPassword does
        /// that.
        /// </summary>
        public ChangePasswordResult TryChangePassword(string userName, string password, string newPassword)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                              new object[] { userName, HiddenPassword, HiddenPassword },
                                                              string.Empty);

            // Stays Failed when the change call returns anything other than 1.
            ChangePasswordResult result = ChangePasswordResult.Failed;

            // This client carries the current password and is the one that performs the change
            // after the sign-in check succeeds.
            IGarneVioServiceClient service = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(ServerUrl, userName, password);

            try
            {
                Exception exception = null;
                if (!TrySignIn(userName, password, false, out exception))
                {
                    // Timeouts, unreachable endpoints and web errors point to connection trouble,
                    // so they give Failed. Any other sign-in failure is taken to be a rejected
                    // current password.
                    result = exception is TimeoutException || exception is EndpointNotFoundException || exception is WebException
                                 ? ChangePasswordResult.Failed
                                 : ChangePasswordResult.WrongCurrentPassword;
                }
                else
                {

                    try
                    {
                        int changePassword = service.ChangePassword(password, newPassword);
                        if (changePassword == 1)
                        {
                            bool signInWithNewPassword =
                                TrySignIn(userName, newPassword, false, out exception);
                            // The password changed on the server either way. ChangedButNotLoggedIn
                            // tells the caller that the new password could not be confirmed by
                            // signing in.
                            result = signInWithNewPassword ? ChangePasswordResult.Success : ChangePasswordResult.ChangedButNotLoggedIn;
                        }
                    }
                    catch (Exception ex)
                    {
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                              new object[] { userName, HiddenPassword, HiddenPassword },
                                                              string.Empty,
                                                              ex.ToString(),
                                                              ex.StackTrace);
                        // The exception reaches the caller, and the finally block still disposes
                        // the client.
                        throw;
                    }
                }
            }
            finally
            {
                if (service != null)
                {
                    service.Dispose();
                }
                
            }
            return result;
        }

        private string GetProxyUri(WebProxy proxy)
        {
            string proxyUri = null;
            // Returns null when the proxy has no address.
            if (proxy.Address != null)
            {
                proxyUri = proxy.Address.AbsoluteUri;
            }
            return proxyUri;
        }

        /// <summary>
        /// Thread-static, so each thread holds its own client and never shares it with another
        /// thread.
        /// </summary>
        [ThreadStatic] private static IGarneVioServiceClient service;
        /// <summary>
        /// Records the credentials version this thread's client was built with. It is compared with
        /// the global counter to detect stale credentials.
        /// </summary>
        [ThreadStatic] private static int serviceCredentialsVersion;
        /// <summary>
        /// Global counter, changed only with Interlocked and read with VolatileRead, so every
        /// thread sees a bump.
        /// </summary>
        private static int credentialsVersion;
        public static IGarneVioServiceClient Service
        {
            get
            {
                if (service == null)
                {
                    CreateService();
                }
                else
                {
                    // The client is rebuilt when faulted, closed, or stale. For example, if this
                    // thread's client was stamped 2 and a password change raised the counter to 3,
                    // the next access rebuilds it.
                    if (service.State == CommunicationState.Faulted || service.State == CommunicationState.Closed ||
                        serviceCredentialsVersion != Thread.VolatileRead(ref credentialsVersion))
                    {
                        try
                        {
                            
                                    service.Dispose();
                        }
                        catch (Exception exception)
                        {
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo,
                                                                              new object[] { ServerUrl },
                                                                              "Thread name: " +
                                                                              Thread.CurrentThread.Name,
                                                                              exception.ToString(),
                                                                              exception.StackTrace);
                        }
                        finally
                        {
                            // Placed in finally so a replacement client is created even if
                            // disposing the old one throws.
                            CreateService();
                        }
                    }
                }
                return service;
            }
        }

        /// <summary>
        /// Creates this thread's client with the current settings and stamps it with the current credentials version.
        /// </summary>
        private static void CreateService()
        {
            service = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(ServerUrl, UserName, UserPassword);
            // Response tracking is set up on every new client with the shared logs folder and
            // flag.
            service.InitResponseTracking(LogsFolder, TrackResponses);
            // The stamp is read after the client is created, so later comparisons in the Service
            // getter use the version current at creation time.
            serviceCredentialsVersion = Thread.VolatileRead(ref credentialsVersion);
        }

        /// <summary>
        /// These static properties are shared by all threads, unlike the thread-static client built
        /// from them.
        /// </summary>
        private static string UserName { get; set; }
        private static string UserPassword { get; set; }
        private static string ServerUrl { get; set; }
        private static string LogsFolder { get; set; }
        private static bool TrackResponses { get; set; }
        private static int Timeout { get; set; }


        /// <summary>
        /// Assigns every setting and bumps the version before touching Instance. If this is the
        /// first access, the singleton constructor's own refresh then already sees the new user
        /// name and URL.
        /// </summary>
        public static void InitCommunicationService(string userName, string password, int timeout, string url,
                                                    string logsFolder, bool trackResponses)
        {
            UserName = userName;
            UserPassword = password;
            Timeout = timeout;
            LogsFolder = logsFolder;
            TrackResponses = trackResponses;
            ServerUrl = url;
            Interlocked.Increment(ref credentialsVersion);
            // The server service gets the same URL and timeout, and its Version drives the checks
            // in RefreshService and in the version helpers.
            ServerService.InitServerService(url, timeout);

            CommunicationService.Instance.RestartService();
            // RestartService already ends with a forced refresh, so this is a second forced
            // refresh on the calling thread.
            CommunicationService.Instance.RefreshService(true);
        }

        /// <summary>
        /// Expects at least four components, as major, minor, build, revision. Returns true only
        /// when the server version is strictly greater. If the server version is null, the
        /// comparison yields false.
        /// </summary>
        public static bool IsServerAbove(int[] serverVersionToCheck)
        {
            var serverVersion = new Version(serverVersionToCheck[0], serverVersionToCheck[1], serverVersionToCheck[2],
                                            serverVersionToCheck[3]);

            
            return serverVersion < ServerService.Instance.Version;
        }

        public static bool IsServerAboveOrEqual(int[] serverVersionToCheck)
        {
            var serverVersion = new Version(serverVersionToCheck[0], serverVersionToCheck[1], serverVersionToCheck[2],
                                            serverVersionToCheck[3]);

            // Inclusive comparison. For example, {3, 10, 4, 1} against a server at 4.0 gives true,
            // because the major component decides first. A null server version yields false.
            return ServerService.Instance.Version >= serverVersion;
        }


        /// <summary>
        /// Averages ten round trips and returns bytes per millisecond. Each round sends a
        /// 30000-byte payload. The byte count is the value GetRequestSize returns plus the length
        /// of its response.
        /// </summary>
        public static float GetBandwidth()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo, new object[0], string.Empty);


            float dataRate = 0;
            for (int i = 0; i < 10; i++)
            {
                // The timing brackets only the GetRequestSize call. The GetResponseLength lookup
                // happens after the second timestamp and adds bytes but no time.
                long startTicks = System.Diagnostics.Stopwatch.GetTimestamp();
                long bytes = Service.GetRequestSize(new byte[30000]);
                long ticks = System.Diagnostics.Stopwatch.GetTimestamp();
                bytes += Service.GetResponseLength("GetRequestSize");
                // Stopwatch ticks are turned into milliseconds. For example, 30100 bytes over 50
                // ms adds 602 to the running sum, which the return divides by 10.
                dataRate += (float)bytes / ((ticks - startTicks) * 1000f / System.Diagnostics.Stopwatch.Frequency);
            }
            
            
            return dataRate/10;
        }

        public static string GetServerFileLocation()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo, new object[0], string.Empty);

            // Uses the calling thread's cached client and the shared user name.
            return Service.GetServerFileLocation(UserName);
        }

        public static string GetServerFileLocationTemp()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DebugInfo, new object[0], string.Empty);

            // Makes the same call as GetServerFileLocation, with the same user name.
            return Service.GetServerFileLocation(UserName);
        }
    }
}
