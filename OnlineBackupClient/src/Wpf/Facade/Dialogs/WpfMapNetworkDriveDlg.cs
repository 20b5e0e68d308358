/*
 * Maps a network share to a drive letter, through the service (which backs it up), and hands the
 * mapping to the task once the service has mapped it.
 */
using System.Windows;
using System.Windows.Controls;
using GarneVio.Business.NetworkDriveMap;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Facade;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Builds a small dialog in code: a drive-letter list and three inputs, each under a localized
    /// label, plus one default button. Pressing the button, or Enter since IsDefault is set, sends
    /// the entered mapping to the remote service. Only when the service returns no error does the
    /// dialog close with DialogResult true; the caller can then read the same values back through
    /// GetNetworkDriveParams.
    /// </summary>
    public sealed class WpfMapNetworkDriveDlg : BaseWindow
    {
        private readonly ComboBox cbDrive = new ComboBox();
        private readonly TextBox tbSource = new TextBox(), tbLogin = new TextBox();
        private readonly PasswordBox pbPassword = new PasswordBox();

        public WpfMapNetworkDriveDlg()
        {
            Title = ResourceStrings.GetString("MAPDRIVECAPTION");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Letters run from D through Z, so A, B and C are not offered. Each item is a string
            // such as "Z:", and that exact string is what the mapping carries as Drive.
            foreach (char letter in "DEFGHIJKLMNOPQRSTUVWXYZ") cbDrive.Items.Add(letter + ":");
            // Preselects the last item, "Z:".
            cbDrive.SelectedIndex = cbDrive.Items.Count - 1;
            var panel = new StackPanel { Margin = new Thickness(10), MinWidth = 300 };
            AddRow(panel, "DRIVELETTER", cbDrive);
            AddRow(panel, "NETWORKSOURCE", tbSource);
            AddRow(panel, "LBLUSERNAME", tbLogin);
            AddRow(panel, "LBLPASSWORD", pbPassword);
            var ok = new Button { Content = ResourceStrings.GetString("BTN_MAPDRIVE_NAME"), IsDefault = true, Margin = new Thickness(0, 10, 0, 0) };
            ok.Click += (s, e) => MapDrive();
            panel.Children.Add(ok);
            Content = panel;
        }

        public MapDriveInfo GetNetworkDriveParams()
        {
            // Reads the controls at call time, so a call after a successful map returns exactly
            // what was sent. Drive is null if nothing is selected.
            return new MapDriveInfo { Drive = (string)cbDrive.SelectedItem, NetworkSource = tbSource.Text, Login = tbLogin.Text, Password = pbPassword.Password };
        }

        private static void AddRow(Panel panel, string labelKey, Control control)
        {
            panel.Children.Add(new Label { Content = ResourceStrings.GetString(labelKey) });
            panel.Children.Add(control);
        }

        private void MapDrive()
        {
            // A null or empty result means success. Any other string is the service's error text,
            // which is passed as the argument of the localized CANNOTMAPDRIVE format.
            string error = ApplicationManager.Proxy.RemoteService.TryMapDrive(GetNetworkDriveParams());
            if (!string.IsNullOrEmpty(error))
            {
                MessageDialogs.ShowErrorMessage(string.Format(ResourceStrings.GetString("CANNOTMAPDRIVE"), error));
                return;
            }

            // Setting DialogResult closes a window shown with ShowDialog. On failure this line is
            // not reached, so the dialog stays open and the user can correct the inputs.
            DialogResult = true;
        }
    }
}
