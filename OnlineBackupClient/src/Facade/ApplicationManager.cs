/*
 * The desktop client as one application: its connection to the service (Proxy, with the service's
 * callbacks), the subject its screens observe, its start (Run: the registration wizard when no
 * account is set, then the main window), a task run from the command line, and its exit.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Entities.Settings;
using GarneVio.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.RemoteServiceProxy;
using GarneVio.Resources;
using GarneVio.Service.Communication;

namespace GarneVio.Client.Facade
{
    public class ApplicationManager
    {
        private static RemoteServiceDefaultProxy proxy;
        private static RegistrationWizardController registrationWizardController;

        /// <summary>Notifies the screens: "report-item-added", "backup-finished", "file-overwrite".</summary>
        public static readonly INotifier Subject = new Subject(typeof(ApplicationManager).FullName);

        private ApplicationManager()
        {
        }

        public static RemoteServiceDefaultProxy Proxy
        {
            get
            {
                if (proxy == null) Initialize();
                return proxy;
            }
        }

        public static RegistrationWizardController RegistrationWizardController
        {
            get { return registrationWizardController ?? (registrationWizardController = new RegistrationWizardController()); }
        }

        /// <summary>Opens a new channel to the service and subscribes to its callbacks (Ping); the callbacks and their subscribers are kept.</summary>
        public static void Initialize()
        {
            var old = proxy;
            proxy = new RemoteServiceDefaultProxy(old == null ? CreateCallbacks() : old.Callbacks);
            if (old != null) old.Dispose();
            proxy.RemoteService.Ping();
        }

        private static RemoteServiceCallbacks CreateCallbacks()
        {
            var callbacks = new RemoteServiceCallbacks();
            callbacks.AppStatusChanged += status => ClientApplicationStatus.Status = status;
            callbacks.ReportAdded += () => Notify("report-item-added", null);
            callbacks.BackupProcessFinished += value => Notify("backup-finished", value);
            return callbacks;
        }

        /// <summary>Off the channel's thread: the screens marshal to the UI thread, which may be waiting on the service.</summary>
        private static void Notify(string mode, object data)
        {
            ThreadPool.QueueUserWorkItem(state => Subject.Notify(mode, data));
        }

        public void ReconnectToService()
        {
            Initialize();
        }

        public void RelaunchClient()
        {
            Process.Start(Application.ExecutablePath);
        }

        /// <summary>Shows the main window until the application exits; without an account, the registration wizard first.</summary>
        public static void Run()
        {
            if (RemoteServiceSettings.Settings.StartedWithoutAccountName && OnShowRegistrationWizard() != DialogResult.OK)
            {
                return;
            }

            InitCommunicationService();
            Singleton<AccountInfoEngineClient>.Instance.RefreshAccount();
            Form mainForm = Controller.StartUp();
            if (Bootstrap.SplashForm != null) Bootstrap.SplashForm.CloseSplash();
            Application.Run(mainForm);
        }

        /// <summary>Opens the client's own connection to the backup server, with the service's account, for browsing what it keeps.</summary>
        public static void InitCommunicationService()
        {
            ServiceSettings settings = RemoteServiceSettings.Settings;
            CommunicationService.InitCommunicationService(settings.Account.UserName, settings.Account.Password, settings.ServiceTimeOut,
                settings.Account.WebReference, settings.TrackLogsFolder, settings.TrackServerResponse);
        }

        /// <summary>Starts the task with that id in the service.</summary>
        public static bool RunBackupTask(string taskId)
        {
            var task = Proxy.RemoteService.GetAllTasks().GetTaskById(taskId);
            if (task == null)
            {
                MessageDialogs.ShowErrorMessage(ResourceStrings.GetString("SCHEDULE_TASK_NOT_EXISTS"), true);
                return false;
            }

            Proxy.RemoteService.StartBackupByName(task.TaskName);
            return true;
        }

        public static DialogResult OnShowRegistrationWizard()
        {
            return RegistrationWizardController.StartRegistration();
        }

        /// <summary>Ends the message loop and closes the channel; unless forced, the active view is shut down first.</summary>
        public static void Exit(bool force)
        {
            try
            {
                if (!force && Controller.ActiveView != null) Controller.ShutDown();
            }
            catch (Exception)
            {
            }

            if (proxy != null)
            {
                proxy.Dispose();
                proxy = null;
            }

            Application.ExitThread();
        }
    }
}
