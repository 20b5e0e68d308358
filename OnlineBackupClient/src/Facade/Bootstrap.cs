/*
 * Starts the backup client and decides how it runs. Main passes every exception to the shared
 * ExceptionHandler. Run then checks for the settings files and AlphaFS.dll, loads client settings,
 * enforces a single instance through a machine-wide mutex, starts services and the remote
 * connection, and sets the culture. Only after that does it pick a mode from the command-line
 * arguments. The registry value NonFirstStartup, under HKLM\Software\OnlineBackupClient, records
 * that a first start has happened. A later start that still reports default remote settings is
 * refused.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;

using GarneVio.Business.ExceptionHandling;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.KnownObjects;
using GarneVio.RemoteServices.Exceptions;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.RemoteServices;
using GarneVio.Entities.Settings;
using GarneVio.Client.Common;
using GarneVio.Client.Shared.Helpers;
using GarneVio.Client.Exceptions;
using GarneVio.Resources;
using Microsoft.Win32;

using log4net;

#endregion

namespace GarneVio.Client.Facade
{
    public class Bootstrap
    {
        private const String KeyTask = "/task";
        private const String KeyHelp = "/help";
        private const String KeyQuestionMark = "/?";
        private const String KeyTestComplete = "/debugWindow";

        /// <summary>
        /// STAThread is needed for the Windows Forms dialogs and message loop. Any exception
        /// escaping Run goes to ExceptionHandler.Catch, whose handlers InitExceptionHandlers
        /// registered.
        /// </summary>
        [STAThread]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
        private static void Main(string[] arguments)
        {
            try
            {
                Run(arguments);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Catch(ex, string.Empty);
            }
        }

        #region Properties

        public static bool FirstInstance { get; private set; }

        public static bool RestartRequired { get; set; }

        #endregion

        private static void Run(IEnumerable<string> arguments)
        {
            // This runs first so the registered handlers exist before any startup step can throw.
            InitExceptionHandlers();

            ServiceSettings remoteSettings;

            try
            {
                // The file check comes before the DLL check, so missing settings files are
                // reported before a missing AlphaFS.dll.
                CheckIsSettingsPresented();                                            
                CheckIsDllPresented();

                LoadClientSettings(() => () => Win32Helper.GetClientApplicationData());

                Process parentProcess = ProcessHelper.GetParentProcess();
                string parentProcessName = (parentProcess == null ? string.Empty : parentProcess.ProcessName);

                // A new process whose parent is named OnlineBackupClient skips the single-instance
                // refusal and continues even while the mutex is held by another process.
                if (IsSingleApplicationInstance() == false && parentProcessName != "OnlineBackupClient")
                {
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("APP_ALREADY_STARTED"),true);
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                if (parentProcessName != string.Empty)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Hard, new object[0], string.Format("Application was started under the {0}",parentProcessName));
                }
            
                SplashForm = new SplashFormProviderService();

                // The splash shows only when no arguments follow the executable path and the
                // session is not remote. For example, "app.exe /task X" has three entries, so no
                // splash appears.
                if (Environment.GetCommandLineArgs().Length < 2 && Win32Native.GetSystemMetrics(Win32Native.SystemMetrics.SM_REMOTESESSION) == 0)
                {
                    SplashForm.ShowSplash();
                }

                ServiceManager.Instance.Start();
                ApplicationManager.Initialize();
                Singleton<PowerModeManagment>.Instance.Activate();

                //Init
                InitCommunicationFramework();
                remoteSettings = RemoteServiceSettings.Settings;

                // Default remote settings together with an existing NonFirstStartup marker mean a
                // later start has lost its settings, so the app reports the missing file and
                // exits. On a first start it writes the marker and clears the flag.
                if (remoteSettings.UseDefaultSettings == true)
                {
                    if (IsExistNonFirstStartupKey())
                    {
                        MessageDialogs.ShowErrorMessage(ResourceStrings.GetString("CLIENT_SETTINGS_FILE_NOT_FOUND"), true);
                        System.Windows.Forms.Application.Exit();
                        return;
                    }

                    CreateNonFirstStartupKey();
                    remoteSettings.UseDefaultSettings = false;
                }
                else if (!IsExistNonFirstStartupKey())
                {
                    CreateNonFirstStartupKey();
                }
            }
            catch (DllNotFoundException)
            {
                // This also catches the DllNotFoundException from CheckIsDllPresented. The message
                // text is fixed English because the culture has not been set yet.
                MessageDialogs.CustomLogo = ResourceStrings.GetString("BACKUP_AGENT_LOGO");
                MessageDialogs.ShowErrorMessage("BackupAgent could not find AlphaFS.dll. Please reinstall BackupAgent.", true);
                System.Windows.Forms.Application.Exit();
                return;
            }
            catch (ApplicationException)
            {
                // English is forced here because the configured language may not be available.
                // Settings are loaded again with a null location provider only if the earlier load
                // did not complete.
                SetupCultureInfo("EN");

                if (!Singleton<ClientSettingsEngine>.Instance.IsLoaded)
                {
                    LoadClientSettings(null);
                }

                MessageDialogs.CustomLogo = ResourceStrings.GetString("BACKUP_AGENT_LOGO");
                MessageDialogs.ShowErrorMessage(ResourceStrings.GetString("SETTINGS_PATH_NOT_FOUND"), true);
                System.Windows.Forms.Application.Exit();
                return;
			}

            // remoteSettings is definitely assigned here, because every catch branch returns.
            DiagnosticsService.ForceCreateDiagnosticsService(remoteSettings.Diagnostics);

            // The restart registration runs only when the Windows major version is 6 or later. It
            // passes the current command line and flags of 0.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                Win32Native.RegisterApplicationRestart(Environment.CommandLine, 0);
            }

            SetupCultureInfo(Singleton<ClientSettingsEngine>.Instance.Settings.Language);

            MessageDialogs.CustomLogo = ResourceStrings.GetString("BACKUP_AGENT_LOGO");

            // Without a temp directory in the remote settings, the client mode never runs and only
            // a message is shown.
            if (remoteSettings.TempDirectory != null)
            {
                RunClient(new List<string>(arguments));
            }
            else
            {
                MessageBox.Show(ResourceStrings.GetString("NO_SETTINGS_MESSAGE"));
            }

            // RestartRequired is set elsewhere while the client runs. It is reset before
            // Application.Restart starts the new process.
            if (RestartRequired)
            {
                RestartRequired = false;
                System.Windows.Forms.Application.Restart();
            }
        }

        private static bool IsSingleApplicationInstance()
        {
            bool firstInstance;
            try
            {
                // The WorldSid full-control rule lets processes of any account open the same named
                // mutex. The "Global\" prefix makes the name shared across sessions.
                MutexSecurity securitySettings = new MutexSecurity();
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                MutexAccessRule rule = new MutexAccessRule(everyone, MutexRights.FullControl, AccessControlType.Allow);
                securitySettings.AddAccessRule(rule);
                // The mutex is requested with initial ownership. firstInstance is true only if
                // this call created it. The handle is kept in a static field so it stays
                // referenced for the life of the process.
                singleInstance = new Mutex(true, "Global\\GarneVio.SingleMutex", out firstInstance, securitySettings);
            }
            catch (Exception)
            {
                // Any failure to create or open the mutex counts as "not first", which leads Run
                // to refuse the start.
                firstInstance = false;
            }
            FirstInstance = firstInstance;
            return firstInstance;
        }

        /// <summary>
        /// Both files are looked up in the client application-data folder. The exception lists
        /// every missing name; for example, if both are absent it carries two entries.
        /// </summary>
        private static void CheckIsSettingsPresented()
        {
            string clientSettingsFileName = "ClientSettings.xml";
            string serviceSettingsFileName = "ServiceSettings.xml";
            string appDataPathFolderName = Win32Helper.GetClientApplicationData();
            List<string> missingFiles = new List<string>();

            if (!File.Exists(Path.Combine(appDataPathFolderName, clientSettingsFileName)))
            {
                missingFiles.Add(clientSettingsFileName);
            }

            if (!File.Exists(Path.Combine(appDataPathFolderName, serviceSettingsFileName)))
            {
                missingFiles.Add(serviceSettingsFileName);
            }

            if (missingFiles.Count > 0)
            {
                throw new SettingsNotFoundException(missingFiles);
            }
        }

        public static void CheckIsDllPresented()
        {                        
            // If the install registry key is missing, this throws an ApplicationException, which
            // Run handles as the "settings path not found" case.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OnlineBackupClient");
            if(key == null)
            {
                throw new ApplicationException(@"SOFTWARE\OnlineBackupClient key not found");
            }
            string installationPath;
            try
            {
                // The key is closed in finally even if reading InstallationPath fails.
                installationPath = key.GetValue("InstallationPath").ToString();
            }
            finally
            {
                key.Close();
            }
            string fileName = Path.Combine(installationPath,"AlphaFS.dll");

            if (!File.Exists(fileName))
            {
                throw new DllNotFoundException();
            }            
        }

        private static void InitExceptionHandlers()
        {
            // Unregistered exception types fall back to the show-and-exit handler. Socket,
            // service-not-found and service-start failures share the unreachable-destination
            // handler.
            ExceptionHandler.DefaultExceptionHandler = (ExceptionHandlersStorage.ShowExceptionAndExitHandler);
            ExceptionHandler.Catcher.Register(typeof(SocketException), ExceptionHandlersStorage.DestinationIsUnreachableHandler);
            ExceptionHandler.Catcher.Register(typeof(SeviceNotFoundException), ExceptionHandlersStorage.DestinationIsUnreachableHandler);
            ExceptionHandler.Catcher.Register(typeof(ServiceStartException), ExceptionHandlersStorage.DestinationIsUnreachableHandler);
            ExceptionHandler.Catcher.Register(typeof(TypeInitializationException), ExceptionHandlersStorage.TypeInitializationExceptionHandler);
        }

        private static void LoadClientSettings(SettingLocationProviderHandler providerHandler)
        {
            // The location provider must be assigned before Load, since Load runs on the engine
            // singleton that Run later reads.
            Singleton<ClientSettingsEngine>.Instance.SettingsLocation = providerHandler;
            Singleton<ClientSettingsEngine>.Instance.Load();
        }

        private static void SetupCultureInfo(string language)
        {
            // Both the formatting culture and the UI culture of the current thread are set from
            // the same culture name.
            string culture = ClientCulture.GetCultureInfo(language);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        }

        private static void InitCommunicationFramework()
        {
            try
            {
                // A single remote call serves as a connectivity probe. Its result is ignored, and
                // any exception, fault or otherwise, triggers a reconnect.
                ApplicationManager.Proxy.RemoteService.IsUpdateAvailable();
            }
            catch (FaultException<RemoteServiceProxyFaultException>)
            {
                Singleton<ApplicationManager>.Instance.ReconnectToService();
            }
            catch (Exception)
            {
                Singleton<ApplicationManager>.Instance.ReconnectToService();
            }
        }

        #region Registry work area

        private static bool IsExistNonFirstStartupKey()
        {
            bool result = false;

            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software");
            
            if (registryKey != null)
            {   
                using (registryKey)
                using (RegistryKey subKey = registryKey.OpenSubKey("OnlineBackupClient"))
                {
                    // The result is true only when the subkey exists and holds a NonFirstStartup
                    // value, whatever that value is.
                    result = (subKey != null ) && (subKey.GetValue(NonFirstStartupKey) != null);
                }
            }

            return result;
        }

        /// <summary>
        /// The registry permission is asserted for the write to HKLM. The subkey is opened
        /// writable, and nothing is written if it does not exist.
        /// </summary>
        [RegistryPermissionAttribute(SecurityAction.Assert)]   
        private static void CreateNonFirstStartupKey()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software");

            if (registryKey != null)
            {
                using (registryKey)
                using (RegistryKey subKey = registryKey.OpenSubKey("OnlineBackupClient",true))
                {
                    if (subKey != null)
                    {
                        subKey.SetValue(NonFirstStartupKey, 1);
                    }
                }
            }
        }

        #endregion

        private static void RunClient(List<string> arguments)
        {
            // Checks run in a fixed order: no arguments, /task, help, then /debugWindow. Arguments
            // matching none of these also start the normal UI.
            if (arguments.Count == 0)
            {
                ApplicationManager.Run();
            }
            else if (arguments.Contains(KeyTask))
            {
                int keyIndex = arguments.IndexOf(KeyTask);
                // With ["/task","abc"], keyIndex is 0 and 1 < 2, so task "abc" runs. A trailing
                // "/task" with no GUID runs nothing.
                if (keyIndex >= 0 && keyIndex + 1 < arguments.Count)
                {
                    string taskGuid = arguments[keyIndex + 1];
                    ApplicationManager.RunBackupTask(taskGuid);
                }
            }
            else if (arguments.Contains(KeyHelp) || arguments.Contains(KeyQuestionMark))
            {
                System.Windows.Forms.MessageBox.Show(
                    ResourceStrings.GetString("CONSOLE_HELP_MESSAGE"),
                    ResourceStrings.GetString("CONSOLE_HELP_CAPTION"));
            }
            else if (arguments.Contains(KeyTestComplete))
            {
                MainForm.ActivateDebugWindow = true;
                ApplicationManager.Run();
            }
            else
            {
                ApplicationManager.Run();
            }

            // Exit runs after every branch, including help and a /task that did nothing.
            ApplicationManager.Exit(true);
        }

        #region Fields

        public static SplashFormProviderService SplashForm;
        private static Mutex singleInstance;

        private const string NonFirstStartupKey = "NonFirstStartup";

        #endregion
    }
}
