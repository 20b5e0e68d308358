/*
 * Provides a WPF navigation menu whose list items raise one event each, picked from the name of
 * the list box's selected item when the mouse button is released over it. Callers can also select
 * an item, or switch the backup and restore flags, by passing a string key. SetView, SetEnabled
 * and Localize each check dispatcher access. When called from another thread, they re-invoke
 * themselves synchronously on the UI thread, so the calling thread blocks until the update
 * finishes. The control is its own DataContext, so bindings in its markup resolve against its own
 * caption and flag properties.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using GarneVio.Resources;

namespace GarneVio.Client.WpfForms
{
    /// <summary>
    /// MenuControl.xaml
    /// </summary>
    public partial class MenuControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so both flags start as false, the default for bool, until
        /// SetEnabled or a setter changes them.
        /// </summary>
        public static readonly DependencyProperty BackupEnabledProperty =
            DependencyProperty.Register("BackupEnabled", typeof(bool), typeof(MenuControl));

        public static readonly DependencyProperty RestoreEnabledProperty =
            DependencyProperty.Register("RestoreEnabled", typeof (bool), typeof (MenuControl));

        #endregion

        #region Public Class Members

        public event EventHandler MenuHomeEvent;
        public event EventHandler MenuBackupEvent;
        public event EventHandler MenuRestoreEvent;
        public event EventHandler MenuReportsEvent;
        public event EventHandler MenuOptionsEvent;
        public event EventHandler MenuSupportEvent;
        public event EventHandler MenuAboutEvent;

        #endregion

        #region Public Properties

        /// <summary>
        /// These are plain properties that raise no change notification, so a value assigned after
        /// a binding has read it is not pushed to that binding.
        /// </summary>
        public string NavigationCaptionLocalized { get; set; }
        public string HomeCaptionLocalized { get; set; }
        public string LogsCaptionLocalized { get; set; }
        public string OptionsCaptionLocalized { get; set; }
        public string AboutCaptionLocalized { get; set; }
        public string SupportCaptionLocalized { get; set; }
        public string RestoreCaptionLocalized { get; set; }
        public string BackupCaptionLocalized { get; set; }

        public bool BackupEnabled
        {
            // GetValue returns a boxed object, and Convert.ToBoolean unboxes it to a bool.
            get { return Convert.ToBoolean(GetValue(BackupEnabledProperty)); }
            set { SetValue(BackupEnabledProperty, value); }
        }

        public bool RestoreEnabled
        {
            get { return Convert.ToBoolean(GetValue(RestoreEnabledProperty)); }
            set { SetValue(RestoreEnabledProperty, value); }
        }

        #endregion
        #region Constructors

        public MenuControl()
        {
            InitializeComponent();

            // Set before Localize fills the captions, so bindings on this control resolve to its
            // own properties.
            DataContext = this;

            Localize();
        }

        #endregion
        #region Public Class Methods

        /// <summary>
        /// The keys differ from the item names: "local" selects LbiBackup and "remote" selects
        /// LbiRestore. An unknown key leaves the selection unchanged.
        /// </summary>
        public void SetView(string viewName)
        {
            if (Dispatcher.CheckAccess())
            {
                switch (viewName)
                {
                    case "home":
                        LbiHome.IsSelected = true;
                        break;
                    case "local":
                        LbiBackup.IsSelected = true;
                        break;
                    case "remote":
                        LbiRestore.IsSelected = true;
                        break;
                    case "logs-reports":
                        LbiReports.IsSelected = true;
                        break;
                    case "about":
                        LbiAbout.IsSelected = true;
                        break;
                    case "help":
                        LbiSupport.IsSelected = true;
                        break;
                    case "options":
                        LbiOptions.IsSelected = true;
                        break;
                }
                return;
            }

            // Dispatcher.Invoke blocks until the call finishes. On the UI thread CheckAccess is
            // true, so the re-entered call runs the switch and returns instead of looping.
            Dispatcher.Invoke((Action<string>)SetView, viewName);
        }

        /// <summary>
        /// Only "local" and "remote" are handled. For example, SetEnabled("remote", false) sets
        /// RestoreEnabled to false, while any other key does nothing.
        /// </summary>
        public void SetEnabled(string viewName, bool enabled)
        {
            if (Dispatcher.CheckAccess())
            {
                switch (viewName)
                {
                    case "local":
                        BackupEnabled = enabled;
                        break;
                    case "remote":
                        RestoreEnabled = enabled;
                        break;
                }
                return;
            }

            Dispatcher.Invoke((Action<string, bool>)SetEnabled, viewName, enabled);
        }

        #endregion
        #region Protected Class Methods

        /// <summary>
        /// Each caption is fetched once by resource key, so switching language later means calling
        /// this again.
        /// </summary>
        protected void Localize()
        {
          if (Dispatcher.CheckAccess())
          {
            NavigationCaptionLocalized = ResourceStrings.GetString("EXPCOMMONTASKS");
            HomeCaptionLocalized = ResourceStrings.GetString("HOMELABEL_TRIMMED");

            BackupCaptionLocalized = ResourceStrings.GetString("LOCALSTORAGELABEL_TRIMMED");
            RestoreCaptionLocalized = ResourceStrings.GetString("BASTORAGELABEL_TRIMMED");

            LogsCaptionLocalized = ResourceStrings.GetString("VIEWLOGSANDREPORTSLABEL_TRIMMED");
            OptionsCaptionLocalized = ResourceStrings.GetString("VIEWOPTIONS_TRIMMED");
            SupportCaptionLocalized = ResourceStrings.GetString("VIEWHELPLABEL_TRIMMED");
            AboutCaptionLocalized = ResourceStrings.GetString("VIEWABOUT_TRIMMED");
          }
          else
            Dispatcher.Invoke(new Action(Localize));
        }

        #endregion
        #region Private Class Events

        /// <summary>
        /// Dispatch uses the selected item's Name, so the cases must match the item names declared
        /// in the markup. Releasing the button over the already-selected item raises its event
        /// again, and a release with no selection raises nothing.
        /// </summary>
        private void MenuListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var menuItems = sender as ListBox;
            if (menuItems != null)
            {
                var selectedItem = menuItems.SelectedItem as ListBoxItem;
                if (selectedItem != null)
                {
                    switch (selectedItem.Name)
                    {
                        case "LbiHome":
                            // Handlers receive the ListBox as sender and the mouse arguments. A
                            // handler is called only when one is subscribed.
                            if (MenuHomeEvent != null) MenuHomeEvent(sender, e);
                            break;
                        case "LbiBackup":
                            if (MenuBackupEvent != null) MenuBackupEvent(sender, e);
                            break;
                        case "LbiRestore":
                            if (MenuRestoreEvent != null) MenuRestoreEvent(sender, e);
                            break;
                        case "LbiReports":
                            if (MenuReportsEvent != null) MenuReportsEvent(sender, e);
                            break;
                        case "LbiOptions":
                            if (MenuOptionsEvent != null) MenuOptionsEvent(sender, e);
                            break;
                        case "LbiSupport":
                            if (MenuSupportEvent != null) MenuSupportEvent(sender, e);
                            break;
                        case "LbiAbout":
                            if (MenuAboutEvent != null) MenuAboutEvent(sender, e);
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
