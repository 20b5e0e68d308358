/*
 * Shows account name, size, usage, status and a usage percentage as dependency properties that the
 * XAML binds to, with the control serving as its own DataContext. Each setter moves itself onto
 * the control's dispatcher thread with a synchronous Invoke, so background code can assign values
 * directly. SetAccountInfo and SetAccountInfoStatus group such assignments into one dispatch. The
 * constructor fills localized placeholders, then the caption and tooltip, and only then sets the
 * DataContext. AppStatusChanged hides the change-account image while work is running, and a mouse
 * press on that image is passed on as ChangeAccountInfoFired.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarneVio.Entities;
using GarneVio.Resources;

namespace GarneVio.Client.WpfForms
{
    /// <summary>
    /// Interaction logic for AccountInformationControl.xaml
    /// </summary>
    public partial class AccountInformationControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each property starts at its type's default: null for
        /// strings, 0 for the int and Visibility.Visible for the Visibility properties.
        /// SetDefaultValues never sets ProgressVisible, so it stays Visible until SetAccountInfo
        /// runs.
        /// </summary>
        public static readonly DependencyProperty AccountNameProperty =
            DependencyProperty.Register("AccountName", typeof (String), typeof (AccountInformationControl));

        public static readonly DependencyProperty AccountSizeProperty =
            DependencyProperty.Register("AccountSize", typeof(String), typeof(AccountInformationControl));

        public static readonly DependencyProperty AccountStatusProperty =
            DependencyProperty.Register("AccountStatus", typeof(String), typeof(AccountInformationControl));

        public static readonly DependencyProperty AccountUsageProperty =
            DependencyProperty.Register("AccountUsage", typeof(String), typeof(AccountInformationControl));

        /// <summary>
        /// No range check is applied, so any int is stored as given; it stays 0 until
        /// SetAccountInfo supplies a value.
        /// </summary>
        public static readonly DependencyProperty AccountUsagePersentProperty =
            DependencyProperty.Register("AccountUsagePersent", typeof(int), typeof(AccountInformationControl));

        public static readonly DependencyProperty AccountInformationCaptionLocalizedProperty =
            DependencyProperty.Register("AccountInformationCaptionLocalized", typeof(String), typeof(AccountInformationControl));

        public static readonly DependencyProperty ProgressVisibleProperty =
           DependencyProperty.Register("ProgressVisible", typeof(Visibility), typeof(AccountInformationControl));

        public static readonly DependencyProperty ChangeAccountVisibilityProperty =
            DependencyProperty.Register("ChangeAccountVisibility", typeof(Visibility), typeof(AccountInformationControl));


        /// <summary>
        /// Raised with the clicked image as sender and the original MouseButtonEventArgs, for any
        /// mouse button.
        /// </summary>
        public event EventHandler ChangeAccountInfoFired;

        public AccountInformationControl()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the properties the XAML binds to already hold
            // placeholder text when the bindings start.
            this.SetDefaultValues();
            this.Localize();
            // Assigned last because RegistratieWizardToolTipText raises no change notification.
            // Its binding sees the value Localize stored only because the DataContext is set
            // afterward.
            this.DataContext = this;
        }

        /// <summary>
        /// Plain auto-property: changing it after construction does not update the bound tooltip.
        /// </summary>
        public string RegistratieWizardToolTipText { get; set; }

        public string AccountInformationCaptionLocalized
        {
            get { return (string) GetValue(AccountInformationCaptionLocalizedProperty); }
            set { this.SetValue(AccountInformationCaptionLocalizedProperty, value); }
        }

        public String AccountName
        {
            get { return (string) GetValue(AccountNameProperty); }
            set
            {
                // Off the UI thread the setter calls itself again through a synchronous Invoke,
                // which blocks the caller until the value is stored. On the UI thread CheckAccess
                // is true and the value is written directly. Every setter below follows the same
                // pattern.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action) (() => { AccountName = value; }));
                }
                else
                {
                    SetValue(AccountNameProperty, value);
                }
            }
        }

        public String AccountSize
        {
            get { return (string) GetValue(AccountSizeProperty); }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)(() => { AccountSize = value; }));
                }
                else
                {
                    SetValue(AccountSizeProperty, value);
                }
            }
        }

        public String AccountStatus
        {
            get { return (string) GetValue(AccountStatusProperty); }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)(() => { AccountStatus = value; }));
                }
                else
                {
                    SetValue(AccountStatusProperty, value);
                }
            }
        }

        public String AccountUsage
        {
            get { return (string) GetValue(AccountUsageProperty); }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)(() => { AccountUsage = value; }));
                }
                else
                {
                    SetValue(AccountUsageProperty, value);
                }
            }
        }

        public int AccountUsagePersent
        {
            get { return (int) GetValue(AccountUsagePersentProperty); }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)(() => { AccountUsagePersent = value; }));
                }
                else
                {
                    SetValue(AccountUsagePersentProperty, value);
                }
            }
        }

        public Visibility ChangeAccountVisibility
        {
            get { return (Visibility) GetValue(ChangeAccountVisibilityProperty); }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)(() => { ChangeAccountVisibility = value; }));
                }
                else
                {
                    SetValue(ChangeAccountVisibilityProperty, value);
                }
            }
        }

        public Visibility ProgressVisible
        {
            get { return (Visibility) GetValue(ProgressVisibleProperty); }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)(() => { ProgressVisible = value; }));
                }
                else
                {
                    SetValue(ProgressVisibleProperty, value);
                }
            }
        }

        public void AppStatusChanged(IAppStatus appStatus)
        {
            // Any one of the three flags hides the image. For example, IsRestoring true with the
            // others false gives Hidden, and all three false gives Visible. Hidden keeps the
            // image's layout space, so the Auto column keeps its width.
            ChangeAccountVisibility = (appStatus.IsBackuping || appStatus.IsRestoring || appStatus.IsDeleting) ? Visibility.Hidden : Visibility.Visible;
        }

        public void SetAccountInfo(String accountName, string accountSize, string accountUsage, string accountStatus, int percent, bool accountUnlimited)
        {

            // Sets all six values in one pass, so a caller on another thread pays for a single
            // dispatch instead of six.
            if (Dispatcher.CheckAccess())
            {
                AccountName = accountName;
                AccountSize = accountSize;
                AccountUsage = accountUsage;
                AccountStatus = accountStatus;
                AccountUsagePersent = percent;
                // An unlimited account hides the progress indicator, but percent is still stored
                // in AccountUsagePersent.
                ProgressVisible = accountUnlimited ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                // Reruns this method on the UI thread with the same arguments. There CheckAccess
                // succeeds, so each setter writes directly instead of dispatching again.
                Dispatcher.Invoke(
                    new Action<String, string, string, string, int, bool>(this.SetAccountInfo), accountName, accountSize, accountUsage, accountStatus, percent, accountUnlimited);
            }
        }   
        
        /// <summary>
        /// Changes only the status; name, size, usage and percent keep their current values.
        /// </summary>
        public void SetAccountInfoStatus(string accountStatus)
        {
            if (Dispatcher.CheckAccess())
            {
                AccountStatus = accountStatus;
            }
            else
            {
                Dispatcher.Invoke(
                    new Action<string>(this.SetAccountInfoStatus), accountStatus);
            }
        }

        protected void Localize()
        {
            // When called from the constructor this branch is taken, since the control is created
            // on its own dispatcher thread.
            if (Dispatcher.CheckAccess())
            {
                AccountInformationCaptionLocalized = ResourceStrings.GetString("EXPACCOUNTINFOTASKS");
                RegistratieWizardToolTipText = ResourceStrings.GetString("INTRODUCTORYWIZARDLABEL");
            }
            else
            {
                Dispatcher.Invoke(new Action(this.Localize));
            }
        }

        protected void SetDefaultValues()
        {
            // These localized placeholders remain until SetAccountInfo replaces them. Usage and
            // status share one key, and name and size share another.
            AccountName = ResourceStrings.GetString("UNKNOWN_ACCOUNT");
            AccountSize = ResourceStrings.GetString("UNKNOWN_ACCOUNT");
            AccountUsage = ResourceStrings.GetString("UNKNOWN");
            AccountStatus = ResourceStrings.GetString("UNKNOWN");
            // The change-account image starts visible until AppStatusChanged reports running work.
            ChangeAccountVisibility = Visibility.Visible;
        }

        private void ImgChangeAccountInfo_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null reference.
            EventHandler handler = ChangeAccountInfoFired;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
