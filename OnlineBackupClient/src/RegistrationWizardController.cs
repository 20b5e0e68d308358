/*
 * Runs a multi-step registration wizard. StartRegistration resets the state, shows the first step
 * and blocks in a modal dialog. NavigateNextView and NavigatePrevView then move an index through
 * an ordered list of step names; appliance builds get a longer list with an extra server step.
 * Each step's presenter shares one model with this controller and must validate, then hand over
 * its data, before the index moves. Moving past the last step runs FinishRegistration, which saves
 * to the server and locally, restarts communication and plugins, and closes the form. Each step
 * change is announced through two events that the main view's presenter handles.
 */
using System;
using System.Windows.Forms;
using GarneVio.Client.Domain;
using GarneVio.Client.Facade;
using GarneVio.Client.Forms;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Views.Main;
using GarneVio.Client.Views.Wizard;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.Service.Communication;
using GarneVio.Business.Common;
using GarneVio.Resources;
using GarneVio.KnownObjects.Framework;
using System.Threading.Tasks;
using System.Text;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Diagnostics;
using System.Threading;

namespace GarneVio.Client
{
    public class RegistrationWizardController
    {
        #region Fields

        /// <summary>
        /// Set by InitializeController and ChangeCurrentViewIndex, and passed to WizardStateChanged
        /// listeners each time a view is activated.
        /// </summary>
        private WizardState wizardState;
        /// <summary>
        /// One instance is given to every step presenter, so data grabbed on one step is visible on
        /// later steps and when finishing.
        /// </summary>
        private readonly RegistrationWizardModel model;
        /// <summary>
        /// Event notifies when info about current wizard step is changed
        /// </summary>
        public event WizardInfoMessageEventHandler WizardInfoMessageChanged;
        /// <summary>
        /// Event notifies when wizard state is changed
        /// </summary>
        public event WizardStateChangedEventHandler WizardStateChanged;
        /// <summary>
        /// Order defines navigation: the first entry is WizardState.FirstStep, the last is
        /// LastStep, and reaching past the last entry triggers finishing.
        /// </summary>
        private readonly string[] registrationViews = new[]
                                                        {
                                                            "intro-start",
                                                            "intro-account",
                                                            "intro-security-key",
                                                            "intro-complete"
                                                        };

        /// <summary>
        /// Inserts "intro-server" after the start step, giving five steps instead of four.
        /// </summary>
        private readonly string[] registrationApplianceViews = new[]
                                                        {
                                                            "intro-start",
                                                            "intro-server",
                                                            "intro-account",
                                                            "intro-security-key",
                                                            "intro-complete"
                                                        };

        /// <summary>
        /// Re-evaluated on every access, so currentViewIndex only matches a list while IsAppliance
        /// stays unchanged.
        /// </summary>
        private string[] RegistrationViewsNavigation
        {
            get
            {
                if (!ResellerResources.Instance.IsAppliance)
                    return registrationViews;
                else
                    return registrationApplianceViews;
            }
        }

        /// <summary>
        /// Guards the one-time wiring in InitializeController, so a repeated StartRegistration does
        /// not subscribe the events twice or rebuild the presenters.
        /// </summary>
        private bool controllerInitialized;
        /// <summary>
        /// Position in RegistrationViewsNavigation; becomes -1 if ChangeCurrentViewIndex gets a
        /// name not in the list.
        /// </summary>
        private int currentViewIndex;
        private WizardViewPresenterDictionary wizardViewsPresenterDictionary;
        /// <summary>
        /// Stops FinishRegistration from running again when Next is pressed a second time on the
        /// last step; cleared when finishing throws, so the user can retry.
        /// </summary>
        private bool isRegistrationFinishing;
        public bool IsInProgress { get; set; }
        // guard for threaded navigation
        private readonly object syncObject = new object();
        private IWizardMainView wizardMainView;

        #endregion Fields

        #region Constructor

        public RegistrationWizardController()
        {
            model = new RegistrationWizardModel();
            controllerInitialized = false;
        }
        #endregion Constructor

        #region Private Methods


