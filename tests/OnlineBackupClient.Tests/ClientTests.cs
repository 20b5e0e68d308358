/*
 * Runs the client against the service and backup server that ServiceFixture starts for the service
 * collection. Every class in that collection shares one service and one ApplicationManager
 * connection, and xUnit runs them one after another. ApplicationManagerTests goes through
 * ApplicationManager's proxy and the settings and account engines: start-up, running tasks,
 * editing the task list and settings, changing the password and mailing an error report.
 * ScreenTests builds the client's WinForms views over the same service and reads their controls by
 * name. Work the service does asynchronously is awaited with ServiceFixture.Until, which polls for
 * up to a minute.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Common;
using GarneVio.Business.Reporter;
using GarneVio.Business.RestoreTask;
using GarneVio.Client;
using GarneVio.Client.Common.Utils;
using GarneVio.Client.Facade;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Views.Main;
using GarneVio.Entities;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using Xunit;

namespace OnlineBackupClient.Tests
{
    /// <summary>ApplicationManager's calls to the service, as the client's jobs make them.</summary>
    [Collection("service")]
    public class ApplicationManagerTests
    {
        private readonly ServiceFixture service;

        public ApplicationManagerTests(ServiceFixture service)
        {
            this.service = service;
        }

        private sealed class Observer : IObserver
        {
            public string Mode;
            /// <summary>
            /// Records only the first mode it receives; later updates leave Mode unchanged.
            /// </summary>
            public void Update(ISubject subject, string mode, object data) { Mode = Mode ?? mode; }
        }

        [Fact]
        public void StartReadsTheServicesStatusSettingsAndAccount()
        {
            // The fixture's account must already be in the settings the client reads from the
            // service.
            Assert.Equal(ServiceFixture.User, RemoteServiceSettings.Settings.Account.UserName);
            // The allowed states are mapped through ResourceStrings, so RenderStatus must return
            // the localised text of one of these four.
            Assert.Contains(ClientApplicationStatus.RenderStatus(), new[] { "APPSTATE_ONLINE", "APPSTATE_OFFLINE", "APPSTATE_BACKUPING", "APPSTATE_FULL" }.Select(ResourceStrings.GetString));
            // The account arrives asynchronously, so RefreshAccount is retried until Account is no
            // longer null.
            ServiceFixture.Until(() => { Singleton<AccountInfoEngineClient>.Instance.RefreshAccount(); return Singleton<AccountInfoEngineClient>.Instance.Account != null; });
        }

        [Fact]
        public void TaskFromTheCommandLineRunsInTheServiceAndReportsBack()
        {
            var observer = new Observer();
            // Attached before the task runs, so no report notification is missed.
            ApplicationManager.Subject.Attach(observer);
            var task = service.NewTask("cmdline-task");
            // RunBackupTask takes the Id of the task as returned by the service, not its name.
            Assert.True(ApplicationManager.RunBackupTask(task.Id));
            // Waits first for a report for this task to appear in the service's list, then for the
            // client-side notification.
            ServiceFixture.Until(() => ApplicationManager.Proxy.RemoteService.GetReportEvents().Cast<ReportEvent>().Any(r => r.TaskId == task.Id));
            ServiceFixture.Until(() => observer.Mode == "report-item-added");
            ApplicationManager.Subject.Detach(observer);
        }

        [Fact]
        public void TaskListCreatesChangesAndDeletesTasks()
        {
            var remote = ApplicationManager.Proxy.RemoteService;
            // Asks the service for an unused name so the test does not clash with the tasks of
            // other tests.
            string name = remote.CreateNewTaskName();
            var task = service.NewTask(name);
            task.TaskDescription = "changed";
            // The same call adds or updates; passing the existing name updates the task that
            // NewTask saved.
            remote.AddOrUpdatePluginTask(task, name);
            Assert.Equal("changed", remote.GetTaskByName(name).TaskDescription);
            remote.DeleteTask(name);
            Assert.DoesNotContain(name, remote.GetAllTaskNames());
        }

        [Fact]
        public void RegistrationWizardSignsInAndSavesTheAccountThroughTheService()
        {
            var model = new RegistrationWizardModel();
            // Fills the model from the service, including the account user name checked next.
            model.RefreshSettings();
            Assert.Equal(ServiceFixture.User, model.RegistrationSettings.AccountSettings.UserName);
            // Needs the backup server to accept the stored account.
            Assert.NotNull(model.GetAccountInfoFromServer());
            model.SaveSettings();
            // Reloads from the service so the checks read what SaveSettings stored there rather
            // than the model's copy.
            RemoteServiceSettings.Load();
            Assert.True(RemoteServiceSettings.Settings.UserProfileValidated);
            Assert.Equal(ServiceFixture.User, RemoteServiceSettings.Settings.Account.UserName);
        }

        [Fact]
        public void OptionsAreWrittenBackToTheService()
        {
            RemoteServiceSettings.Settings.RetentionValue = 45;
            // Sends the settings to the service; the value must still be 45 afterwards.
            RemoteServiceSettings.Update();
            Assert.Equal(45, RemoteServiceSettings.Settings.RetentionValue);
        }

        [Fact]
        public void SettingsSetThroughThePropertyAreNotUndoneByTheNextUpdate()
        {
            // Adds one to the current value so the change is visible whatever earlier tests left
            // behind.
            int retention = RemoteServiceSettings.Settings.RetentionValue + 1;
            var edited = ApplicationManager.Proxy.RemoteService.GetServiceSettings();
            edited.RetentionValue = retention;
            // Replaces the whole Settings object with a copy fetched from the service. The
            // following Update must keep the new value rather than reverting to the object held
            // before.
            RemoteServiceSettings.Settings = edited;
            RemoteServiceSettings.Update();
            Assert.Equal(retention, RemoteServiceSettings.Settings.RetentionValue);
        }

        [Fact]
        public void ChangePasswordGoesThroughTheService()
        {
            var remote = ApplicationManager.Proxy.RemoteService;
            // The password is changed and then changed back, so later tests still sign in with the
            // fixture's password.
            Assert.Equal(ChangePasswordResult.Success, remote.TryChangePassword(ServiceFixture.User, ServiceFixture.Password, "secret2"));
            Assert.Equal(ChangePasswordResult.Success, remote.TryChangePassword(ServiceFixture.User, "secret2", ServiceFixture.Password));
        }

        [Fact]
        public void ErrorReportIsMailedThroughTheService()
        {
            // The report must include the exception message, which is later searched for in the
            // mailed files.
            string report = ErrorReportSystem.RetrieveErrorReport(new InvalidOperationException("boom"));
            Assert.Contains("boom", report);
            ApplicationManager.Proxy.RemoteService.SendEMail("BugReport", report);
            // The mail goes through the service to the backup server, which writes it into its
            // mail folder.
            ServiceFixture.Until(() => Directory.GetFiles(Path.Combine(service.ServerData, "mail")).Any(f => File.ReadAllText(f).Contains("boom")));
        }
    }

    /// <summary>The client's pure WinForms screens, over the service (needs an X display).</summary>
    [Collection("service")]
    public class ScreenTests
    {
        private readonly ServiceFixture service;

        public ScreenTests(ServiceFixture service)
        {
            this.service = service;
        }

        private static Control Find(Control parent, string name)
        {
            // Searches all descendants; Single fails unless exactly one control has that name.
            return parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void HomeShowsTheLastBackupAndTheNextRunFromTheService()
        {
            var task = service.NewTask("home-task");
            ApplicationManager.RunBackupTask(task.Id);
            // Waits for a report for this task and for the service to stop backing up, so the view
            // reads a finished run.
            ServiceFixture.Until(() => ApplicationManager.Proxy.RemoteService.GetReportEvents().Cast<ReportEvent>().Any(r => r.TaskId == task.Id) && !ApplicationManager.Proxy.RemoteService.GetAppStatus().IsBackuping);
            using (var home = new HomeView())
            {
                ((IView)home).Activated();
                Assert.Contains(((ListView)Find(home, "listViewTasks")).Items.Cast<ListViewItem>(), item => item.Text == "home-task");
                // The label is expected to hold a caption followed by ": " and a value.
                Assert.Contains(": ", Find(home, "lblNextDateTime").Text);
            }
        }

        [Fact]
        public void HomeBannerKeepsTheLastStatusWhenTheServiceSettingsChange()
        {
            var task = service.NewTask("banner-task");
            // Removes the only file NewTask created, so the run backs up an empty folder; the
            // banner is still expected to show success.
            File.Delete(Path.Combine(service.Root, "banner-task", "a.txt"));
            ApplicationManager.RunBackupTask(task.Id);
            ServiceFixture.Until(() => ApplicationManager.Proxy.RemoteService.GetReportEvents().Cast<ReportEvent>().Any(r => r.TaskId == task.Id) && !ApplicationManager.Proxy.RemoteService.GetAppStatus().IsBackuping);
            using (var home = new HomeView())
            {
                ((IView)home).Activated();
                // Raises the settings-changed callback by hand; the banner must keep showing the
                // last run's status afterwards.
                ApplicationManager.Proxy.Callbacks.RaiseServiceSettingsChanged(RemoteServiceSettings.Settings);
                Assert.Equal(ResourceStrings.GetString("APP_STATUS_SUCCESSFULLY_COMPLETED"), Find(home, "lblLastBackupStatus").Text);
            }
        }

        [Fact]
        public void LogsAndReportsListTheServicesReports()
        {
            using (var view = new LogsAndReports())
            {
                ((IView)view).BeforeActivate();
                // One list item is expected per report held by the service.
                Assert.Equal(ApplicationManager.Proxy.RemoteService.GetReportEvents().Count, view.Reports.Items.Count);
            }
        }

        [Fact]
        public void RestoreViewListsTheServersFilesAndStartsTheRestore()
        {
            var account = RemoteServiceSettings.Settings.Account;
            string computer = RemoteServiceSettings.Settings.ComputerName, folder = Path.Combine(service.Root, "docs");
            // Sets up CommunicationService in the test process so it can upload to the server
            // directly.
            ApplicationManager.InitCommunicationService();
            // Creates the cryptography instance with the account's cache-encryption key, which
            // EncryptBlock below uses.
            BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(account, EncryptionTypeDefinition.CacheEncryption));
            var file = new FileInformation { Name = "b.txt", Path = folder, Size = 5, dateCreated = DateTime.UtcNow, dateChanged = DateTime.UtcNow };
            long bytes;
            // Uploads one encrypted file, as if backed up from this computer's docs folder, so the
            // restore view has something to list. Size 5 matches the five bytes encrypted as its
            // data.
            CommunicationService.Service.UploadBatchWithRetentionValueEx(out bytes, new[] { new BatchFileItem { fileOnClient = file, ComputerName = computer, KeyUsedType = 1, EncryptionType = 1, ClientVersion = "4.5.0.0", DataSource = BackupCryptography.EncryptBlock(new byte[] { 1, 2, 3, 4, 5 }, true) } }, false, 30, DateTime.UtcNow);

            using (var view = new SystemView())
            {
                view.RefreshView();
                // The tree is walked from the first root node one path part at a time, and each
                // node is expanded before its children are searched.
                TreeNode node = view.Folders.Nodes[0];
                // Splits on both separators so either path style works; the empty part from a
                // leading separator is dropped.
                foreach (string part in folder.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    node.Expand();
                    node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == part);
                }

                view.Folders.SelectedNode = node;
                Assert.Equal("b.txt", view.Files.Items[0].Text);
                view.Files.Items[0].Selected = true;
                string target = Directory.CreateDirectory(Path.Combine(service.Root, "restored")).FullName;
                // Restores the selected file to an alternative folder with overwriting on; the
                // file may land below target, hence the recursive search.
                view.StartRestore(new RestoreTask { LocationType = RestoreLocation.Alternative, LocationPath = target, Rules = OverwriteStatus.Overwrite });
                ServiceFixture.Until(() => Directory.GetFiles(target, "b.txt", SearchOption.AllDirectories).Any());
            }
        }

        [Fact]
        public void MissedBackupQuestionGivesTheChosenAnswer()
        {
            using (var window = new StartBackupWindow(ResellerResources.Instance, "missed"))
            {
                // Shown before its controls are used.
                window.Show();
                window.Controls.OfType<CheckBox>().Single().Checked = true;
                // Ticking the only checkbox and then clicking the Start Now button must give
                // YesToAll.
                window.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == ResourceStrings.GetString("START_NOW")).PerformClick();
                Assert.Equal(BackupRunAnswers.YesToAll, window.BackupRunAnswer);
            }
        }
    }
}
