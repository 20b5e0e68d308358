/*
 * Supplies the data tab's bound captions and the map-drive button visibility, all filled once in
 * the constructor from resource strings and the remote settings' user profile. The properties are
 * plain auto-properties without change notification, so values assigned after binding do not reach
 * the controls.
 */
#region Libraries

using System.Windows;
using System.Windows.Threading;
using GarneVio.Client.Views;
using GarneVio.Resources;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Client.Forms.Facade;
using GarneVio.Business.Scheduler.Abstract;

#endregion

namespace GarneVio.Client.Wpf.Backup
{
    public class DataTabUserControlViewModel : DependencyObject
    {
        public string DataCaption { get; set; }
        public string NetworkDrives { get; set; }
        public string MapDrive { get; set; }

        public string NumberCaption { get; set; }

        public string SizeCaption { get; set; }

        public Visibility IsButtonMapDriveVisible { get; set; }

        public DataTabUserControlViewModel()
        {
            Localize();
            SetMapDriveVisibility();
        }

        private void SetMapDriveVisibility()
        {
            // Only the Advanced profile shows the button. Every other profile gets Collapsed,
            // which takes no layout space.
            bool show = UserProfileTypes.Advanced == RemoteServiceSettings.Settings.UserProfile;
            IsButtonMapDriveVisible = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Load the correct strings for the given UI elements
        /// </summary>
        private void Localize()
        {
            DataCaption = ResourceStrings.GetString("DATA_TAB_TEXT");
            NetworkDrives = ResourceStrings.GetString("BTN_NETWORK_DRIVES");
            NumberCaption = ResourceStrings.GetString("TASK_NBFILES");
            SizeCaption = ResourceStrings.GetString("TASK_SIZE");
        }
    }
}
