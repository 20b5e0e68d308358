/*
 * The registration wizard's contracts: the page presenters and views the RegistrationWizardController
 * drives, the wizard's state and its events, and the presenter of the wizard's own window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GarneVio.GarneVioWebService;

namespace GarneVio.Client.Views.Wizard
{
    /// <summary>
    /// In WizardFormRefactored only FirstStep disables Back and only LastStep gives Next the finish
    /// text.
    /// </summary>
    public enum WizardState { FirstStep, InProgress, LastStep }

    public class WizardStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The state is set once here and can only be read afterward.
        /// </summary>
        public WizardStateChangedEventArgs(WizardState state) { State = state; }
        public WizardState State { get; private set; }
    }

    public delegate void WizardInfoMessageEventHandler(object sender, WizardInfoMessageEventArgs e);

    public delegate void WizardStateChangedEventHandler(object sender, WizardStateChangedEventArgs e);

    /// <summary>Backs one page of the wizard.</summary>
    public interface IWizardPresenter
    {
        string ViewTitle { get; }
        /// <summary>
        /// Both are write-only, so presenters receive the shared model and controller but do not
        /// expose them.
        /// </summary>
        RegistrationWizardModel Model { set; }
        RegistrationWizardController Controller { set; }
        bool CanReleaseViewForNextStep();
        void GrabDataFromView();
    }

    /// <summary>A wizard page with its presenter.</summary>
    public interface IWizardViewRefactored
    {
        IWizardPresenter Presenter { get; }
    }

    public interface ILocalizableView
    {
        void Localize();
    }

    public interface IIntroductoryWizardView : ILocalizableView
    {
        bool UseRegistrationLink { set; }
    }

    public interface IIntroductoryWizardSetupAccountView : ILocalizableView
    {
        string UserName { get; set; }
        string Password { get; set; }
        bool UseRegistrationLink { set; }
        bool ValidateData();
    }

    public interface IIntroductoryWizardServerView : ILocalizableView
    {
        string ServerUrl { get; set; }
        void RefreshData(string serverUrl);
        void UpdateUrlTestResult(ValidateServerStatus status);
    }

    public interface IIntroductoryWizardEncryptionTypeView : ILocalizableView
    {
        string EncryptionKey { get; set; }
        string KeyReminder { get; set; }
        bool HasEncryptionKey { set; }
        bool ValidateData();
    }

    /// <summary>The presenters of the wizard's pages, by view name.</summary>
    public class WizardViewPresenterDictionary : Dictionary<string, IWizardPresenter>
    {
        /// <summary>
        /// Same as ContainsKey, with the view name as the key.
        /// </summary>
        public bool Contains(string viewName) { return ContainsKey(viewName); }
    }

    /// <summary>The wizard's own window: title, Back, Next and Cancel.</summary>
    public interface IWizardMainView
    {
        WizardMainViewPresenter Presenter { set; }
        string InfoMessage { set; }
        WizardState State { set; }
        void SetDialogResult(DialogResult result);
    }

    public class WizardMainViewPresenter
    {
        /// <summary>
        /// Every navigation and cancel call goes to this controller, and the presenter keeps no
        /// wizard state of its own.
        /// </summary>
        private readonly RegistrationWizardController controller;

        public WizardMainViewPresenter(RegistrationWizardController controller) { this.controller = controller; }

        /// <summary>
        /// WizardFormRefactored's Presenter setter assigns this; until then both change handlers do
        /// nothing.
        /// </summary>
        public IWizardMainView View { get; set; }

        /// <summary>
        /// These handlers match the WizardInfoMessageEventHandler and
        /// WizardStateChangedEventHandler signatures, so they can be attached to events of those
        /// types; with a null View they do nothing.
        /// </summary>
        public void OnWizardInfoMessageChanged(object sender, WizardInfoMessageEventArgs e) { if (View != null) View.InfoMessage = e.Message; }

        public void OnWizardStateChanged(object sender, WizardStateChangedEventArgs e) { if (View != null) View.State = e.State; }

        /// <summary>
        /// Next, Back and Cancel pass straight to the controller's navigation and cancel calls.
        /// </summary>
        public void OnNext() { controller.NavigateNextView(); }

        public void OnBack() { controller.NavigatePrevView(); }

        public void OnCancel() { controller.CancelRegistration(); }
    }
}
