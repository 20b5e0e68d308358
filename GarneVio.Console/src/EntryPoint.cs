/*
 * Runs the backup console as a single command per process and returns that command's exit code.
 * Main locks the shared settings against writes, then either loads ServiceSettings.xml from the
 * configured folder or builds defaults. Next it starts file paths, diagnostics and argument
 * parsing. Any task except Help then sets up the communication and e-mail services, fills the
 * account from the arguments, creates a fresh temp folder and logs in. Unless the task is Ping, it
 * then runs the requested command. Exceptions become command results with exit codes.
 * ProcessCommandRun turns the result into output and the exit code, then the temp folder is
 * removed and diagnostics is shut down.
 */
namespace GarneVio.Console
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using GarneVio.Client.Shared.IO;
    using GarneVio.ConsoleHelper;
    using GarneVio.ConsoleHelper.Base;
    using GarneVio.ConsoleHelper.Commands.Backup;
    using GarneVio.ConsoleHelper.Commands.Delete;
    using GarneVio.ConsoleHelper.Commands.Dir;
    using GarneVio.ConsoleHelper.Commands.Help;
    using GarneVio.ConsoleHelper.Commands.Login;
    using GarneVio.ConsoleHelper.Commands.Register;
    using GarneVio.ConsoleHelper.Commands.Restore;
    using GarneVio.ConsoleHelper.Commands.Signin;
    using GarneVio.ConsoleHelper.Exceptions;
    using GarneVio.ConsoleHelper.Exceptions.Handlers;
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.Entities.Settings;
    using GarneVio.KnownObjects.Framework;
    using GarneVio.Service.Communication;

    class EntryPoint
    {
        /// <summary>
        /// TempFolderName is the fallback subfolder under the settings folder, while SettingsFolder
        /// and TempFolder are keys read from the executable's appSettings.
        /// </summary>
        private const string TempFolderName = "Temp";
        private const string SettingsFolder = "SettingsFolder";
        private const string TempFolder = "TempFolder";

        [STAThread]
        static int Main(string[] args)
        {
            // Created first, so the second figure of every trace line counts from the very start
            // of Main.
            var consoleTracing = new ConsoleTracing();
            ICommandResult cmdResult = null;
            int exitCode;

            try
            {
                consoleTracing.Write();
                // Console can never be changes the settings.
                // If it changes it and service works in the same time they overwrites each other. 
                ServiceSettingsEngine.Instance.IsReadOnly = true;

                // The interval clock starts just before the settings lookup, so the first trace
                // measures only the settings load.
                consoleTracing.StartCounting();
                // An empty result means the settings folder is configured but holds no
                // ServiceSettings.xml. A missing config file or an empty SettingsFolder key throws
                // instead, and that exception lands in the general catch.
                var dir = GetSettingPath();

                // force console to use default settings
                if (string.IsNullOrEmpty(dir))
                {
                    // The defaults carry no machine identity, so the computer name is filled in
                    // from the current machine.
                    SetupDefaults();
                    // ReSharper disable PossibleNullReferenceException
                    ServiceSettingsEngine.Instance.Settings.SetComputerName(Environment.MachineName);
                    // ReSharper enable PossibleNullReferenceException
                }
                else
                {
                    // The engine receives a delegate that yields GetSettingPath rather than a
                    // fixed string, and then loads from it.
                    ServiceSettingsEngine.Instance.SettingsLocation =
                        () => new Func<string>(GetSettingPath);

                    ServiceSettingsEngine.Instance.Load();
                }

                consoleTracing.Trace("Settings load completed in: ");

                // This path comes from the config alone, so it is set even when defaults were used
                // because ServiceSettings.xml was absent.
                FilePathProvider.Init(GetSettingsPathFromConfig());
                consoleTracing.Trace("FilePathProvider initialized in: ");

                // This must follow the settings step, because it reads the Diagnostics section of
                // whichever settings were loaded or defaulted.
                DiagnosticsService.ForceCreateDiagnosticsService(
                    ServiceSettingsEngine.Instance.Settings.Diagnostics);

                consoleTracing.Trace("DiagnosticsService initialized in: ");

                var parser = new RequestParser(args);
                
                consoleTracing.Trace("Parser initialized in: ");

                // Help needs no server, so this branch skips every network service and the temp
                // folder.
                if (parser.Task != TaskType.Help)
                {
                    // The same reference, built from the /server argument, feeds both the
                    // communication and the e-mail services.
                    var serviceReferense = Helper.GetServiceReferense(parser.Server);
                    CommunicationService.InitCommunicationService(
                        parser.Login,
                        parser.Password,
                        ServiceSettingsEngine.Instance.Settings.ServiceTimeOut,
                        serviceReferense,
                        ServiceSettingsEngine.Instance.Settings.TrackLogsFolder,
                        ServiceSettingsEngine.Instance.Settings.TrackServerResponse
                        );

                    consoleTracing.Trace("Communication Service initialized in: ");
                    // The settings now hold a single new account, which is filled from the login,
                    // password and encryption key on the command line.
                    ServiceSettingsEngine.Instance.Settings.Users = new[] { new Account() };
                    ServiceSettingsEngine.Instance.Settings.Account.UserName = parser.Login;
                    ServiceSettingsEngine.Instance.Settings.Account.Password = parser.Password;
                    ServiceSettingsEngine.Instance.Settings.Account.SecretKey = parser.EncryptionKey;

                    // Each run gets its own numbered temp folder, which is deleted after the
                    // result is processed.
                    ServiceSettingsEngine.Instance.Settings.TempDirectory = GetTemporaryDirectoryPath();

                    ServiceSettingsEngine.Instance.Settings.Account.WebReference = Helper.GetServiceReferense(parser.Server);
                    EMailService.InitService(
                        ServiceSettingsEngine.Instance.Settings.Language,
                        ServiceSettingsEngine.Instance.Settings.ServiceTimeOut,
                        parser.Login,
                        parser.Password,
                        serviceReferense
                    );
                    consoleTracing.Trace("Service Settings initialized in: ");

                    // Login always runs first. Its result stands as the final result when it fails
                    // or when the task is Ping.
                    AbstractCommand command = new LoginCommand();
                    CommandParameters cmdParams = parser.GetSpecialLoginParams();

                    command.SetCommandParameters(cmdParams);
                    consoleTracing.Trace("Task initialized in: ");
                    cmdResult = command.Execute();
                    consoleTracing.Trace("Login completed in: ");

                    // Ping only checks that login works, so no further command runs for it.
                    if (cmdResult.IsSuccessful() && parser.Task != TaskType.Ping)
                    {
                        cmdResult = RunCommand(parser);
                        consoleTracing.Trace("Task completed in: ");
                    }
                }
                else
                {
                    AbstractCommand command = new HelpCommand();
                    // The help text receives the four-part assembly version.
                    var cmdParams = new HelpParameters(ApplicationVersion);
                    command.SetCommandParameters(cmdParams);
                    cmdResult = command.Execute();
                    consoleTracing.Trace("Help completed in: ");
                }
            }
            catch (UriFormatException ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.ModuleInfo, new object[0], ex);
                cmdResult = new CommandResult(ex);
                cmdResult.ExitCode = ErrorCode.ERROR_URI_FORMAT;
            }
            catch (System.Net.WebException ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.ModuleInfo, new object[0], ex);
                cmdResult = new CommandResult(ex);
                cmdResult.ExitCode = ErrorCode.ERROR_UNABLE_CONNECT;
            }
            catch (ArgumentNullException ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.ModuleInfo, new object[0], ex);
                cmdResult = new CommandResult(new VerifyException("/PASS"));
                cmdResult.ExitCode = ErrorCode.ERROR_VERIFY_PARAMETERS;
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.ModuleInfo, new object[0], ex);
                cmdResult = new CommandResult(ex);
            }
            finally
            {
                // This runs on success and failure alike: it prints the message or hands the
                // exception to the handler, and it fixes the returned code.
                exitCode = ProcessCommandRun(cmdResult);
                consoleTracing.Trace("Result processed in: ");
            }

            // clean up after sest non user errrors
            FileSystemHelper.DeleteDirectory(ServiceSettingsEngine.Instance.Settings.TempDirectory, true,
                                             null);

            // The exit code is logged before Exit is called, so the entry is written while
            // diagnostics is still running.
            DiagnosticsService.Instance.Log(DiagnosticLevel.ModuleInfo, String.Format("Exit Code: {0} ", exitCode));

            DiagnosticsService.Instance.Exit();

            consoleTracing.Trace("Cleanup completed in: ");
            
            return exitCode;
        }

        /// <summary>
        /// Returns application current version.
        /// (collects from current assembly)
        /// </summary>
        private static string ApplicationVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
            }
        }

        private static ICommandResult RunCommand(RequestParser parser)
        {
            // Commands are created on every call. Help and Ping never reach this method, because
            // Main handles them separately.
            var commands = new Hashtable();
            commands[TaskType.Backup] = new BackupCommand();
            commands[TaskType.Restore] = new RestoreCommand();
            commands[TaskType.Delete] = new DeleteCommand();
            commands[TaskType.Dir] = new DirCommand();
            commands[TaskType.Register] = new RegisterCommand();
            commands[TaskType.Signin] = new SigninCommand();

            // The parameters are built for the specific task, so each command gets only the
            // arguments that apply to it.
            CommandParameters cmdParams = parser.GetCommandParams(parser.Task);
            var cmd = (AbstractCommand) commands[parser.Task];

            cmd.SetCommandParameters(cmdParams);
            return cmd.Execute();
        }

        private static int ProcessCommandRun(ICommandResult cmdResult)
        {
            // The code stays ERROR_SUCCESS when the command succeeded, even if it produced no
            // message to print.
            int exitCode = ErrorCode.ERROR_SUCCESS;
            if (cmdResult.IsSuccessful())
            {
                string cmdResultMessage = cmdResult.Message;
                if (Helper.IsContainsData(cmdResultMessage))
                {
                    Console.WriteLine(cmdResultMessage);
                }
            }
            else
            {
                // A failed result without an explicit code, such as one from the general catch,
                // yields ERROR_UNKNOWN.
                exitCode = cmdResult.ExitCode == null ? ErrorCode.ERROR_UNKNOWN : cmdResult.ExitCode.Value;
                Exception exception = cmdResult.GetException();
                // The exception, not the exit code, decides what the handler reports.
                var exHandler = new ProcessException();
                exHandler.Process(exception);
            }
            return exitCode;
        }

        private static string GetSettingsPathFromConfig()
        {
            // The config file is the executable path plus ".config", for example "tool.exe" →
            // "tool.exe.config". The settings folder is resolved relative to the executable's
            // directory.
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string programPath = Path.GetDirectoryName(thisExe.Location);

            // ReSharper restore AssignNullToNotNullAttribute
            string configFileName = thisExe.Location + ".config";

            // ReSharper restore AssignNullToNotNullAttribute

            if (!File.Exists(configFileName))
            {
                throw new SettingsNotFoundException();
            }
            // Unlike GetSettingPath, this does not check the value or whether ServiceSettings.xml
            // exists.
            string settingsFolder = ConfigurationSettings.AppSettings[SettingsFolder];
            return Path.Combine(programPath, settingsFolder);
        }

        /// <summary>
        /// Return a folder where user settings are stored.
        /// </summary>
        /// <returns></returns>
        private static string GetSettingPath()
        {
            // This repeats the config checks of GetSettingsPathFromConfig, and also requires a
            // non-empty SettingsFolder value.
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string programPath = Path.GetDirectoryName(thisExe.Location);

            // ReSharper restore AssignNullToNotNullAttribute
            string configFileName = thisExe.Location + ".config";

            // ReSharper restore AssignNullToNotNullAttribute

            if (!File.Exists(configFileName))
            {
                throw new SettingsNotFoundException();
            }
            string settingsFolder = ConfigurationSettings.AppSettings[SettingsFolder];
            if (string.IsNullOrEmpty(settingsFolder))
            {
                throw new SettingsIncorrectException(SettingsFolder);
            }
            // When ServiceSettings.xml is missing, an empty string is returned, which Main treats
            // as the signal to use defaults.
            string configPath = Path.Combine(Path.Combine(programPath, settingsFolder), "ServiceSettings.xml");
            if (!File.Exists(configPath))
            {
                return String.Empty;
            }
            return Path.Combine(programPath, settingsFolder);
        }

        private static string GetTemporaryDirectoryPath()
        {
            // An absent or relative TempFolder value is replaced by the Temp subfolder of the
            // settings folder, because IsPathRooted is false for both.
            string tempFolder = ConfigurationSettings.AppSettings[TempFolder];
            if (!Path.IsPathRooted(tempFolder))
            {
                var settingsFolder = GetSettingsPathFromConfig();
                tempFolder = Path.Combine(settingsFolder, TempFolderName);
            }

            // The first unused number is chosen: if Temp\0 and Temp\1 exist, Temp\2 is created.
            // This keeps runs from sharing a folder.
            int tempSubFolder = 0;
            while (Directory.Exists(tempFolder + @"\" + tempSubFolder))
            {
                tempSubFolder++;
            }
            tempFolder = tempFolder + @"\" + tempSubFolder;
            Directory.CreateDirectory(tempFolder);
            return tempFolder;
        }

        /// <summary>
        /// Sets up default settings.
        /// </summary>
        private static void SetupDefaults()
        {
            // The engine is switched to defaults with no file location before CreateDefault builds
            // the settings.
            ServiceSettingsEngine.Instance.UseDefault = true;
            ServiceSettingsEngine.Instance.SettingsLocation = null;
            Singleton<ServiceSettingsEngine>.Instance.CreateDefault();

            // A fresh account is set so that Main can write the login details into it later.
            ServiceSettingsEngine.Instance.Settings.Account = new Account();

            // Status reports are turned off under default settings.
            ServiceSettingsEngine.Instance.Settings.SendBackupStatusReport = false;
            ServiceSettingsEngine.Instance.Settings.SendRestoreStatusReport = false;
        }
    }
}
