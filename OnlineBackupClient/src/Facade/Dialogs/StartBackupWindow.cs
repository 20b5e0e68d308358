/*
 * Asks whether a missed backup task starts now: Start now or Skip, for this task or, with "apply to
 * all", for every missed task.
 */
using System.Windows.Forms;
using GarneVio.Entities;
using GarneVio.Resources;

namespace GarneVio.Client.Facade
{
    public class StartBackupWindow : Form
    {
        /// <summary>
        /// Its state at click time decides whether a button gives its single answer or its
        /// apply-to-all answer.
        /// </summary>
        private readonly CheckBox chkApplyToAll = new CheckBox { Dock = DockStyle.Top, Height = 30 };

        public StartBackupWindow(ResellerResources resources, string taskName)
        {
            Text = resources.Title;
            Icon = resources.GetTrayIcon("App.ico");
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(420, 130);
            chkApplyToAll.Text = ResourceStrings.GetString("APPLYTOALL");
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            // With right-to-left flow the first button added sits rightmost, so Skip appears to
            // the right of Start now.
            buttons.Controls.Add(NewButton("SKIP", BackupRunAnswers.No, BackupRunAnswers.NoToAll));
            buttons.Controls.Add(NewButton("START_NOW", BackupRunAnswers.Ok, BackupRunAnswers.YesToAll));
            // Controls docked Top that are added later are placed above earlier ones, so the label
            // shows above this check box.
            Controls.Add(chkApplyToAll);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 50, Text = ResourceStrings.GetString("START_BACKUP_OF_MISSED_TASKS") + ": " + taskName });
            Controls.Add(buttons);
        }

        /// <summary>
        /// Keeps its default value if the window closes without a button click.
        /// </summary>
        public BackupRunAnswers BackupRunAnswer { get; private set; }

        private Button NewButton(string textKey, BackupRunAnswers answer, BackupRunAnswers answerToAll)
        {
            var button = new Button { Text = ResourceStrings.GetString(textKey), AutoSize = true };
            button.Click += (s, e) =>
            {
                // For example, Start now with the box checked gives YesToAll, and Skip with it
                // unchecked gives No.
                BackupRunAnswer = chkApplyToAll.Checked ? answerToAll : answer;
                // Setting DialogResult on a modal window closes it, and ShowDialog returns OK.
                DialogResult = DialogResult.OK;
            };
            return button;
        }
    }
}
