/*
 * Runs the backup service under the service control manager, or as a console program when the
 * first argument is "console". OnStart opens the WCF host and starts a heartbeat thread and a
 * loading thread. The loader reads settings, initialises communication, e-mail and event
 * forwarding, then launches the scheduler thread, which ticks SchedulerService while no backup
 * runs and plugins are ready. The heartbeat restarts that thread if it has ended. After tasks
 * load, a timer attempts a migration to a BaasClient every 30 minutes, guarded by an interlocked
 * flag. OnStop sets the shared StopEvent, which ends both loops.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Common;
using GarneVio.Business.ExceptionHandling;
using GarneVio.Business.Reporter;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.Generic;
using GarneVio.Client.Shared.Helpers;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.RemoteServices;
using GarneVio.Resources;
using GarneVio.Service.Business;
using GarneVio.Service.Business.BaasConversion;
using GarneVio.Service.Business.BaasConversion.Exceptions;
using GarneVio.Service.Business.BaasConversion.JsonObjects;
using GarneVio.Service.Communication;
using GarneVio.Service.ManagementFramework.Notifications;
using GarneVio.Service.ManagementFramework.Notifications.Messages;
using GarneVio.Service.ManagementService;
using System.Net;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;

namespace GarneVio.Service
{
    /// <summary>
    /// The OnlineBackupService
    /// </summary>
    public partial class GarneVioClientService : ServiceBase, IObserver
    {
        #region Constants 

        /// <summary>
        /// ChangeOnlineBackupServiceMode writes this to the event log as a warning when it switches
        /// the start mode to Manual.
        /// </summary>
        private const string ChangedToManualMessage =
                "OnlineBackupService mode has been changed to manual. Perhaps your credentials are expired, please contact your Administrator";

        /// <summary>
        /// ChangeOnlineBackupServiceMode writes this to the event log as a warning when it switches
        /// the start mode back to Automatic.
        /// </summary>
        private const string ChangedToAutomaticMessage =
                    "OnlineBackupService mode has been changed to automatic and it works in a usual way";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GarneVioClientService"/> class.
        /// </summary>
        public GarneVioClientService()
        {
            // Names the constructing thread so that trace output can tell it apart from the named
            // worker threads created by RunThread.
            Thread.CurrentThread.Name = "GarneVioClientService";

            Tracing.Instance.TraceMessage(Thread.CurrentThread.Name);

            // Registers this instance as an observer of the backup and reporter subjects and
            // attaches the progress and scheduler handlers. Dispose detaches the observer
            // registrations and the ProgressUpdate and TasksSaved handlers.
            InitializeComponent();

            //Changing current folder path for service
            var module = Assembly.GetExecutingAssembly().GetModules()[0];

            // A Windows service starts with the system folder as its working directory. Switching
            // to the folder that holds this assembly makes relative file paths resolve next to the
            // executable.
            Directory.SetCurrentDirectory(
                Directory.GetParent(module.FullyQualifiedName).FullName);
        }

        /// <summary>
        /// Holds the migration timer created in InstanceOnTasksLoaded. Keeping a reference prevents
        /// the System.Threading.Timer from being garbage-collected while it is still meant to fire.
        /// </summary>
        private System.Threading.Timer Timer { get; set; }

        #endregion

        #region Create instance and main service entry point

        /// <summary>
        /// Entry point for both hosting modes. The static service field set here is the instance
        /// that ChangeOnlineBackupServiceMode later stops.
        /// </summary>
        private static void Main(string[] args)
        {
            ExceptionHandler.DefaultExceptionHandler = HandlerForUnhandledException;

            service = new GarneVioClientService();

            // can we run this in console?
            if (args.Length > 0 && args[0] == "console")
            {
                // In console mode, OnStart and OnStop are called directly with the same args.
                // OnStartImpl therefore also sees "console" and logs that it runs as a console
                // app.
                service.OnStart(args);
                Console.WriteLine("Press any key to exit");
                Console.Read();
                service.OnStop();
            }
            else
            {
                // ServiceBase.Run hands control to the service control manager, which then calls
                // OnStart and OnStop.
                ServiceBase.Run(service);
            }
        }

        /// <summary>
        /// Handlers for unhandled exceptions.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        private static void HandlerForUnhandledException(Exception exception, string message, params object[] args)
        {
            // Installed as the default handler in Main. It records the exception in diagnostics at
            // fatal level and in the Windows event log, but it neither rethrows nor ends the
            // process.
            var diagServ = DiagnosticsService.Instance;
            diagServ.Log(DiagnosticLevel.Fatal, "SERVICE UNHANDLED EXCEPTION - " + message);
            diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], exception);

            EventLogWriter.WriteError(exception);
        }

        #endregion

        #region Code working with service settings(just reading settings at start)

        /// <summary>
        /// Runs on the loading thread before anything else in OnStartImpl. A missing settings file
        /// ends the process through FailFast. When default settings are in use, the method returns
        /// early and skips tracing, communication, e-mail, event forwarding and the updater.
        /// </summary>
        private static void InitializeService()
        {
            // Fixes the resource language before any message is looked up, including the FailFast
            // text below.
            ResourceStrings.Language = "EN";

            try
            {
                // The file is checked under the client application-data folder. A
                // SettingsNotFoundException thrown by Load below takes the same exit.
                if (!File.Exists(Path.Combine(Win32Helper.GetClientApplicationData(), "ServiceSettings.xml")))
                {
                    EventLogWriter.WriteMessage("SETTINGS_PATH_NOT_FOUND");
                    // FailFast terminates the process at once, without running finally blocks or
                    // OnStop, so the return after it is not reached.
                    Environment.FailFast(ResourceStrings.GetString("SETTINGS_PATH_NOT_FOUND"));
                    return;
                }

                ServiceSettingsEngine.Instance.SettingsLocation =
                        () => Win32Helper.GetClientApplicationData;
                ServiceSettingsEngine.Instance.Load();

                // EventLogWriter is configured with the LogReports setting only after settings
                // have loaded.
                EventLogWriter.InitEventLogWriter(ServiceSettingsEngine.Instance.Settings.LogReports);
            }
            catch (SettingsNotFoundException)
            {
                EventLogWriter.WriteMessage("SETTINGS_PATH_NOT_FOUND");
                Environment.FailFast(ResourceStrings.GetString("SETTINGS_PATH_NOT_FOUND"));
                return;
            }

            if (ServiceSettingsEngine.Instance.Settings.UseDefaultSettings)
            {
                EventLogWriter.WriteMessage("SERVICE_SETTINGS_FILE_NOT_FOUND");
                return;
            }

            //start the service with active settings
            if (ServiceSettingsEngine.Instance.Settings.UseTracing)
                Tracing.Instance.Start(TraceModes.OneFile);

            // Communication and e-mail are initialised from the account, timeout and web-reference
            // values just loaded. This happens before InitSubscribes attaches handlers to the
            // e-mail service's events.
            InitCommunicationService();

            InitEMailService();

            InitSubscribes();

            // The updater starts after InitSubscribes has attached its three event handlers, so
            // its notifications can be forwarded to the client.
            SoftwareUpdater.Instance.Start();
        }

        /// <summary>
        /// Called from the constructor. The observer registrations feed Update, ProgressUpdate
        /// feeds the account refresh, and TasksLoaded starts the migration timer.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "OnlineBackupService";

            BackupService.Instance.Subject.Attach(this);
            BackupService.Instance.ProgressUpdate += BackupServiceOnProgressUpdate;

            ReporterService.Instance.Subject.Attach(this);
            SchedulerService.Instance.TasksLoaded += InstanceOnTasksLoaded;
            SchedulerService.Instance.TasksSaved += OnSchedulerTasksSaved;
        }

      
        /// <summary>
        /// Each tasks-loaded event assigns a new timer with a due time of 0. The first migration
        /// attempt therefore runs at once on a thread-pool thread, then again at every period.
        /// </summary>
        private void InstanceOnTasksLoaded(object sender, EventArgs eventArgs)
        {
            RetryProcessHelper.LogMessage("Tasks are loaded");
            // 30 minutes × 60,000 ms gives a period of 1,800,000 ms, well within int range.
            var period = (int)TimeSpan.FromMinutes(30).TotalMilliseconds;
            Timer = new Timer(UpdateClientToBaasThreaded, null, 0, period);
        }

        private void UpdateClientToBaasThreaded(object state)
        {
            // CompareExchange sets migrationRunning from 0 to 1 and returns the old value. A
            // non-zero result means another tick is still migrating, so this tick returns without
            // doing anything. The finally block below puts the flag back to 0.
            if (Interlocked.CompareExchange(ref migrationRunning, 1, 0) != 0)
            {
                return;
            }
            // Clearing both first means the catch and finally blocks see only the client and log
            // created in this run.
            BaasClient = null;
            AlnotroLogging.Instance.Log = null;
            try
            {
                RetryProcessHelper.LogMessage("Try to upgrade");
                RetryProcessHelper.LogMessage("Version: " + Assembly.GetExecutingAssembly().GetName().Version);

                //1. Get boris reference
                var borisReference = ServiceSettingsEngine.Instance.Settings.BorisReference;
                //2. Getting web service credentials
                var login = ServiceSettingsEngine.Instance.Settings.Account.UserName;
                var password = ServiceSettingsEngine.Instance.Settings.Account.Password;
                var secretKey = ServiceSettingsEngine.Instance.Settings.Account.SecretKey;

                //3. Get user id and computer id
                var webServiceUrl = ServiceSettingsEngine.Instance.Settings.WebReference;

                // The user and computer lists are fetched from the web service with the account
                // name and the stored password.
                var userInfo = RetryProcessHelper.GetUserInfo(webServiceUrl, ServiceSettingsEngine.Instance.Settings.Account.UserName, password);

                AlnotroLogging.Instance.LogInfo("BA Server = " + webServiceUrl);

                var userComputerInfo = RetryProcessHelper.GetUserComputersInfo(webServiceUrl, ServiceSettingsEngine.Instance.Settings.Account.UserName, password).ToList();

                // First throws InvalidOperationException when no computer of this account matches
                // the machine name, compared case-insensitively. The general catch logs it, and
                // since BaasClient is still null, no server status is set.
                var computerInfoEx = userComputerInfo.First(computer => computer.Name.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));

                // This runs before the registry check below. If this machine is marked as migrated
                // locally but the server reports Imported again, the flag is cleared and the
                // migration runs in this same tick.
                ResetLocalMigrationStatusIfUserImported(borisReference, userInfo, computerInfoEx, login, password, secretKey);

                // The registry flag is the local record of a finished migration. When it is set,
                // this tick only logs.
                if (!RegistryHelper.IsUserMigrated())
                {
                    //3. Create baasclient
                    BaasClient = GetBaasClient(borisReference, userInfo, computerInfoEx, ref login, ref password, secretKey);

                    RetryProcessHelper.LogMessage("Getting computer migration status");
                    // Only a computer whose server status is Imported is migrated. Any other
                    // status ends the run through StatusNotImportedException, which is logged but
                    // does not mark the status Failed.
                    var migrationInfo = BaasClient.GetComputerMigrationStatus();
                    RetryProcessHelper.LogMessage(migrationInfo.Name);
                    RetryProcessHelper.LogMessage(migrationInfo.MigrationStatus.ToString(CultureInfo.InvariantCulture));

                    //Stop if status is not initial
                    if (migrationInfo.MigrationStatus != (int)MigrationStatus.Imported)
                    {
                        // The collected log is discarded before the throw, so this run's log text
                        // is not kept.
                        AlnotroLogging.Instance.Log = null;
                        RetryProcessHelper.LogMessage("Cleaning alnotro logs");
                        throw new StatusNotImportedException(string.Format("Migration status {0} computer {1} ", (MigrationStatus)migrationInfo.MigrationStatus, migrationInfo.Name));
                    }

                    // FinalizeMigration looks for the Migrating status when the service stops
                    // mid-run, and marks such a run Failed.
                    BaasClient.SetMigrationStatus(MigrationStatus.Migrating);

                    
                    RetryProcessHelper.LogMessage("Validate user has TCP ports open");
                    AlnotroLogging.Instance.LogInfo("Validate ports");
                    // Throws ApplicationException on the first unreachable endpoint, so nothing is
                    // installed unless every listed port accepts a connection.
                    ValidateTcpPortsOpen(BaasClient);

                    //4. Install new client
                    RetryProcessHelper.LogMessage("ZenbevelInstaller.Install");
                    AlnotroLogging.Instance.LogInfo("Installing client");
                    // Login and password were passed by ref to GetBaasClient. The installer
                    // therefore gets the normalised login, or the user's first e-mail when the
                    // server required one.
                    ZenbevelInstaller.Install(borisReference, login, password);

                    //5. Convert tasks
                    AlnotroLogging.Instance.LogInfo("Convert tasks");
                    RetryProcessHelper.LogMessage("ZenbevelTaskConversion.TryConvertTasks");

                    // GetHostEntry with an empty string resolves the local host and yields its DNS
                    // host name. This name can be fully qualified, unlike Environment.MachineName,
                    // which was used above to pick the computer.
                    var currentMachineName = Dns.GetHostEntry(string.Empty).HostName;
                    ZenbevelTaskConversion.CheckIfDatumExists(BaasClient, currentMachineName);
                    ZenbevelTaskConversion.ConvertTasks(BaasClient, secretKey, currentMachineName);

                    RetryProcessHelper.LogMessage("End migration");
                    // The e-mail is sent before the local flag and the server status are set. A
                    // missing reseller makes it throw, and the run then ends as Failed with
                    // neither of them set.
                    SendSuccessfullMigrationConfirmationEmail(userInfo, login);

                    // The local flag is set first, then the server status Migrated. The next timer
                    // tick sees the flag and only logs.
                    RegistryHelper.SetUserMigrated(true);
                    BaasClient.SetMigrationStatus(MigrationStatus.Migrated);

                    // Tells the connected client that the settings have changed.
                    Callbacks.RaiseServiceSettingsChanged(ServiceSettingsEngine.Instance.Settings);
                }
                else
                {
                    RetryProcessHelper.LogMessage("Tasks are already converted");
                }
            }
            catch (GetAccountRoutingFailed exception)
            {
                // GetAccountRoutingFailed and StatusNotImportedException are only logged. Unlike
                // the general catch below, these catches leave the server status as it is.
                RetryProcessHelper.LogMessage("Exception: " + exception.Message);
                RetryProcessHelper.LogMessage("Stacktrace: " + exception.StackTrace);

                DiagnosticsService.Instance.Log("Exception: " + exception.Message);
                DiagnosticsService.Instance.Log("Stacktrace: " + exception.StackTrace);
            }
            catch (StatusNotImportedException exception)
            {
                RetryProcessHelper.LogMessage("Exception: " + exception.Message);
                RetryProcessHelper.LogMessage("Stacktrace: " + exception.StackTrace);

                DiagnosticsService.Instance.Log("Exception: " + exception.Message);
                DiagnosticsService.Instance.Log("Stacktrace: " + exception.StackTrace);
            }
            catch (Exception exception)
            {
                // Only the general catch writes to the collected log. When a client exists, it
                // also marks the server status Failed through the error-safe setter.
                if (AlnotroLogging.Instance.Log != null)
                {
                    AlnotroLogging.Instance.LogInfo("Error " + exception.Message);
                    AlnotroLogging.Instance.LogInfo(exception.StackTrace);
                }
                RetryProcessHelper.LogMessage("Exception: " + exception.Message);
                RetryProcessHelper.LogMessage("Stacktrace: " + exception.StackTrace);
                if (BaasClient != null)
                {
                    BaasClient.SetMigrationStatusErrorSafe(MigrationStatus.Failed);
                }
            }
            finally
            {
                // Runs on every outcome. It uploads the collected log when a client was created,
                // sends the local log to the server, then clears the guard flag so the next timer
                // tick can start.
                SendLogs(BaasClient, AlnotroLogging.Instance.Log);
                Interlocked.Exchange(ref migrationRunning, 0);
            }
        }

        /// <summary>
        /// Username and password are this method's own copies, so the login normalisation done by
        /// GetBaasClient here does not reach the caller. Errors are logged and swallowed: a failed
        /// lookup leaves the local flag unchanged, and the caller continues.
        /// </summary>
        private void ResetLocalMigrationStatusIfUserImported(
            string borisReference,
            UserInfo userInfo,
            ComputerInfoEx computerInfoEx,
            string username,
            string password,
            string key)
        {
            try
            {
                RetryProcessHelper.LogMessage("ResetLocalMigrationStatusIfUserImported");
                if (RegistryHelper.IsUserMigrated())
                {
                    var baasClient = GetBaasClient(borisReference, userInfo, computerInfoEx, ref username, ref password, key);
                    var migrationInfo = baasClient.GetComputerMigrationStatus();
                    if (migrationInfo.MigrationStatus == (int)MigrationStatus.Imported)
                    {
                        RegistryHelper.SetUserMigrated(false);
                        Callbacks.RaiseServiceSettingsChanged(ServiceSettingsEngine.Instance.Settings);
                    }
                }
                RetryProcessHelper.LogMessage("Success ResetLocalMigrationStatusIfUserImported");
            }
            catch (Exception exception)
            {
                RetryProcessHelper.LogMessage("Failed to ResetLocalMigrationStatusIfUserImported");
                RetryProcessHelper.LogMessage(exception.Message);
                RetryProcessHelper.LogMessage(exception.StackTrace);
            }
        }

        /// <summary>
        /// Creates a client with the normalised login. If the server demands an e-mail login, it
        /// retries once with the first address from the user's e-mail list. Both login changes are
        /// written back through ref, and an exception from the second attempt propagates to the
        /// caller.
        /// </summary>
        private BaasClient GetBaasClient(string borisReference, UserInfo userInfo, ComputerInfoEx computerInfoEx, ref string username, ref string password, string key)
        {
            AlnotroLogging.Instance.LogInfo("Connecting to: " + borisReference);
            RetryProcessHelper.LogMessage("Connectig to " + borisReference);

            RetryProcessHelper.LogMessage("UserName: " + username);
            RetryProcessHelper.LogMessage("UserName: " + username);
            username = BaasClient.NormalizeLoginName(username);
            RetryProcessHelper.LogMessage("Normalized username: " + username);
            // Only whether a password or key is present is written to the log, not their values.
            RetryProcessHelper.LogMessage("Password: " + (string.IsNullOrEmpty(password) ? "<empty>" : "<set>"));
            AlnotroLogging.Instance.LogInfo("Username: " + username);
            RetryProcessHelper.LogMessage("key: " + (string.IsNullOrEmpty(key) ? "<empty>" : "<set>"));
            AlnotroLogging.Instance.LogInfo("Version: " + Assembly.GetExecutingAssembly().GetName().Version);
            RetryProcessHelper.LogMessage("Version: " + Assembly.GetExecutingAssembly().GetName().Version);

            BaasClient baasClient;
            try
            {
                baasClient = GetBaasClient(borisReference, userInfo.ID, username, password, computerInfoEx.Id, computerInfoEx.Name);
                AlnotroLogging.Instance.LogInfo("Baas client created");
            }
            catch (EmailAsLoginRequiredException exception)
            {
                AlnotroLogging.Instance.LogInfo(exception.Message);
                AlnotroLogging.Instance.LogInfo(exception.StackTrace);
                AlnotroLogging.Instance.LogInfo("Using email " + exception.Message);
                RetryProcessHelper.LogMessage("Try to use email instead of username");
                RetryProcessHelper.LogMessage(exception.Message);
                RetryProcessHelper.LogMessage(exception.StackTrace);
                // Throws when the user has no e-mail. That exception leaves this method from
                // inside the catch block.
                username = GetFirstEmail(userInfo);

                LoggerService.LogInformation("Email: " + username);
                RetryProcessHelper.LogMessage("Email: " + username);
                AlnotroLogging.Instance.LogInfo("Email " + username);

                baasClient = GetBaasClient(borisReference, userInfo.ID, username, password, computerInfoEx.Id, computerInfoEx.Name);
                AlnotroLogging.Instance.LogInfo("Baas client created");
            }

            return baasClient;
        }

        /// <summary>
        /// Throws when the reseller cannot be found, which ends the migration as Failed. Failures
        /// while building or sending the message are only logged, so the migration still completes.
        /// </summary>
        private void SendSuccessfullMigrationConfirmationEmail(UserInfo userInfo, string baasUsername)
        {
            AlnotroLogging.Instance.LogInfo("SendSuccessfullMigrationConfirmationEmail");
            var resellerInfo = RetryProcessHelper.GetResellerInfo(userInfo.ParentReseller);
            if (resellerInfo == null)
            {
                throw new NullReferenceException(string.Format("Failed to find reseller {0}", userInfo.ParentReseller));
            }
            var fullName = string.Format("{0} {1}", userInfo.firstName, userInfo.lastName);

            RetryProcessHelper.LogMessage("Sending email");
            RetryProcessHelper.LogMessage("Fullname: " + fullName);
            RetryProcessHelper.LogMessage("Reseller email: " + resellerInfo.supportEMail);
            RetryProcessHelper.LogMessage("Reseller company name: " + resellerInfo.CompanyName);
            // This call sits outside the try, so a user with no e-mail throws ApplicationException
            // here and fails the migration.
            var emails = GetUserEmails(userInfo);
            foreach (var email in emails)
            {
                RetryProcessHelper.LogMessage(email);
            }

            try
            {
                // The recipients are every entry from the user's e-mail field, and the sender is
                // the reseller's support address.
                var sender = new SendGridMessageBuilder(
                    resellerInfo.supportEMail,
                    emails,
                    fullName,
                    baasUsername,
                    ServiceSettingsEngine.Instance.Settings.BorisReference,
                    resellerInfo.CompanyName);
                sender.Send();
            }
            catch (Exception exception)
            {
                RetryProcessHelper.LogMessage("Failed to send email " + exception.Message);
                AlnotroLogging.Instance.LogInfo("Fullname: " + fullName);
                AlnotroLogging.Instance.LogInfo("Reseller email: " + resellerInfo.supportEMail);
                AlnotroLogging.Instance.LogInfo("Reseller company name: " + resellerInfo.CompanyName);
                AlnotroLogging.Instance.LogInfo("email" + userInfo.email);
            }
        }

        /// <summary>
        /// Performs two independent uploads, each in its own try. The collected log goes through
        /// the client and is skipped when baasClient is null. The local log goes to the server in
        /// every case.
        /// </summary>
        private void SendLogs(BaasClient baasClient, StringBuilder stringBuilder)
        {
            if (baasClient != null)
            {
                try
                {
                    // Above 10,000 characters only a notice is logged; the full text is still
                    // sent.
                    if (stringBuilder.Length > 10000)
                    {
                        RetryProcessHelper.LogMessage("===============LOG LENGTH MORE THAN 10000======= ");
                        RetryProcessHelper.LogMessage("length = " + stringBuilder.Length);
                    }

                    baasClient.SendLogsToAlnotro(stringBuilder);

                    // The status is read back after the upload only so that it can be recorded in
                    // the local log.
                    var migrationStatus = baasClient.GetComputerMigrationStatus();
                    RetryProcessHelper.LogMessage("==================LOG IN ALNOTRO=====================");

                    RetryProcessHelper.LogMessage("Length "
                        + stringBuilder.Length);
                    RetryProcessHelper.LogMessage("===================================================");

                    RetryProcessHelper.LogMessage("==================Migration status=================");
                    RetryProcessHelper.LogMessage("Status: " + (MigrationStatus)migrationStatus.MigrationStatus);
                    RetryProcessHelper.LogMessage("===================================================");
                }
                catch (Exception exception)
                {
                    RetryProcessHelper.LogMessage("Failed to send logs to ALNOTRO " + exception.Message);
                    RetryProcessHelper.LogMessage(exception.StackTrace);
                }
            }
            else
            {
                RetryProcessHelper.LogMessage("BaasClient is null or computerId is not set");
            }

            try
            {
                RetryProcessHelper.LogMessage("Sending logs to the server");
                Tools.SendLogToServer();
            }
            catch (Exception exception)
            {
                LoggerService.LogError("Failed to send logs to the server", exception);
            }
        }

        private static string GetFirstEmail(UserInfo userInfo)
        {
            if (userInfo == null)
            {
                throw new NullReferenceException("userInfo");
            }
            if (string.IsNullOrEmpty(userInfo.email))
            {
                throw new ApplicationException("Email is null or empty");
            }
            return GetUserEmails(userInfo).First().Trim();
        }

        private static string[] GetUserEmails(UserInfo userInfo)
        {
            if (userInfo == null)
            {
                throw new NullReferenceException("userInfo");
            }

            if (string.IsNullOrEmpty(userInfo.email))
            {
                throw new ApplicationException("Email is null or empty");
            }

            return userInfo.email.Split(',', ';');
        }

        /// <summary>
        /// Every client creation goes through this overload, and it rebuilds the DNS candidates
        /// from the license on each call.
        /// </summary>
        private BaasClient GetBaasClient(string borisUri, int baUserId, string username, string password, int computerId, string computerName)
        {
            RetryProcessHelper.LogMessage(string.Format("GetBaasClient {0} {1}", borisUri, username));
            var possibleDnsValues = GetPossibleDnsValues();
            return BaasClient.CreateNewInstance(borisUri, username, password, baUserId, possibleDnsValues, computerId, computerName);
        }

        private static List<string> GetPossibleDnsValues()
        {
            var possibleDnsValues = new List<string>();
            var licenseInfo = RetryProcessHelper.GetLicenseInfo();
            if (string.IsNullOrEmpty(licenseInfo.registeredDNS))
            {
                throw new ApplicationException("Registered Dns is null or empty");
            }
            // Only the part before the first '/' is kept: a registeredDNS of "hostA/sub"
            // contributes "hostA". It is followed by each entry of SubLicenseHosts.
            possibleDnsValues.Add(licenseInfo.registeredDNS.Split('/').First());
            possibleDnsValues.AddRange(licenseInfo.SubLicenseHosts);
            return possibleDnsValues;
        }

        /// <summary>
        /// All endpoints are logged first, so the log lists every required port even when a later
        /// check fails.
        /// </summary>
        private void ValidateTcpPortsOpen(BaasClient baasClient)
        {
            var tcpEndpoints = baasClient.GetTcpEndpoints();
            var builder = new StringBuilder();
            builder.AppendLine("Port requried: ");
            foreach (var tcpEndpoint in tcpEndpoints)
            {
                builder.AppendLine(string.Format("Name: {0}. Host: {1}. Port {2}", tcpEndpoint.Name, tcpEndpoint.Host, tcpEndpoint.Port));
            }

            LoggerService.LogInformation(builder.ToString());
            RetryProcessHelper.LogMessage(builder.ToString());

            foreach (var tcpEndpoint in tcpEndpoints)
            {
                // Endpoints are checked in order, and the first unreachable one throws, so the
                // ones after it are not tried.
                if (!IsTcpPortReachable(tcpEndpoint.Host, tcpEndpoint.Port))
                {
                    throw new ApplicationException(
                        string.Format("Host: {0} {1} is not reachable", tcpEndpoint.Host, tcpEndpoint.Port));
                }
            }
        }

        /// <summary>
        /// An endpoint is reachable when the TcpClient constructor completes a connection; the
        /// client is disposed at once. Only SocketException counts as unreachable, so other
        /// exceptions propagate to the caller.
        /// </summary>
        private bool IsTcpPortReachable(string host, int port)
        {
            try
            {
                using (var tcpClient = new TcpClient(host, port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Undoes the observer registrations and the ProgressUpdate and TasksSaved subscriptions
        /// made in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                BackupService.Instance.Subject.Detach(this);
                BackupService.Instance.ProgressUpdate -= BackupServiceOnProgressUpdate;
                ReporterService.Instance.Subject.Detach(this);
                SchedulerService.Instance.TasksSaved -= OnSchedulerTasksSaved;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Startup and stop methods

        /// <summary>
        /// Returns quickly. The slow start-up work runs on OnStartImplThread, while this method
        /// only opens the host, starts the threads and records analytics.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // A host left over from an earlier start is closed before a new one is created.
            if (this.serviceHost != null)
                this.serviceHost.Close();

            // The callbacks object is created before the host opens, so it is already set when
            // remote calls and Raise first use it.
            Callbacks = new RemoteServiceCallbacks();
            this.serviceHost = new ServiceHost(typeof(RemoteService));
            this.serviceHost.Open();

            DiagnosticsService.GetDiagnosticsService(LoggerInstance.LocalFile).Log(DiagnosticLevel.Info, "OnStart triggered");
            // A thread is started only when none is alive, so a repeated OnStart does not start a
            // second heartbeat or loader.
            if (Entities.Global.HeartbeatThread == null || !Entities.Global.HeartbeatThread.IsAlive)
                Entities.Global.HeartbeatThread = RunThread(CheckHeartbeat, "CheckHeartbeatThread");

            if (LoadingThread == null || !LoadingThread.IsAlive)
                LoadingThread = RunThread(OnStartImpl, "OnStartImplThread", args);

            analytics.Start();

            // Example: an offset of 2 hours gives "UTC +2", −5 gives "UTC -5", and 0 gives "UTC
            // 0".
            var timeOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
            string timeOffsetUtf = timeOffset > 0 ? "+" + timeOffset : timeOffset.ToString();
            analytics.TrackCustomDataR("Timezone", "UTC " + timeOffsetUtf);

            // Strips the service path and the http or https scheme from the web reference, so only
            // the host part is tracked.
            var webServiceUrl = ServiceSettingsEngine.Instance.Settings.WebReference.Replace("/GarneVioService/BackupService.svc", string.Empty).Replace("http://", string.Empty).Replace(
                "https://", string.Empty);
            analytics.TrackCustomDataR("Server", webServiceUrl);

            ManagementPluginManager.Instance.Initialize();

            NotificationManager.Instance.PublishMessage(
                    new BaseMessage(EventCode.ServiceStarted));

            DiagnosticsService.GetDiagnosticsService(LoggerInstance.LocalFile).Log(DiagnosticLevel.Info, "Service started");
        }

        /// <summary>
        /// Each pass waits up to 10 s for StopEvent, then sleeps 60 s. A dead scheduler thread is
        /// therefore noticed within about 70 s, and a stop that arrives during the sleep is seen at
        /// the next wait.
        /// </summary>
        private void CheckHeartbeat()
        {
            while (true)
            {
                if (StopEvent.WaitOne(10000, true))
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "CheckHeartbeat: Service shutdown; exit heartbeat thread");
                    Tracing.Instance.TraceMessage("CheckHeartbeat: Service shutdown; exit heartbeat thread");
                    return; // time to shutdown
                }

                Thread.Sleep(60000);
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "CheckHeartbeat");
                // Restarts the scheduler thread when it was never started or has ended, for
                // example after the catch in DoRunScheduler has let it exit.
                if (Entities.Global.SchedulerServiceThread == null || !Entities.Global.SchedulerServiceThread.IsAlive)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "CheckHeartbeat: RELOAD SchedulerServiceThread.IsAlive = false; try to restart");
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "STARTING SchedulerServiceThread");
                    if (Entities.Global.SchedulerServiceThread == null || !Entities.Global.SchedulerServiceThread.IsAlive)
                    {
                        Entities.Global.SchedulerServiceThread = RunThread(DoRunScheduler, "SchedulerServiceThread");
                        DiagnosticsService.Instance.Log(DiagnosticLevel.Fatal, "RESTARTED SchedulerServiceThread");
                    }
                }
                else
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "CheckHeartbeat: SchedulerServiceThread.IsAlive = true;");
            }
        }

        /// <summary>
        /// Runs on OnStartImplThread and receives the args passed to OnStart. Settings and services
        /// are initialised first because DoLoadSettings and the web-service checker rely on them.
        /// </summary>
        private void OnStartImpl(object param)
        {
            var args = (string[])param;
            Thread.Sleep(0);
            InitializeService();

            Tracing.Instance.TraceMessage("Onstart");
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[] { args }, "Onstart");

            if (args.Length > 0 && args[0] == "console")
            {
                DiagnosticsService.Instance.Log(DiagnosticLevel.Fatal, "Run as console app");
            }
            else
            {
                DiagnosticsService.Instance.Log(DiagnosticLevel.Fatal, "Run as service");
            }

            // Blocks this thread for at least 10 s (the pause in DoLoadSettings) before the
            // web-service checker starts.
            DoLoadSettings();

            InitBusinessObjects();

            // The service is marked as started only after the scheduler thread has been launched
            // and checking has begun.
            ServiceHelper.SetServiceStartedState();
        }

        /// <summary>
        /// Shuts down in order: close the remote host, stop analytics and the updater, release the
        /// plugins, and save all plugin-ready flags as false. It then detaches event forwarding and
        /// sets StopEvent so the worker loops exit. Finally it cancels any running backup and marks
        /// an unfinished migration as Failed. ChangeOnlineBackupServiceMode also calls this method
        /// directly.
        /// </summary>
        protected override void OnStop()
        {
            if (this.serviceHost != null)
            {
                this.serviceHost.Close();
                this.serviceHost = null;
            }

            DiagnosticsService.GetDiagnosticsService(LoggerInstance.LocalFile).Log(DiagnosticLevel.Info, "OnStop triggered");
            analytics.Stop();

            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "OnStop");

            Tracing.Instance.TraceMessage("OnStop");

            SoftwareUpdater.Instance.Stop();

            ServiceSettingsEngine.Instance.Settings.SettingsSaved -= OnSettingsSaved;

            GarneVio.Business.Backuper.BackupHelper.DisposePlugins();

            // These flags are saved as false so that, after the next start, DoLoadSettings
            // initialises the plugins again and DoRunScheduler does not tick until they report
            // ready.
            ServiceSettingsEngine.Instance.Settings.PluginReadyExchange = false;
            ServiceSettingsEngine.Instance.Settings.PluginReadySQLServer = false;
            ServiceSettingsEngine.Instance.Settings.PluginReadySystemState = false;
            ServiceSettingsEngine.Instance.Settings.PluginsReady = false;
            ServiceSettingsEngine.Instance.Save();

            UnsubscribeLoggingAndReporting();

            if (ServiceSettingsEngine.Instance.Settings.UseTracing)
                Tracing.Instance.Stop();

            // StopEvent is a manual-reset event, so once set, every WaitOne on it returns true at
            // once. Both the heartbeat and the scheduler loop end at their next check.
            StopEvent.Set();

            BackupService.Instance.CancelProcess(BackuperCancelReason.ApplicationTerminated);

            NotificationManager.Instance.PublishMessage(
                    new BaseMessage(EventCode.ServiceStopped));

            DiagnosticsService.GetDiagnosticsService(LoggerInstance.LocalFile).Log(DiagnosticLevel.Info, "Service stopped");

            // Runs last, after the running backup has been cancelled.
            FinalizeMigration();
        }

        /// <summary>
        /// Takes the client's status lock, so the test for Migrating and the change to Failed
        /// happen together with respect to other holders of that lock. Only a run caught
        /// mid-migration is marked Failed and has its log uploaded. Errors are logged and swallowed
        /// so that OnStop completes.
        /// </summary>
        private void FinalizeMigration()
        {
            try
            {
                if (BaasClient != null)
                {
                    lock (BaasClient.MigrationStatusChangedLocker)
                    {
                        if (BaasClient.MigrationStatus == MigrationStatus.Migrating)
                        {
                            RetryProcessHelper.LogMessage("Stoppting Online Backup Service");
                            BaasClient.SetMigrationStatusErrorSafe(MigrationStatus.Failed);
                            AlnotroLogging.Instance.LogInfo("Stoppting Online Backup Service");
                            SendLogs(BaasClient, AlnotroLogging.Instance.Log);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                RetryProcessHelper.LogMessage(exception.Message);
                RetryProcessHelper.LogMessage(exception.StackTrace);
                DiagnosticsService.Instance.Log("FinalizeMigration exception: " + exception.Message);
                DiagnosticsService.Instance.Log(exception.StackTrace);
            }
        }

        #region Communication service

        /// <summary>
        /// Uses the account name, password, timeout, web reference and tracking settings as loaded
        /// by InitializeService.
        /// </summary>
        private static void InitCommunicationService()
        {
            var account = ServiceSettingsEngine.Instance.Settings.Account;
            CommunicationService.InitCommunicationService(account.UserName, account.Password, ServiceSettingsEngine.Instance.Settings.ServiceTimeOut, ServiceSettingsEngine.Instance.Settings.WebReference,
                                                 ServiceSettingsEngine.Instance.Settings.TrackLogsFolder, ServiceSettingsEngine.Instance.Settings.TrackServerResponse);
        }

        #endregion

        #region E-Mail service

        private static void InitEMailService()
        {
            var account = ServiceSettingsEngine.Instance.Settings.Account;
            EMailService.InitService(ServiceSettingsEngine.Instance.Settings.Language, ServiceSettingsEngine.Instance.Settings.ServiceTimeOut, account.UserName, account.Password,
                ServiceSettingsEngine.Instance.Settings.WebReference);
        }


        #endregion

        #region Service for configure application

        /// <summary>
        /// ApplicationStatus calls this on each status change. EmptyEvent only refreshes the
        /// client; other codes are also published with the current connection state.
        /// </summary>
        private static void OnApplicationStatusChanged(EventCode eventCode)
        {
            if (eventCode != EventCode.EmptyEvent)
                NotificationManager.Instance.PublishMessage(
                    new ServiceStatusMessage(eventCode, ApplicationStatus.Instance.IsConnected));

            // This calls Callbacks directly rather than through Raise, so an exception from the
            // client reaches the caller.
            Callbacks.RaiseAppStatusChanged(ApplicationStatus.Instance);
        }

        #endregion

        #region Service for get settings

        /// <summary>
        /// On each settings save, OnSettingsSaved reloads the settings and refreshes the
        /// communication service. OnStop removes the settings handler, but the account handler
        /// stays attached.
        /// </summary>
        private static void SubscribeSettings()
        {
            ServiceSettingsEngine.Instance.Settings.SettingsSaved += OnSettingsSaved;

            AccountInfoEngineService.Instance.AccountChanged += AccountChanged;
        }

        private static void AccountChanged(IAccountInfo accountInfo)
        {
            Callbacks.RaiseAccountInfoChanged(accountInfo);
        }

        #endregion

        /// <summary>
        /// Starts the web-service checker and attaches the handler that adjusts the service's start
        /// mode.
        /// </summary>
        private static void InitBusinessObjects()
        {
            WebServiceChecker.Instance.RunChecking();
            WebServiceChecker.Instance.OnlineBackupServiceModeChanged += ChangeOnlineBackupServiceMode;
        }

        /// <summary>
        /// Chooses Manual start mode when settings mark the service expired, and Automatic
        /// otherwise. The mode is changed and logged only when it differs from the current one. In
        /// Manual mode with no client process running, the service stops itself.
        /// </summary>
        private static void ChangeOnlineBackupServiceMode()
        {
            var serviceController = new ServiceController(service.ServiceName);
            var startupType = ServiceSettingsEngine.Instance.Settings.OnlineBackupServiceIsExpired
                ? ServiceStartMode.Manual
                : ServiceStartMode.Automatic;
            ServiceStartMode serviceStartupMode;
            try
            {
                serviceStartupMode = ServiceHelper.GetStartupType(serviceController);
            }
            catch (NotImplementedException)
            {
                return; // no service control manager (Mono): the start mode cannot be read or changed
            }

            if (serviceStartupMode != startupType)
            {
                ServiceHelper.ChangeStartMode(serviceController, startupType);

                switch (startupType)
                {
                    case ServiceStartMode.Manual:
                        EventLogWriter.WriteWarning(ChangedToManualMessage, LogAction.Service, LogType.Service);
                        break;
                    case ServiceStartMode.Automatic:
                        EventLogWriter.WriteWarning(ChangedToAutomaticMessage, LogAction.Service,
                                                    LogType.Service);
                        break;
                }
            }

            // This is checked on every call, including when the mode was already Manual before
            // this call.
            if (startupType == ServiceStartMode.Manual &&
                !SchedulerService.IsClientRunning())
            {
                service.OnStop();
                // OnStop runs the shutdown steps first. Stop then asks the service control manager
                // to stop the service.
                service.Stop();
            }
        }

        /// <summary>
        /// Runs on the loading thread. It lowers the process priority, reloads settings, starts
        /// plugin initialisation when needed, and moves the secret key into secure storage once.
        /// After a 10 s pause it starts the scheduler thread if none is alive.
        /// </summary>
        private void DoLoadSettings()
        {

            var currentProcess = Process.GetCurrentProcess();
            // The priority class applies to the whole process, so every thread in it is affected,
            // including backups.
            currentProcess.PriorityClass = ProcessPriorityClass.BelowNormal;

            ServiceSettingsEngine.Instance.Load();

            // Plugin initialisation starts unless all three of these hold: the service started
            // without an account name, plugins are ready, and an init thread is alive. For
            // example, PluginsReady being true with no live init thread still starts one.
            if (!ServiceSettingsEngine.Instance.Settings.StartedWithoutAccountName ||
                !ServiceSettingsEngine.Instance.Settings.PluginsReady ||
                Entities.Global.InitPluginsThread == null || !Entities.Global.InitPluginsThread.IsAlive
               )
                Entities.Global.InitPluginsThread = RunThread(GarneVio.Business.Backuper.BackupHelper.DoInitPlugins,
                    "InitPluginsForClientThread");

            var account = ServiceSettingsEngine.Instance.Settings.Account;
            string secretKey = account.SecretKey;

            // Secure key storage code...
            if (ServiceSettingsEngine.Instance.Settings.RedepositeEncryptionKey
                && !string.IsNullOrEmpty(secretKey))
            {
                // The key is stored only when the flag asks for it and a key exists. Clearing the
                // flag makes this a one-time step, but this method changes it only in memory and
                // does not save it.
                SecretKeyService.StoreSecretKey(secretKey);

                ServiceSettingsEngine.Instance.Settings.RedepositeEncryptionKey = false;
            }

            // Delays the scheduler start by 10 seconds, and the rest of OnStartImpl waits with it.
            Thread.Sleep(10000);

            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "STARTING SchedulerServiceThread");
            if (Entities.Global.SchedulerServiceThread == null || !Entities.Global.SchedulerServiceThread.IsAlive)
            {
                Entities.Global.SchedulerServiceThread = RunThread(DoRunScheduler, "SchedulerServiceThread");
                DiagnosticsService.Instance.Log(DiagnosticLevel.Fatal, "STARTED SchedulerServiceThread");
            }
        }

        /// <summary>
        /// Waits up to 60 s (60 × 1 s) for tasks to load, then carries on even if they have not
        /// loaded. Each loop pass waits up to 10 s for StopEvent and ticks the scheduler only when
        /// no backup is locked or processing and plugins are ready. Any exception is logged and
        /// ends the thread, which the heartbeat later restarts.
        /// </summary>
        private void DoRunScheduler()
        {
            var diagServ = DiagnosticsService.GetDiagnosticsService(LoggerInstance.FTP);
            try
            {
                diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "First Line DoRunScheduler");
                // ждем, пока не загрузим задания
                for (int i = 0; !SchedulerService.Instance.IsTasksLoaded && i < 60; i++)
                    Thread.Sleep(1000);

                while (true)
                {
                    // проверяем, не закрывается ли сервис
                    if (StopEvent.WaitOne((10000), true))
                    {
                        diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "DoRunScheduler Broke out of while loop after WaitOne returned true");
                        Tracing.Instance.TraceMessage("DoRunScheduler Broke out of while loop after WaitOne returned true");
                        break; // time to shutdown
                    }
                    // если общая очередь не занята, то проверяем, подошло ли время запуска очередной задачи
                    if (BackupService.Instance.IsLocked || BackupService.Instance.IsProcessing)
                    {
                        // While a backup is locked or processing, the pass only logs. The next
                        // pass, about 10 s later, checks again.
                        var message = string.Format("DoRunScheduler Cancelled (BackupService.Instance.IsLocked  = {0} || BackupService.Instance.IsProcessing = {1}",
                        BackupService.Instance.IsLocked,
                        BackupService.Instance.IsProcessing);
                        diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], message);
                        Tracing.Instance.TraceMessage(message);
                    }
                    else
                    {
                        diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "DoRunScheduler through SchedulerService.Instance.Load() and Tick()");
                        // When plugins are not ready, this pass does not tick. The per-plugin
                        // flags are logged, and an event-log entry is written on each pass until
                        // the plugins become ready.
                        if (ServiceSettingsEngine.Instance.Settings.PluginsReady)
                        {
                            SchedulerService.Instance.Tick(true);
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "SchedulerService Instance Ticked");
                        }
                        else
                        {
                            string message = "Cannot run scheduler; plugins not ready";
                            diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], message);
                            diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "PluginReadyExchange == " + ServiceSettingsEngine.Instance.Settings.PluginReadyExchange);
                            diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "PluginReadyMAPI == " + ServiceSettingsEngine.Instance.Settings.PluginReadyMAPI);
                            diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "PluginReadySQLServer == " + ServiceSettingsEngine.Instance.Settings.PluginReadySQLServer);
                            diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], "PluginReadySystemState == " + ServiceSettingsEngine.Instance.Settings.PluginReadySystemState);
                            EventLogWriter.WriteInformation(message, LogAction.Scheduler, LogType.Service);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                diagServ.Log(DiagnosticLevel.Fatal, "Exception in DoRunScheduler!!!");
                Tracing.Instance.TraceMessage(e.ToString());

                diagServ.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[0], string.Empty, e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Custom service-control commands are only logged before the base handling runs.
        /// </summary>
        protected override void OnCustomCommand(int command)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[] { command }, string.Empty);

            base.OnCustomCommand(command);
        }
        #endregion

        #region Service settings

        /// <summary>
        /// Thread run from OnStart()
        /// </summary>
        public Thread LoadingThread { get; set; }

        #region Active client session

        /// <summary>
        /// Проверка
        /// </summary>
        internal static bool IsServiceBusy
        {
            // Busy means a backup is processing or the backup service is locked, which is the same
            // test DoRunScheduler uses to skip a tick.
            get
            {
                return BackupService.Instance.IsProcessing || BackupService.Instance.IsLocked;
            }
        }

        internal static BackuperState ServiceState
        {
            get
            {
                return BackupService.Instance.State;
            }
        }

        /// <summary>
        /// OnStart sets this once per start. Raise and the direct callback calls in this class read
        /// it.
        /// </summary>
        public static IRemoteServiceCallbacks Callbacks { get; set; }

        /// <summary>
        /// Возвращает режим активности клинта
        /// </summary>
        internal static bool IsClientInTs
        {
            get { return isClientInTerminalSession; }
        }

        /// <summary>
        /// Records the client process under serviceLock. Only a process with a positive id that is
        /// outside a terminal session becomes the scheduler's active client. A terminal-session
        /// client is remembered here but leaves the scheduler's value unchanged. The method returns
        /// true in every case.
        /// </summary>
        internal static bool SetActiveClient(int pid, bool isClientInTs)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[] { pid, isClientInTs }, "");
            lock (serviceLock)
            {
                if (!isClientInTs && pid > 0)
                    SchedulerService.Instance.ActiveClientProcessID = pid;
                //active - client that locked tasks
                activeClient = pid;
                isClientInTerminalSession = isClientInTs;
            }

            return true;
        }

        /// <summary>
        /// The pid argument is only logged: any active client is reset, whichever process calls.
        /// When the plugins are not ready, their initialisation is started again.
        /// </summary>
        internal static void ResetActiveClient(int pid)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Fatal, new object[] { pid }, string.Empty);
            if (activeClient != 0)
            {
                SchedulerService.Instance.ActiveClientProcessID = 0;
                activeClient = 0;
                isClientInTerminalSession = false;
                if (!ServiceSettingsEngine.Instance.Settings.PluginsReady)
                {
                    Entities.Global.InitPluginsThread = RunThread(GarneVio.Business.Backuper.BackupHelper.DoInitPlugins, "InitPluginsForServiceThread");
                }
            }
        }

        /// <summary>
        /// Threads created this way are foreground threads by default, so each one keeps the
        /// process alive until it ends.
        /// </summary>
        internal static Thread RunThread(ThreadStart routine, string threadName)
        {
            var thread = new Thread(routine) { Name = threadName };

            thread.Start();

            return thread;
        }

        internal static Thread RunThread(ParameterizedThreadStart routine, string threadName, object parameter)
        {
            var thread = new Thread(routine) { Name = threadName };

            thread.Start(parameter);

            return thread;
        }

        #endregion

        #endregion

        #region Subscribers' methods

        /// <summary>
        /// Reloads the settings from disk after each save and refreshes the communication service.
        /// </summary>
        private static void OnSettingsSaved(object sender, EventArgs e)
        {
            ServiceSettingsEngine.Instance.Load();

            CommunicationService.Instance.RefreshService(true);
        }

        private void OnSchedulerTasksSaved(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Only progress from the backup thread triggers the account refresh.
        /// </summary>
        private void BackupServiceOnProgressUpdate(object sender, BackupService.ProgressUpdateNotificationArgs notificationArgs)
        {
            if (notificationArgs.Type == BackupService.ProcessType.BackuperThread)
            {
                OldServerAccountInfoRefresh();
            }
        }

        private void OldServerAccountInfoRefresh()
        {
            try
            {
                if (GarneVio.Business.Backuper.Common.BackupHelper.CompareVersions(ServerService.Instance.Version.ToString(), 3, 10, 2, 0) < 0)
                    WebServiceChecker.Instance.RefreshAccountInfo(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Observer callback from BackupService and ReporterService. For "new-account-usedsize" the
        /// data must be a boxed long; any other type makes the cast throw, and the update is
        /// ignored. The four backed-up modes refresh account info on old servers, and other modes
        /// do nothing.
        /// </summary>
        public void Update(ISubject subject, string mode, object data)
        {
            switch (mode)
            {
                // Для старого сервера и без атрибутов count(len) восстановление AccountInfo.Usedsize
                case "new-account-usedsize":
                    try
                    {
                        long usedSize = (long)data;
                        AccountInfoEngineService.Instance.SetAccountUsedSize(usedSize);
                    }
                    catch
                    { }
                    break;
                case "backuped-sql-database":
                case "backuped-exchange-store":
                case "backuped-newfile":
                case "backuped-patchfile":
                    OldServerAccountInfoRefresh();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Shared by the heartbeat and scheduler loops and set in OnStop. As a manual-reset event,
        /// it stays signalled once set.
        /// </summary>
        private static readonly ManualResetEvent StopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Guards the active-client fields written in SetActiveClient.
        /// </summary>
        private static object serviceLock = new object();

        private static GarneVioClientService service;
        /// <summary>
        /// Process id of the active client, where 0 means none.
        /// </summary>
        private static int activeClient;
        private static bool isClientInTerminalSession;

        private System.ComponentModel.Container components;
        private ServiceHost serviceHost;

        /// <summary>
        /// The client of the current migration run. FinalizeMigration also reads it when the
        /// service stops.
        /// </summary>
        private GarneVio.Service.Business.BaasConversion.BaasClient BaasClient { get; set; }

        /// <summary>
        /// 0 when idle and 1 while a migration runs. It is changed only through Interlocked calls.
        /// </summary>
        private int migrationRunning;

        /// <summary>
        /// Started in OnStart and stopped in OnStop.
        /// </summary>
        private AnalyticsLogger analytics = new AnalyticsLogger();
    }
}
