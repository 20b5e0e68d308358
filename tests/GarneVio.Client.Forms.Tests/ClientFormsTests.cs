/*
 * Drives the Windows Forms client through its UI: the controller's view switching, the options
 * dialog, and the data explorer's check boxes for folders, shortcuts and Exchange stores. The
 * small Test types give the controller and the dialog controls under the names they look up, such
 * as pnlViews, Description, pnlMain and TempDirectory. TestSettings has a field named like the
 * options page's text box. Each explorer test shows its DataExplorer on a real form and sets the
 * properties it reads. It then acts on one node or item and checks the selected path or the
 * resource lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Explorer;
using GarneVio.Client.Explorer.Enums;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Options.Facade;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.XPTaskBar;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Plugins;
using GarneVio.Plugins.ExchangeServer;
using Xunit;

namespace GarneVio.Client.Forms.Tests
{
    /// <summary>
    /// Records the last view the controller activates; the tests reach it by casting the form that
    /// Controller.StartUp returns.
    /// </summary>
    public class TestMainForm : Form, IMainForm
    {
        public string Activated;
        public TestMainForm()
        {
            Controls.Add(new Panel { Name = "pnlViews", Dock = DockStyle.Fill });
            Controls.Add(new DescriptionPanel { Name = "Description", Dock = DockStyle.Top });
        }
        public void ActivateView(string view) { Activated = view; }
        public void DeactivateView(string view) { }
        public bool CanExecuteTask(Task task) { return false; }
        public void ExecuteTask(Task task) { }
        public void SetViewEnabled(string viewName, bool enabled) { }
    }

    public class TestView : UserControl
    {
        public readonly Panel Main = new Panel { Name = "pnlMain" };
        public TestView() { Controls.Add(Main); }
    }

    public class TestOptionsPage : UserControl
    {
        public TestOptionsPage()
        {
            var panel = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };
            panel.Controls.Add(new TextBox { Name = "TempDirectory" });
            Controls.Add(panel);
        }
    }

    public class TestSettings
    {
        /// <summary>
        /// The starting value that the dialog test expects to see in the text box and, after a
        /// cancel, still in the field.
        /// </summary>
        public string TempDirectory = "/tmp/old";
    }

    public class ClientFormsTests
    {
        [Fact]
        public void ControllerStartsAtHomeAndGoesToAViewByItsTask()
        {
            Form main = Controller.StartUp();
            Assert.Equal("home", Controller.ActiveView);

            // Runs the task named logs from the home view, which switches the active view.
            Controller.TasksController.ExecuteTask("home", "logs");

            Assert.Equal("logs", Controller.ActiveView);
            Assert.Equal("logs", ((TestMainForm)main).Activated);
            // The view's own pnlMain panel, not a copy, must end up as the only control inside the
            // main form's pnlViews.
            Assert.Same(((TestView)Controller.GetViewInstance("logs")).Main, main.Controls["pnlViews"].Controls.Cast<Control>().Single());
            Assert.Equal("Logs and reports", ((DescriptionPanel)main.Controls["Description"]).lblHeading.Text);
        }

        [Theory]
        [InlineData(true, "/tmp/new")]
        [InlineData(false, "/tmp/old")]
        public void OptionsDialogWritesTheSettingsBackOnlyWhenAccepted(bool accept, string expected)
        {
            var settings = new TestSettings();
            string shown = null;
            // CallOptionsDialog blocks in a modal loop, so a Windows Forms timer, whose Tick runs
            // on that same UI thread, looks for the dialog every 200 ms. Once it finds the dialog,
            // it stops itself, edits the text box and presses OK or Cancel.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // While no open form is modal, the tick returns and waits for the next one.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Stop();
                var box = (TextBox)dialog.Controls.Find("TempDirectory", true)[0];
                shown = box.Text;
                box.Text = "/tmp/new";
                ((Button)(accept ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
            };
            timer.Start();

            bool result = OptionsDialogController.CallOptionsDialog(settings);

            Assert.Equal("/tmp/old", shown);
            Assert.Equal(accept, result);
            // Accepting writes /tmp/new into the field; cancelling leaves /tmp/old even though the
            // box was edited.
            Assert.Equal(expected, settings.TempDirectory);
        }

        [Fact]
        public void DataExplorerShowsTriStateChecksAndWritesTheChoiceToTheResources()
        {
            string root = Path.Combine(Path.GetTempPath(), "explorer" + Guid.NewGuid().ToString("N").Substring(0, 8));
            foreach (string dir in new[] { "a/a1", "b", "c" })
                Directory.CreateDirectory(Path.Combine(root, dir));
            var resources = new List<ResourceItem> { new ResourceItem(Path.Combine(root, "a"), ResourceType.Folder) };
            var explorer = new DataExplorer(new SettingsAdapter(() => UserProfileTypes.Professional, () => false, () => false, () => false, () => false)) { Dock = DockStyle.Fill };
            var form = new Form();
            form.Controls.Add(explorer);
            form.Show();
            try
            {
                explorer.PluginResourceTypeChanged += type => { };
                explorer.Resources = resources;
                explorer.Url = new ComboBox();
                explorer.AddNetworkPlace(ShellDll.CSIDL.NETWORK);
                explorer.AddFolderToHide(ShellDll.CSIDL.NETWORK);
                explorer.ForceResourcesRefresh = true;
                explorer.StartUpDirectory = StartupFolder.DesktopDirectory;

                explorer.GoToFolder(root);

                Assert.Equal(root, explorer.GetSelectedPath());
                TreeNode folder = ((TreeView)explorer.Controls.Find("folderView", true)[0]).SelectedNode;
                Func<string, TreeNode> child = name => folder.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
                // Only folder a is a resource, so a is Checked, b is Unchecked, and root, with one
                // of its three children chosen, is Indeterminate.
                Assert.Equal(CheckBoxStates.Indeterminate, ((CShItem)folder.Tag).CheckBoxState);
                Assert.Equal(CheckBoxStates.Checked, ((CShItem)child("a").Tag).CheckBoxState);
                Assert.Equal(CheckBoxStates.Unchecked, ((CShItem)child("b").Tag).CheckBoxState);

                // Checking b's node must mark the task as modified and add b to the same list as a
                // Folder; c, left unchecked, stays out.
                child("b").Checked = true;

                Assert.True(explorer.TaskModified);
                Assert.Contains(resources, r => r.Name == Path.Combine(root, "b") && r.Type == ResourceType.Folder);
                Assert.DoesNotContain(resources, r => r.Name == Path.Combine(root, "c"));
            }
            finally
            {
                form.Close();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void OpeningAShortcutWithoutALocalTargetLeavesTheExplorerInItsFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "explorer" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(root);
            // A shortcut file of zero-filled bytes, so it names no target on the disk.
            File.WriteAllBytes(Path.Combine(root, "printers.lnk"), new byte[0x4C]);
            var explorer = new DataExplorer(new SettingsAdapter(() => UserProfileTypes.Professional, () => false, () => false, () => false, () => false)) { Dock = DockStyle.Fill };
            var form = new Form();
            form.Controls.Add(explorer);
            form.Show();
            try
            {
                explorer.PluginResourceTypeChanged += type => { };
                explorer.Resources = new List<ResourceItem>();
                explorer.Url = new ComboBox();
                explorer.AddNetworkPlace(ShellDll.CSIDL.NETWORK);
                explorer.ForceResourcesRefresh = true;
                explorer.StartUpDirectory = StartupFolder.DesktopDirectory;
                explorer.GoToFolder(root);
                var filesView = (ListView)explorer.Controls.Find("filesView", true)[0];
                filesView.Items.Cast<ListViewItem>().Single(i => i.Text.StartsWith("printers")).Selected = true;

                // Calls the list view's protected OnDoubleClick by reflection, as a user's
                // double-click on the selected shortcut would; the explorer must stay in root.
                typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(filesView, new object[] { EventArgs.Empty });

                Assert.Equal(root, explorer.GetSelectedPath());
            }
            finally
            {
                form.Close();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CheckingTheLastExchangeStoreOfAGroupKeepsTheOtherGroupsScheduled()
        {
            // Unlike the other explorer tests, the second setting here returns true.
            var explorer = new DataExplorer(new SettingsAdapter(() => UserProfileTypes.Professional, () => true, () => false, () => false, () => false)) { Dock = DockStyle.Fill };
            var form = new Form();
            form.Controls.Add(explorer);
            form.Show();
            try
            {
                Func<PluginBackupItem, string, CheckBoxStates, TreeNode> node = (item, path, state) =>
                {
                    item.FullPath = path;
                    item.CheckBoxState = state;
                    return new TreeNode(path) { Tag = item };
                };
                // Server EX holds group SG1, whose store S1 is checked and S2 is not, and group
                // SG10, which is checked as a whole.
                TreeNode server = node(new ESEBackupNodeTree(), "EX", CheckBoxStates.AccessDenied);
                TreeNode group = node(new ESEBackupInfo(), @"EX\SG1", CheckBoxStates.ChildrenChecked);
                group.Nodes.Add(node(new ESEDatabaseBackupInfo { Flags = 16 }, @"EX\SG1\S1", CheckBoxStates.Checked));
                TreeNode store = node(new ESEDatabaseBackupInfo { Flags = 16 }, @"EX\SG1\S2", CheckBoxStates.Unchecked);
                group.Nodes.Add(store);
                server.Nodes.Add(group);
                server.Nodes.Add(node(new ESEBackupInfo(), @"EX\SG10", CheckBoxStates.Checked));
                // The resource list starts with store S1 and the whole group SG10.
                explorer.ExchangeStoreResources = new ArrayList { @"EX\SG1\S1", @"EX\SG10" };
                var folderView = (TreeView)explorer.Controls.Find("folderView", true)[0];
                folderView.Nodes.Add(server);
                folderView.SelectedNode = group;

                // Checking S2 completes SG1, so its stores give way to the group path; SG10, whose
                // path begins with the text EX\SG1, must stay in the list.
                store.Checked = true;

                // The list is sorted because only its contents are checked, not their order.
                Assert.Equal(new[] { @"EX\SG1", @"EX\SG10" }, explorer.ExchangeStoreResources.Cast<string>().OrderBy(p => p));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
