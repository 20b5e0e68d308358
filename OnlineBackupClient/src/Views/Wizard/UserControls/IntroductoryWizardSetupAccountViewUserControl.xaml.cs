using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard.UserControls
{
    /// <summary>
    /// Interaction logic for IntroductoryWizardSetupAccountViewUserControl.xaml
    /// </summary>
    public partial class IntroductoryWizardSetupAccountViewUserControl : BaseControl, IDataErrorInfo
    {
        #region Dependency properties

        public const string UserNameContentText = "UserNameContent";

        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register(
                UserNameContentText,
                typeof(string),
                typeof(IntroductoryWizardSetupAccountViewUserControl));

        public const string PasswordContentText = "PasswordContent";

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register(
                PasswordContentText,
                typeof(string),
                typeof(IntroductoryWizardSetupAccountViewUserControl));

        #endregion Dependency properties

        #region Fields

        private bool validateUsername;

        private bool validatePassword;

        #endregion Fields

        #region Constructors

        public IntroductoryWizardSetupAccountViewUserControl()
        {
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DataContext = this;

                SetLinkText();
                Localize();
            }
        }

        /// <summary>
        /// If the kit builder shows the what to do label is the should indicated by this property
        /// </summary>
        public string WhatToDoLabel { get; set; }

        /// <summary>
        /// The label of the user name text box
        /// </summary>
        public string UserNameLabel { set; get; }

        /// <summary>
        /// The label of the password text box
        /// </summary>
        public string PasswordLabel { set; get; }

        /// <summary>
        /// The 'Computer' label
        /// </summary>
        public string Computer { get; set; }

        /// <summary>
        /// The computer name
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// If there is no information for making decision if there is an alternative account creation system this should be displayed
        /// </summary>
        public string InformationMessage { set; get; }

        #endregion Constructors

        #region Localization

        /// <summary>
        ///   Localize the control
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This call all localization nothing else, don't need for fast throw access.")]
        public override sealed void Localize()
        {
            WhatToDoLabel = ResourceStrings.GetString("LBLWHATTODO");
            UserNameLabel = ResourceStrings.GetString("RW_LBLUSERNAME");
            PasswordLabel = ResourceStrings.GetString("LBLPASSWORD");
            Computer = ResourceStrings.GetString("LBLCOMPUTER");
            ComputerName = Environment.MachineName;
            InformationMessage = ResourceStrings.GetString("LBLRESELLER_RESELLER");
        }

        public string UserNameContent
        {
            get => (string)GetValue(UserNameProperty);
            set => SetValue(UserNameProperty, value);
        }

        public string PasswordContent
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        #endregion Localization

        #region Set Link

        private void SetLinkText()
        {
            LnkWhatToDo.Inlines.Clear();
            Run runText = new Run(ResourceStrings.GetString("LBLRESELLER") + ResourceStrings.GetString("LBLRESELLER_CLICKHERE"));
            LnkWhatToDo.Inlines.Add(runText);

            LnkForgotPassword.Inlines.Clear();
            LnkForgotPassword.Inlines.Add(new Run(ResourceStrings.GetString("FORGOTPASSWORDLABEL")));
        }

        #endregion Set Link

        #region Events

        /// <summary>
        /// The text box link was clicked
        /// </summary>
        /// <param name="sender">The SENDER</param>
        /// <param name="e">The EVEN ARGUMENTS</param>
        private void LnkWhatToDo_OnClick(object sender, RoutedEventArgs e)
        {
            // ReSharper disable once LocalizableElement
            Win32Helper.Navigate(ResellerResources.Instance.RegistrationLink);
        }

        #endregion Events

        #region IDataError Members

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case UserNameContentText:
                        if (validateUsername && string.IsNullOrEmpty(UserNameContent))
                        {
                            result = ResourceStrings.GetString("USERNAME_QUERY");
                        }
                        break;

                    case PasswordContentText:
                        if (validatePassword && string.IsNullOrEmpty(PasswordContent))
                        {
                            result = ResourceStrings.GetString("PASSWORD_QUERY");
                        }
                        break;
                }
                return result;
            }
        }

        private void TbUserNameLostFocus(object sender, RoutedEventArgs e)
        {
            // Activate validation on focus lost event:
            validateUsername = true;
        }

        private void TbPasswordLostFocus(object sender, RoutedEventArgs e)
        {
            // Activate validation on focus lost event:
            validatePassword = true;
        }

        /// <summary>
        /// Force all validation
        /// </summary>
        /// <remarks>
        /// Used by WF host when validation is required
        /// Validate all user interface elements
        /// </remarks>
        public void Validate()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Activates validation and update the source.
                validateUsername = true;
                BindingExpression userNameBinding = TbUserName.GetBindingExpression(TextBox.TextProperty);
                if( userNameBinding != null) userNameBinding.UpdateSource();

                validatePassword = true;
                BindingExpression passwordBinding = TbPassword.GetBindingExpression(PasswordHelper.PasswordProperty);
                if( passwordBinding != null) passwordBinding.UpdateSource();
            }));
        }

        #endregion IDataError Members
    }
}