        /// <summary>
        /// The view wiring happens only once, but every call reloads the model's settings
        /// (discarding earlier edits), returns to step 0, clears the finishing flag and marks the
        /// wizard as opened for UpdateRules.
        /// </summary>
        private void InitializeController()
        {
            if (!controllerInitialized)
            {
                InitializeWizardMainView();
                InitializeRegistrationViews();
                controllerInitialized = true;
            }

            model.RefreshSettings();
            currentViewIndex = 0;
            isRegistrationFinishing = false;
            wizardState = WizardState.FirstStep;
            UpdateRules.Instance.SetRegistrationWizardState(WizardStateEnum.Opened);
        }

        private void InitializeWizardMainView()
        {
            wizardMainView = Forms.Facade.Controller.WizardFormRefactored as IWizardMainView;
            WizardMainViewPresenter presenter = new WizardMainViewPresenter(this);
            // Subscribed inside the once-only path, so each event keeps a single handler from this
            // presenter.
            WizardInfoMessageChanged += presenter.OnWizardInfoMessageChanged;
            WizardStateChanged += presenter.OnWizardStateChanged;
            if (wizardMainView != null)
                wizardMainView.Presenter = presenter;
        }

        private void InitializeRegistrationViews()
        {
            wizardViewsPresenterDictionary = new WizardViewPresenterDictionary();
            // Views that do not implement IWizardViewRefactored are left out of the dictionary, so
            // they get no title message on activation.
            foreach (string viewName in RegistrationViewsNavigation)
            {
                IWizardViewRefactored view = Forms.Facade.Controller.GetViewInstance(viewName) as IWizardViewRefactored;
                if (view != null)
                {
                    view.Presenter.Model = model;
                    view.Presenter.Controller = this;
                    wizardViewsPresenterDictionary[viewName] = view.Presenter;
                }
            }
            // Starts with no dialog result; NavigateNextViewWithCheck sets OK only after finishing
            // succeeds.
            wizardMainView.SetDialogResult(DialogResult.None);
        }

        /// <summary>
        /// Returns an empty string on the last step, which DoNavigation treats as "no further
        /// step". Example without appliance: index 3, Length 4, 3 &lt; 3 is false, so the result is
        /// "".
        /// </summary>
        private string GetNextViewName()
        {
            string result = string.Empty;

            if (currentViewIndex < RegistrationViewsNavigation.Length - 1)
                result = RegistrationViewsNavigation[currentViewIndex + 1];

            return result;
        }

        /// <summary>
        /// On the first step the result is empty, so Back does nothing except grab the current
        /// view's data.
        /// </summary>
        private string GetPrevViewName()
        {
            string result = string.Empty;

            if (currentViewIndex > 0)
                result = RegistrationViewsNavigation[currentViewIndex - 1];

            return result;
        }

        private void ChangeCurrentViewIndex(string viewName)
        {
            // Appliance example: "intro-account" gives 2, which is neither 0 nor 4, so InProgress;
            // "intro-complete" gives 4, so LastStep. A missing name gives -1 and also InProgress.
            currentViewIndex = Array.IndexOf(RegistrationViewsNavigation, viewName, 0, RegistrationViewsNavigation.Length);
            if (currentViewIndex == 0)
            {
                wizardState = WizardState.FirstStep;
            }
            else if (currentViewIndex == RegistrationViewsNavigation.Length - 1)
            {
                wizardState = WizardState.LastStep;
            }
            else
            {
                wizardState = WizardState.InProgress;
            }
        }

        private string GetCurrentViewName()
        {
            return RegistrationViewsNavigation[currentViewIndex];
        }

        /// <summary>
        /// The index and state are updated before the events fire, so listeners receive the new
        /// state; the view is then opened with the "initialization" argument.
        /// </summary>
        private void ActivateViewByName(string viewName)
        {
            ChangeCurrentViewIndex(viewName);
            if (wizardViewsPresenterDictionary.Contains(viewName))
            {
                if (WizardInfoMessageChanged != null)
                    WizardInfoMessageChanged(this, new WizardInfoMessageEventArgs(wizardViewsPresenterDictionary[viewName].ViewTitle));
            }

            if (WizardStateChanged != null)
                WizardStateChanged(this, new WizardStateChangedEventArgs(wizardState));

            Forms.Facade.Controller.GoTo(viewName, "initialization", null);
        }

