/*
 * Runs calls to the backup web service with automatic retries and logs through log4net and the
 * diagnostics service. Each public wrapper either goes through the shared
 * CommunicationService.Service connection or builds a short-lived client from a URL and
 * credentials for every attempt. Most wrappers hand a lambda to one of the two private RetryMethod
 * overloads, which make up to five attempts with a two-second pause between failures and rethrow
 * service faults at once. Methods with out parameters or older signatures repeat the same loop
 * inline, and some of those loops retry every exception type and skip retry logging.
 */
using System;
using System.Threading;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using log4net;
using log4net.Config;

namespace GarneVio.Service.Communication
{
    /// <summary>
    /// Stateless apart from the shared logger, so any thread can call these helpers; each call
    /// blocks its caller for its retries and sleeps.
    /// </summary>
    public static class RetryProcessHelper
    {
        /// <summary>
        /// Counts attempts, not extra retries: with 5, attempts 1 to 4 each fail, increment the
        /// counter and sleep, and the fifth failure makes retryCount reach 5 and rethrows, so a
        /// dead service costs five calls and about 8 seconds of sleep.
        /// </summary>
        private const int MaxRetryCount = 5;

        /// <summary>
        /// Uses the named "MigrationLog" logger, which LogMessage and LogStackTrace write to at
        /// Info level.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("MigrationLog");

        /// <summary>
        /// Loads the log4net setup from the application configuration once, before the first member
        /// of this class is used, so Log has appenders before anything is written.
        /// </summary>
        static RetryProcessHelper()
        {
            XmlConfigurator.Configure();
        }

        /// <summary>
        /// Writes log message
        /// </summary>
        /// <param name="message">Message to write</param>
        public static void LogMessage(string message)
        {
            Log.Info(message);
        }

        /// <summary>
        /// Writes log of stack trace
        /// </summary>
        public static void LogStackTrace()
        {
            // Passing true asks for file names and line numbers in each frame when debug symbols
            // are present.
            var stackTrace = new System.Diagnostics.StackTrace(true);
            LogMessage(stackTrace.ToString());
        }


        /// <summary>
        /// Builds a new installer-credential client for backupServiceUrl on every attempt and
        /// disposes it after, so a broken channel from a failed attempt is never reused;
        /// ServerService.Version relies on this overload.
        /// </summary>
        public static string GetWebserviceVersion(string backupServiceUrl)
        {
            return RetryMethod<string>("GetWebserviceVersion", () =>
                {
                    using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(backupServiceUrl, "Installer", "<installer-password>"))
                    {
                        return client.GetWebserviceVersion();
                    }
                });
        }


        /// <summary>
        /// Same operation, but over the shared CommunicationService connection rather than a
        /// dedicated URL.
        /// </summary>
        public static string GetWebserviceVersion()
        {
            return RetryMethod<string>("GetWebserviceVersion",
                () => CommunicationService.Service.GetWebserviceVersion());
        }

