/*
 * The "options" view: shows the options dialog (the options-configuration section) over the
 * service's settings; accepting sends them to the service, cancelling reloads them. Then home.
 */
using System.Windows.Forms;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Options.Facade;

namespace GarneVio.Client.Views.Main
{
    public class OptionsTabView : UserControl, IView
    {
        private readonly Panel pnlMain = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };

        public OptionsTabView()
        {
            Controls.Add(pnlMain);
        }

        /// <summary>Another account was set up: the options show its settings from now on.</summary>
        public void UserHasBeenChanged()
        {
            RemoteServiceSettings.Load();
        }

        public bool ShowOptions()
        {
            bool accepted = OptionsDialogController.CallOptionsDialog(RemoteServiceSettings.Settings);
            if (accepted) RemoteServiceSettings.Update();
            else RemoteServiceSettings.Load();
            return accepted;
        }

        bool IView.CanActivate(bool onActivation) { return true; }
        void IView.BeforeActivate() { }

        void IView.Activated()
        {
            BeginInvoke((MethodInvoker)(() =>
            {
                ShowOptions();
                Controller.GoHome();
            }));
        }

        bool IView.CanDeactivate(bool onDeactivation) { return true; }
        void IView.Deactivated() { }
    }
}