        /// <summary>
        /// The wait cursor is set on the wizard form, and the finally block restores the default
        /// cursor whether validation returns false or throws.
        /// </summary>
        private bool ValidateDataBeforeNextStep()
        {
            try
            {
                BeginUpdate();
                return wizardViewsPresenterDictionary[GetCurrentViewName()].CanReleaseViewForNextStep();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Copies the current step's input into the shared model; DoNavigation calls it before the
        /// index changes, in both directions.
        /// </summary>
        private void GrabDataFromCurrentView()
        {
            wizardViewsPresenterDictionary[GetCurrentViewName()].GrabDataFromView();
        }

        /// <summary>
        /// Saves nothing; it only marks the wizard as closed for UpdateRules and closes the form.
        /// </summary>
        public void CancelRegistration()
        {
            WizardClosedForUpdateRules();
            Forms.Facade.Controller.WizardFormRefactored.Close();
            IsInProgress = false;
        }

        /// <summary>
        /// Steps run in order, and an exception stops the remaining ones. NavigateNextViewWithCheck
        /// then clears the finishing flag and rethrows, and NavigateNextViewThreaded shows the
        /// message. Reinitializing communication comes after both saves, so it uses the credentials
        /// just stored.
        /// </summary>
        public void FinishRegistration()
        {
            SaveSettingsToServer();
            SaveSettingsLocally();
            ResetScheduleTasksData();
            ReinitializeApplicationContext();
            WizardClosedForUpdateRules();
            CloseWizard();
            IsInProgress = false;
        }

        private void WizardClosedForUpdateRules()
        {
            UpdateRules.Instance.SetRegistrationWizardState(WizardStateEnum.Closed);
        }

        private void SaveSettingsToServer()
        {
            // A failed reminder only shows an error; the secret key and language are still stored.
            if (!model.StoreSecretKeyReminder())
                MessageDialogs.ShowErrorMessage(ResourceStrings.GetString("STORING_REMINDER_FAILED"));

            model.StoreSecretKey();
            model.ChangeDefaultLanguage();
        }

        private void SaveSettingsLocally()
        {
            model.SaveSettings();
        }

        private void ResetScheduleTasksData()
        {
            model.ResetScheduleTasksData();
        }

        private void ReinitializeApplicationContext()
        {
            // Restarts communication with the URL and credentials entered in the wizard, keeping
            // the existing timeout and tracking options.
            CommunicationService.InitCommunicationService(model.RegistrationSettings.AccountSettings.UserName,
                                                                             model.RegistrationSettings.AccountSettings.Password,
                                                                             RemoteServiceSettings.Settings.ServiceTimeOut,
                                                                             model.RegistrationSettings.BackupServiceUrl,
                                                                             Singleton<ServiceSettingsEngine>.Instance.Settings.TrackLogsFolder,
                                                                             Singleton<ServiceSettingsEngine>.Instance.Settings.TrackServerResponse);

            RemoteServiceSettings.Settings.StartedWithoutAccountName = false;


            // Starts plugin initialization on a background thread only when plugins are not ready
            // and no earlier init thread is still alive, so two never run at once.
            if (!RemoteServiceSettings.Settings.PluginsReady)
            {
                if (Global.InitPluginsThread == null || !Global.InitPluginsThread.IsAlive)
                {
                    Global.InitPluginsThread = new Thread(PluginsHelper.InitPlugins)
                    {
                        Name = "InitPluginsForClientThread"
                    };
                    Global.InitPluginsThread.Start();
                }
            }

            // Direct casts throw InvalidCastException if these view instances are of another type.
            SystemView remoteView = (SystemView)Forms.Facade.Controller.GetViewInstance("remote");
            remoteView.UserHasBeenChanged();
            OptionsTabView optionsView = (OptionsTabView)Forms.Facade.Controller.GetViewInstance("options");
            optionsView.UserHasBeenChanged();
        }

        private void CloseWizard()
        {
            Forms.Facade.Controller.WizardFormRefactored.Hide();
            Forms.Facade.Controller.WizardFormRefactored.Close();
        }

        private void BeginUpdate()
        {
            // Control.Invoke runs the lambda on the form's thread; because navigation already runs
            // on the UI thread, it executes synchronously.
            Forms.Facade.Controller.WizardFormRefactored.Invoke((Action)(() =>
            {
                Forms.Facade.Controller.WizardFormRefactored.Cursor = Cursors.WaitCursor;
            }));
        }

        private void EndUpdate()
        {
            Forms.Facade.Controller.WizardFormRefactored.Invoke((Action)(() =>
            {
                Forms.Facade.Controller.WizardFormRefactored.Cursor = Cursors.Default;
            }));
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Must be called on the UI thread. ShowDialog blocks until the form closes and returns its
        /// DialogResult, which is OK after a successful finish.
        /// </summary>
        public DialogResult StartRegistration()
        {
            InitializeController();
            ActivateViewByName(GetCurrentViewName());
            IsInProgress = true;
            return Forms.Facade.Controller.WizardFormRefactored.ShowDialog();
        }

        public void NavigateNextView()
        {
            // create tpl task to run work on UI thread.
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            var navTask = new Task(NavigateNextViewThreaded);
            navTask.Start(scheduler);
        }


        private void NavigateNextViewThreaded()
        {
            bool success;
            // Serializes validation, navigation and finishing for every caller that locks
            // syncObject.
            lock (syncObject)
            {
                try
                {
                    success = ValidateDataBeforeNextStep();
                    NavigateNextViewWithCheck(success);
                }
                catch (Exception ex)
                {
                    // Any exception from validation, navigation or finishing ends up here as a
                    // dialog instead of escaping the task. When the message contains either
                    // service code, a two-line connection message replaces the general one.
                    string errorMessage = string.Format(ResourceStrings.GetString("ERROR_REGISTRATION_GENERAL_ERROR"), ex.Message);
                    if (ex.Message.Contains("BAWS013002") || ex.Message.Contains("BAWS013010"))
                    {
                        errorMessage = new StringBuilder().AppendLine(ResourceStrings.GetString("CONSOLE_CANT_CONNECT_TO_THE_SERVER"))
                                                          .AppendLine(ResourceStrings.GetString("CONTACT_BACKUP_PROVIDER"))
                                                          .ToString();
                    }
                    MessageDialogs.ShowErrorMessage(errorMessage);
                }
            }
        }

        /// <summary>
        /// If validation fails, the wizard stays on the current step. On success, a false result
        /// from DoNavigation means the current step was the last one. Example: on "intro-complete"
        /// the next name is "", so the data is grabbed, false is returned, and finishing starts.
        /// </summary>
        private void NavigateNextViewWithCheck(bool success)
        {
            if (success)
            {
                if (!DoNavigation(GetNextViewName()))
                {
                    if (!isRegistrationFinishing)
                    {
                        isRegistrationFinishing = true;
                        try
                        {
                            FinishRegistration();
                        }
                        catch
                        {
                            isRegistrationFinishing = false;
                            throw;
                        }
                        MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("APPLICATION_WILL_NOW_RESTART"));
                        wizardMainView.SetDialogResult(DialogResult.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, without validation, the lock or the wait
        /// cursor.
        /// </summary>
        public void NavigatePrevView()
        {
            DoNavigation(GetPrevViewName());
        }

        /// <summary>
        /// Data is grabbed even when there is no target step, so the last step's input reaches the
        /// model before FinishRegistration.
        /// </summary>
        private bool DoNavigation(string viewName)
        {
            bool navigationResult = false;
            GrabDataFromCurrentView();
            if (viewName != string.Empty)
            {
                ActivateViewByName(viewName);
                navigationResult = true;
            }
            return navigationResult;
        }

        #endregion Public Methods
    }
}