        public static void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, DateTime backupDate)
        {
            // Void calls go through the Action overload of RetryMethod, which has the same retry
            // and fault rules but no result.
            RetryMethod("UpdateRetentionInfo", () => CommunicationService.Service.UpdateRetentionInfo(records, retentionValue, backupDate));
        }

        public static void AddClientLogs(string userName, string computerName, ClientLog[] logs)
        {
            RetryMethod("AddClientLogs", () => CommunicationService.Service.AddClientLogs(userName, computerName, logs));
        }

        public static void CreateFolder(string folderToCreate, string path, string computer)
        {
            RetryMethod("CreateFolder", () => CommunicationService.Service.CreateFolder(folderToCreate, path, computer));
        }

        /// <summary>
        /// Calls the service's SendEMailAdminWithLogs operation on a client built from the caller's
        /// URL and credentials; a new client is created for each attempt.
        /// </summary>
        public static bool SaveStatusReportEMail(string serviceUrl, string userName, string userPassword, int timeoutValue, BackupReportInfo objBackupReport, ClientLanguageType languageType, string[] logMessages, DateTime[] logDates)
        {
            return RetryMethod<bool>("SaveStatusReportEMail", () =>
                {
                    using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(serviceUrl, userName, userPassword))
                    {
                        // The override is scoped by the using block to this one call, so
                        // timeoutValue affects only the email request and not the client's other
                        // calls.
                        using (client.TimeoutOverride(timeoutValue))
                            return client.SendEMailAdminWithLogs(objBackupReport, languageType, userName, logMessages, logDates);
                    }
                });
        }

        public static bool SendStatusReportEMail_Ex(string serviceUrl, string userName, string userPassword, int timeoutValue, BackupReportInfo objBackupReport, ClientLanguageType languageType, string[] logMessages, DateTime[] logDates)
        {
            return RetryMethod<bool>("SendStatusReportEMail_Ex", () =>
                {
                    using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(serviceUrl, userName, userPassword))
                    {
                        using (client.TimeoutOverride(timeoutValue))
                            return client.SendStatusReportEMail_Ex(objBackupReport, languageType, userName, logMessages, logDates);
                    }
                });
        }

        public static ChecksumInfo GetFileChecksumCalculationResult(string sessionKey)
        {
            return RetryMethod<ChecksumInfo>("GetFileChecksumCalculationResult", () => CommunicationService.Service.GetFileChecksumCalculationResult(sessionKey));
        }

        /// <summary>
        /// Written as an inline loop because a lambda cannot assign an out parameter. Unlike
        /// RetryMethod, it catches every exception, including FaultException, so service faults are
        /// retried too.
        /// </summary>
        public static FileMetadata GetFileMetadata(FileInformation fileOnClient, string computer, string clientPath, out long byteSend)
        {
            FileMetadata result = null;

            int retryCount = 0;
            bool done = false;
            // Assigned up front so the out value is defined even before the first attempt. Each
            // call then overwrites it through its own out argument, and callers only see it after
            // a success.
            byteSend = -1;

            while (!done)
            {
                try
                {
                    result = CommunicationService.Service.GetFileMetadata(out byteSend, fileOnClient, computer, clientPath);

                    done = true;
                }
                catch (Exception exception)
                {
                    retryCount++;
                    LogRetryInformation("GetFileMetadata", retryCount, exception);

                    // After the fifth logged failure, the bare throw rethrows the last exception
                    // with its original stack trace.
                    if (retryCount >= MaxRetryCount)
                       throw;

                    // A fixed two-second pause without backoff; it runs only between failed
                    // attempts, never after a success or the final failure.
                    Thread.Sleep(2000);
                }
            }

            return result;
        }

        public static DownloadInfo GetDownloadInfoByGuid(string serviceUri, Guid downloadGuid)
        {
            DownloadInfo result = null;

            int retryCount = 0;
            bool done = false;

            while (!done)
            {
                try
                {
                    // Each attempt gets a new installer-credential client for serviceUri, disposed
                    // when that attempt ends, whether it succeeds or throws.
                    using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(serviceUri, "Installer", "<installer-password>"))
                        result = client.GetDownloadInfoByGuid(downloadGuid);

                    done = true;
                }
                catch (Exception exception)
                {
                    retryCount++;
                    LogRetryInformation("GetDownloadInfoByGuid", retryCount, exception);

                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets GetUserComputersInfo without reconnecting service
        /// </summary>
        public static ComputerInfoEx[] GetUserComputersInfo(string serverUri, string username, string password)
        {
            // Builds a new client from the caller's credentials on each attempt instead of the
            // shared connection, and queries the computers of that same username.
            int retryCount = 0;
            bool done = false;
            ComputerInfoEx[] result = null;

            while (!done)
            {
                try
                {
                    using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(serverUri, username, password))
                        result = client.GetUserComputersInfo(username);

                    done = true;
                }
                catch (Exception)
                {
                    // Failed attempts here are counted but not logged, so only the fifth failure
                    // becomes visible, as the exception that is thrown.
                    retryCount++;
                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }

            return result;
        }

        public static FileMetadata[] GetFolderFilesMetadata(string computer, string clientPath, out long byteSend)
        {
            FileMetadata[] result = null;

            int retryCount = 0;
            bool done = false;
            byteSend = -1;

            while (!done)
            {
                try
                {
                    // The out byte count and the result both come from the same successful call;
                    // earlier failed attempts leave result null.
                    result = CommunicationService.Service.GetFolderFilesMetadata(out byteSend, computer, clientPath);
                    
                    done = true;
                }
                catch (Exception exception)
                {
                    retryCount++;
                    LogRetryInformation("GetFolderFilesMetadata", retryCount, exception);

                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }

            return result;
        }

        public static RemoteMap GetFolderObjectWithByteInformation(out long byteSend, string path, string computer)
        {
            RemoteMap result = null;

            int retryCount = 0;
            bool done = false;
            byteSend = -1;

            while (!done)
            {
                try
                {
                    // Same inline pattern as GetFolderFilesMetadata, with the out parameter first
                    // in this method's signature.
                    result = CommunicationService.Service.GetFolderObjectWithByteInformation(out byteSend, path, computer);

                    done = true;
                }
                catch (Exception exception)
                {
                    retryCount++;
                    LogRetryInformation("GetFolderObjectWithByteInformation", retryCount, exception);

                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }

            return result;
        }

        public static AccountInfo GetAccountInfoEx(string computerName)
       {
           AccountInfo result = null;

            int retryCount = 0;
            bool done = false;

            while (!done)
            {
                try
                {
                    // Uses the shared connection. Every failure is logged through
                    // LogRetryInformation, including service faults, which are retried here rather
                    // than rethrown at once.
                    result = CommunicationService.Service.GetAccountInfoEx(computerName);
                    
                    done = true;
                }
                catch (Exception exception)
                {
                    retryCount++;
                    LogRetryInformation("GetAccountInfoEx", retryCount, exception);

                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }
            
            return result;
        }

       public static UserInfo GetUserInfo()
        {
            int retryCount = 0;
            bool done = false;
            UserInfo result = null;

            while (!done)
            {
                try
                {
                    // Shared-connection variant; it retries all exceptions without logging them.
                    result = CommunicationService.Service.GetUserInfo();

                    done = true;
                }
                catch (Exception)
                {
                    retryCount++;
                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }

            return result;
        }

       public static LicenseInfo GetLicenseInfo()
       {
           int retryCount = 0;
           bool done = false;
           LicenseInfo result = null;

           while (!done)
           {
               try
               {
                   // Like GetUserInfo, this retries silently and treats service faults like any
                   // other failure.
                   result = CommunicationService.Service.GetLicenseInfo();

                   done = true;
               }
               catch (Exception)
               {
                   retryCount++;
                   if (retryCount >= MaxRetryCount)
                       throw;

                   Thread.Sleep(2000);
               }
           }

           return result;
       }

       public static LicenseInfo GetLicenseInfo(string serverUri, string username, string password)
       {
           int retryCount = 0;
           bool done = false;
           LicenseInfo result = null;

           while (!done)
           {
               try
               {
                   // Uses a per-attempt client from explicit credentials, so it works before or
                   // without the shared connection being set up.
                   using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(serverUri, username, password))
                       result = client.GetLicenseInfo();
                   done = true;
               }
               catch (Exception)
               {
                   retryCount++;
                   if (retryCount >= MaxRetryCount)
                       throw;

                   Thread.Sleep(2000);
               }
           }

           return result;
       }

        public static ResellerInfo GetResellerInfo(string resellerName)
        {
            int retryCount = 0;
            bool done = false;
            ResellerInfo result = null;

            while (!done)
            {
                try
                {
                    // Retries up to five times with no logging; a null resellerName is passed to
                    // the service unchanged.
                    result = CommunicationService.Service.GetResellerInfo(resellerName);
                    done = true;
                }
                catch (Exception)
                {
                    retryCount++;
                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }           
            }
            return result;
        }

       public static UserInfo GetUserInfo(string serverUri, string username, string password)
       {
           int retryCount = 0;
           bool done = false;
           UserInfo result = null;

           while (!done)
           {
               try
               {
                   // Uses a per-attempt client built from the caller's credentials; the client is
                   // disposed when each attempt ends.
                   using (var client = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(serverUri, username, password))
                       result = client.GetUserInfo();

                   done = true;
               }
               catch (Exception)
               {
                   retryCount++;
                   if (retryCount >= MaxRetryCount)
                       throw;

                   Thread.Sleep(2000);
               }
           }

           return result;
       }

        public static RemoteMap GetFolderObject(string path, string computer)
        {
            // Goes through RetryMethod, so a FaultException from GetFolderObject reaches the
            // caller on the first attempt.
            return RetryMethod<RemoteMap>("GetFolderObject", () => CommunicationService.Service.GetFolderObject(path, computer));
        }

        public static FileVersion[] GetFileObject(FileInformation fileOnClient, string computerName)
        {
            return RetryMethod<FileVersion[]>("GetFileObject", () => CommunicationService.Service.GetFileObject(fileOnClient, computerName));
        }

        private static void LogRetryInformation(string methodName, int retryCount, Exception exception)
        {
            // Writes a plain text line with the operation name and attempt number, then reports
            // the exception itself as a warning, with the method name as the only context
            // argument.
            DiagnosticsService.Instance.Log(string.Format("Retry {0}. RetryCount: {1}", methodName, retryCount));
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Warning, new object[] { methodName }, exception);
        }

        /// <summary>
        /// Runs method until it returns, returning its result; default(T) is only the starting
        /// value, because a run that never succeeds ends by throwing.
        /// </summary>
        private static T RetryMethod<T>(string methodName, Func<T> method)
        {
            T result = default(T);

            int retryCount = 0;
            bool done = false;
            while (!done)
            {
                try
                {
                    result = method();
                    
                    done = true;
                }
                catch (System.ServiceModel.FaultException)
                {
                    // A FaultException, or any FaultException<T> derived from it, is an error
                    // returned by the service rather than a transport failure, so it is rethrown
                    // without logging or retrying.
                    throw;
                }
                catch (Exception exception)
                {
                    retryCount++;
                    LogRetryInformation(methodName, retryCount, exception);

                    // Every earlier failure has already been logged; the fifth rethrows the
                    // original exception with its stack intact.
                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }

            return result;
        }

        /// <summary>
        /// Action counterpart of RetryMethod&lt;T&gt;, used by void wrappers; it follows the same
        /// five-attempt, two-second and fault rules.
        /// </summary>
        private static void RetryMethod(string methodName, Action method)
        {
            int retryCount = 0;
            bool done = false;
            while (!done)
            {
                try
                {
                    method();

                    done = true;
                }
                catch (System.ServiceModel.FaultException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    retryCount++;
                    LogRetryInformation(methodName, retryCount, exception);

                    if (retryCount >= MaxRetryCount)
                        throw;

                    Thread.Sleep(2000);
                }
            }
        }
    }
}
