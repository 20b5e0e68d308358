/*
 * Collects the secret encryption key, its confirmation and a key reminder, and reports per-field
 * errors through IDataErrorInfo, with the control acting as its own binding source. Each field is
 * checked only after its flag is set, either when the field loses focus or when Validate runs, so
 * untouched fields show no error when the page first appears. Validate sets all three flags on the
 * control's dispatcher and pushes each binding's value back to its source, so that the indexer is
 * queried again for every field.
 */
using System;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarneVio.Client.Views.Wizard.UserControls
{
    /// <summary>
    /// Interaction logic for IntroductoryWizardEncryptionTypeViewUserControl.xaml
    /// </summary>
    public partial class IntroductoryWizardEncryptionTypeViewUserControl : BaseControl, IDataErrorInfo
    {
        #region DependecyProperty

        /// <summary>
        /// Backing stores for the three entered values, which the indexer reads through the wrapper
        /// properties further down.
        /// </summary>
        public static readonly DependencyProperty EncryptionKeyProperty = DependencyProperty.Register("EncryptionKeyContent", typeof (string), typeof (IntroductoryWizardSetupAccountViewUserControl));

        public static readonly DependencyProperty ConfirmKeyProperty = DependencyProperty.Register("ConfirmKeyContent", typeof (string), typeof (IntroductoryWizardSetupAccountViewUserControl));

        public static readonly DependencyProperty KeyReminderProperty = DependencyProperty.Register("KeyReminderContent", typeof (string), typeof (IntroductoryWizardSetupAccountViewUserControl));

        #endregion DependecyProperty

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IntroductoryWizardEncryptionTypeViewUserControl"/> class.
        /// </summary>
        public IntroductoryWizardEncryptionTypeViewUserControl()
        {
            InitializeComponent();
            // Set DataContext if not in Designer
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Binding to itself lets the markup reach both the localized label properties and
                // the entered key values.
                DataContext = this;

                // These start hidden. Hidden keeps their layout space, unlike Collapsed, so
                // showing them later does not shift the rest of the page.
                GrdForgotEncryption.Visibility = Visibility.Hidden;
                ConfirmSecretKeyLabel.Visibility = Visibility.Hidden;
                PbConfirmKey.Visibility = Visibility.Hidden;
                LblKeyReminder.Visibility = Visibility.Hidden;
                TbKeyReminder.Visibility = Visibility.Hidden;

                Localize();
                SetLink();
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// These label texts are plain properties with no change notification, so a later
        /// assignment does not refresh a binding that has already read them.
        /// </summary>
        public string Explanation1 { get; set; }

        public string Explanation2 { get; set; }

        public string EncryptionKeyLabel { get; set; }

        public string WarningMessage { get; set; }

        public string ConfirmKeyLabel { get; set; }

        public string KeyReminderLabel { get; set; }

        public string EncryptionKeyContent
        {
            get { return (string) GetValue(EncryptionKeyProperty); }
            set { SetValue(EncryptionKeyProperty, value); }
        }

        public string ConfirmKeyContent
        {
            get { return (string) GetValue(ConfirmKeyProperty); }
            set { SetValue(ConfirmKeyProperty, value); }
        }

        public string KeyReminderContent
        {
            get { return (string) GetValue(KeyReminderProperty); }
            set { SetValue(KeyReminderProperty, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Fills the six label texts from resource strings by key. The constructor calls it once.
        /// </summary>
        public sealed override void Localize()
        {
            Explanation1 = ResourceStrings.GetString("ENCYPTIONKEY_EXPLANATION1");
            Explanation2 = ResourceStrings.GetString("ENCYPTIONKEY_EXPLANATION2");
            EncryptionKeyLabel = ResourceStrings.GetString("SECRETKEYLABEL");
            KeyReminderLabel = ResourceStrings.GetString("KEYREMINDERLABEL");
            ConfirmKeyLabel = ResourceStrings.GetString("LBLCONFIRMKEY");
            WarningMessage = ResourceStrings.GetString("ENCYPTIONKEY_REMEMBERIT");
        }

        #region IDataErrorInfo

        /// <summary>
        /// The control never reports an object-level error; every error comes per property from the
        /// indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                // Stays null for a valid value or an unrecognized property name, which WPF treats
                // as no error.
                string result = null;
                switch (columnName)
                {
                    case EncryptionKeyContentText:
                        if (validateEncryptionKey && string.IsNullOrEmpty(EncryptionKeyContent))
                        {
                            result = ResourceStrings.GetString("REMINDER_EMPTY_VALIDATION_MESSAGE");
                        }
                        break;
                    case ConfirmKeyContentText:
                        // The static string.Equals treats two nulls as equal but null and an empty
                        // string as different. For example, key "abc" with confirmation null gives
                        // the mismatch message.
                        if (validateConfirmKey && !string.Equals(EncryptionKeyContent, ConfirmKeyContent))
                        {
                            result = ResourceStrings.GetString("SECRETKEYNOTCONFIRMEDMSG");
                        }
                        break;
                    case KeyReminderContentText:
                        // The null-or-empty test comes first so Length is never read on null.
                        // Lengths 6 to 20 inclusive pass: 5 fails, 6 and 20 pass, 21 fails.
                        if (validateKeyReminder && (string.IsNullOrEmpty(KeyReminderContent) || (KeyReminderContent.Length < 6) || (KeyReminderContent.Length > 20)))
                        {
                            result = ResourceStrings.GetString("SECRET_KEY_WRONGLENGTH");
                        }
                        break;
                }
                return result;
            }
        }

        #endregion IDataErrorInfo

        /// <summary>
        /// These flags start false and are only ever set to true, so a field stays under validation
        /// once it has been touched or Validate has run.
        /// </summary>
        private bool validateEncryptionKey;
        /// <summary>
        /// These must match the property names exactly, because the indexer switches on the name
        /// WPF passes in.
        /// </summary>
        public const string EncryptionKeyContentText = "EncryptionKeyContent";

        private bool validateConfirmKey;
        public const string ConfirmKeyContentText = "ConfirmKeyContent";
        private bool validateKeyReminder;
        public const string KeyReminderContentText = "KeyReminderContent";

        /// <summary>
        /// Executes validations by applying bindings in order to update Error property
        /// </summary>
        public void Validate()
        {
            // Invoke runs synchronously on the control's dispatcher, so callers on another thread
            // wait until all three updates have finished.
            Dispatcher.Invoke(new Action(() =>
            {

                // Each flag is set before its UpdateSource, so the indexer query that the update
                // triggers already validates that field.
                validateEncryptionKey = true;
                BindingExpression binding = PbSecretKey.GetBindingExpression(PasswordHelper.PasswordProperty);
                // GetBindingExpression returns null when the property has no binding; then that
                // field is simply not pushed.
                if (binding != null) binding.UpdateSource();

                validateConfirmKey = true;
                binding = PbConfirmKey.GetBindingExpression(PasswordHelper.PasswordProperty);
                if (binding != null) binding.UpdateSource();

                validateKeyReminder = true;
                binding = TbKeyReminder.GetBindingExpression(TextBox.TextProperty);
                if (binding != null) binding.UpdateSource();
            }));
        }

        /// <summary>
        /// Sets the link for forgot password.
        /// </summary>
        private void SetLink()
        {
            // Clearing first keeps the text from being appended a second time if this runs again.
            LnkForgotEncryption.Inlines.Clear();
            LnkForgotEncryption.Inlines.Add(ResourceStrings.GetString("FORGOTKEYLABEL"));
        }
        #endregion Methods

        #region PasswordBox Event Handlers

        private void PbSecretKeyLostFocus(object sender, RoutedEventArgs e)
        {
            // Only sets the flag; the error appears the next time this field's binding validates.
            validateEncryptionKey = true;
        }

        private void PbConfirmKeyLostFocus(object sender, RoutedEventArgs e)
        {
            validateConfirmKey = true;
        }

        #endregion PasswordBox Event Handlers

        private void TbKeyReminderLostFocus(object sender, RoutedEventArgs e)
        {
            validateKeyReminder = true;
        }
    }
}
