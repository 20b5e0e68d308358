/*
 * The wizard page "intro-security-key": hosts the WPF encryption key panel and hands its values to
 * IntroductoryWizardEncryptionTypeViewPresenter. A new key is entered twice with a reminder; an
 * existing key is entered once, with a link that mails its reminder.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Views.Wizard.UserControls;

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    public class IntroductoryWizardEncryptionTypeView : System.Windows.Forms.UserControl, IView, IWizardView, IWizardViewRefactored, IIntroductoryWizardEncryptionTypeView
    {
        private readonly Panel pnlMain = new Panel { Dock = DockStyle.Fill, BackColor = System.Drawing.Color.White };
        private readonly IntroductoryWizardEncryptionTypeViewUserControl control = new IntroductoryWizardEncryptionTypeViewUserControl();
        private readonly IntroductoryWizardEncryptionTypeViewPresenter presenter;

        public IntroductoryWizardEncryptionTypeView()
        {
            pnlMain.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = control });
            Controls.Add(pnlMain);
            // The lambda reads presenter only when the link is clicked, so it works even though
            // presenter is assigned on the next line.
            control.LnkForgotEncryption.Click += (s, e) => presenter.OnSendEncryptionKeyReminder();
            presenter = new IntroductoryWizardEncryptionTypeViewPresenter { View = this };
            // View is set before OnViewReady runs, so the presenter has its view from its first
            // call.
            presenter.OnViewReady();
        }

        public IWizardPresenter Presenter { get { return presenter; } }

        public string EncryptionKey
        {
            // The read goes through the control's Dispatcher so the getter also works when called
            // off the UI thread; null content comes back as an empty string.
            get { string key = null; control.Dispatcher.Invoke(new Action(() => key = control.EncryptionKeyContent ?? string.Empty)); return key; }
            // Setting fills both the key and its confirmation, so a preset key already matches
            // itself.
            set { control.EncryptionKeyContent = value; control.ConfirmKeyContent = value; }
        }

        public string KeyReminder
        {
            get { string reminder = null; control.Dispatcher.Invoke(new Action(() => reminder = control.KeyReminderContent ?? string.Empty)); return reminder; }
            set { control.KeyReminderContent = value; }
        }

        public bool HasEncryptionKey
        {
            set
            {
                // Hidden is used rather than Collapsed, so the hidden fields keep their layout
                // space; ValidateData looks at PbConfirmKey's visibility to tell which case is
                // shown.
                var newKeyVisibility = value ? Visibility.Hidden : Visibility.Visible;
                control.GrdForgotEncryption.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                control.ConfirmSecretKeyLabel.Visibility = control.PbConfirmKey.Visibility = newKeyVisibility;
                control.LblKeyReminder.Visibility = control.TbKeyReminder.Visibility = newKeyVisibility;
            }
        }

        public bool ValidateData()
        {
            // A field counts as valid when the control's indexer returns null for it. The key must
            // always pass, while the confirmation and reminder must pass only while PbConfirmKey
            // is visible, so an existing key with a valid entry passes even when those hidden
            // fields are empty.
            control.Validate();
            bool valid = false;
            control.Dispatcher.Invoke(new Action(() => valid = control[IntroductoryWizardEncryptionTypeViewUserControl.EncryptionKeyContentText] == null
                && (control.PbConfirmKey.Visibility != Visibility.Visible
                    || (control[IntroductoryWizardEncryptionTypeViewUserControl.ConfirmKeyContentText] == null
                        && control[IntroductoryWizardEncryptionTypeViewUserControl.KeyReminderContentText] == null))));
            return valid;
        }

        public void Localize() { }

        void IWizardView.NextView() { }
        bool IWizardView.IsFocusOnNext() { return false; }
        bool IView.CanActivate(bool onActivation) { return true; }
        void IView.BeforeActivate() { }
        /// <summary>
        /// Activation is the only IView step passed on to the presenter.
        /// </summary>
        void IView.Activated() { presenter.OnViewActivated(); }
        bool IView.CanDeactivate(bool onDeactivation) { return true; }
        void IView.Deactivated() { }
    }
}
