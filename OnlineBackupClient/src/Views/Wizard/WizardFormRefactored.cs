/*
 * The registration wizard's window: the page title on top, the pages in pnlViews, and Back,
 * Next/Finish and Cancel, which go to the wizard's presenter.
 */
using System.Windows.Forms;
using GarneVio.Client.Forms.Attributes;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard
{
    [ViewsContainer("pnlViews")]
    public class WizardFormRefactored : Form, IWizardMainView
    {
        private readonly Label lblInfo = new Label { Dock = DockStyle.Top, Height = 40, Font = new System.Drawing.Font("Segoe UI", 12f) };
        private readonly Panel pnlViews = new Panel { Dock = DockStyle.Fill };
        private readonly Button btnBack = new Button(), btnNext = new Button(), btnCancel = new Button();
        /// <summary>
        /// Null until the Presenter setter runs, and the button handlers use it on click, so it
        /// must be set before the user can press them.
        /// </summary>
        private WizardMainViewPresenter presenter;

        public WizardFormRefactored()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            // With RightToLeft flow the first control added sits rightmost, so the buttons appear
            // as Back, Next, Cancel.
            buttons.Controls.AddRange(new Control[] { btnCancel, btnNext, btnBack });
            // pnlViews is added first, so the Top and Bottom docked title and buttons take their
            // edges and pnlViews fills what remains.
            Controls.AddRange(new Control[] { pnlViews, buttons, lblInfo });
            Text = ResourceStrings.GetString("REGISTRATIONWIZARD");
            Icon = ResellerResources.Instance.GetTrayIcon("App.ico");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(600, 440);
            btnBack.Text = ResourceStrings.GetString("BACKBUTTON");
            btnCancel.Text = ResourceStrings.GetString("CANCELBUTTON");
            btnBack.Click += (s, e) => presenter.OnBack();
            btnNext.Click += (s, e) => presenter.OnNext();
            btnCancel.Click += (s, e) => presenter.OnCancel();
            // Starting in FirstStep disables Back and gives Next its next text before any state
            // change arrives.
            State = WizardState.FirstStep;
        }

        /// <summary>
        /// Setting this links both ways: the presenter's View becomes this form, so its message and
        /// state handlers update it.
        /// </summary>
        public WizardMainViewPresenter Presenter { set { presenter = value; presenter.View = this; } }

        public string InfoMessage { set { lblInfo.Text = value; } }

        public WizardState State
        {
            set
            {
                btnBack.Enabled = value != WizardState.FirstStep;
                btnNext.Text = ResourceStrings.GetString(value == WizardState.LastStep ? "RW_FINISHBUTTON" : "RW_NEXTBUTTON");
            }
        }

        public void SetDialogResult(DialogResult result) { DialogResult = result; }
    }
}
