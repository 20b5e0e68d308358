/*
 * Coordinates navigation between named views, each hosted in one of three forms: the main form,
 * the wizard form or the refactored wizard form, chosen by view name. One instance built by
 * ControllerFactory holds the forms, the active view name, a shared ViewState and a per-view cache
 * of docking controls, all reached through static members. GoTo checks the IView guards before
 * calling Activate, while GoHome and StartUp call Activate directly. Activate deactivates the
 * previous view, docks the new view into its form, refreshes tasks and the heading, then notifies
 * the form and the view. BeginUpdate and EndUpdate nest through a shared counter, keeping the
 * current form disabled with a wait cursor until the outermost EndUpdate.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;

using GarneVio.Client.Forms.Attributes;
using GarneVio.Client.Forms.Configuration;
using GarneVio.Client.Forms.Factories;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Shared.Generic;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.Text;
using GarneVio.Client.XPTaskBar;
using GarneVio.Resources;

namespace GarneVio.Client.Forms.Facade
{
	///<summary>
	/// Controles the Application Flow and encapsulates its UI state (e.g. menu and status)
	///</summary>
    public class Controller
    {
		///<summary>The name of view activated by default</summary>
		public static string HomeView => UserInterfaceConfiguration.Config.HomeView;

		#region Shared (Singleton) Members
		///<summary> The Singleton Instance </summary>
		private static readonly Controller Instance = ControllerFactory.Create();
        ///<summary> The MainForm instance of application</summary>
        private Form mainForm;
        ///<summary> The InvokeForm instance</summary>
        private Form invokeForm;
        private Form wizardForm;
        private Form wizardFormRefactored;
        ///<summary> Gets the MainForm Instance</summary>
        public static Form MainForm => Instance.mainForm;
		/// <summary>
		/// Runs the delegate synchronously on the thread that created the invoke form's handle and
		/// waits for it to finish.
		/// </summary>
		public static void Invoke(Delegate del) { Instance.invokeForm.Invoke(del); }

        public static Form WizardForm => Instance.wizardForm;
		public static Form WizardFormRefactored => Instance.wizardFormRefactored;
		///<summary> The name of active view </summary>
		public static string ActiveView => Instance.activeView;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; the form is re-enabled only when EndUpdate brings it
		/// to zero or below.
		/// </summary>
		private static int updateCount;
        ///<summary> The active view name </summary>
        private string activeView;
		private readonly TasksController taskController;
		///<summary> Gets the TaskController</summary>
		public static TasksController TasksController => Instance.taskController;
		///<summary> The state manager </summary>
		public static ViewState State => Instance.state;

		#endregion Shared (Singleton) Members

		private readonly Stack backHistory = new Stack();
		private readonly Stack forwardHistory = new Stack();
		/// <summary>
		/// Shared by GoTo, tasks and views: Name marks phases such as "startup" and "shutdown", and
		/// Data carries the navigation payload.
		/// </summary>
		private ViewState state = new ViewState();
		/// <summary>
		/// Maps a view name to the container control found on that view, filled lazily by
		/// GetViewDockingControl.
		/// </summary>
		private readonly Hashtable dockedControls = new Hashtable();


		///<summary>
		/// Only one controller is possible in domain
		///</summary>
		public Controller()
        {
            // Instance is still null while the factory runs this constructor, so only the first
            // controller passes this check.
            Trace.Assert(Instance == null, "Only one controller allowed!");

            invokeForm = CreateInvokeForm();

            taskController = new TasksController(this);
			
			mainForm = MainFormFactory.Create();
            wizardForm = WizardFormFactory.Create();
            wizardFormRefactored = WizardFormFactory.CreateRefactoredWizardForm();
        }
        
		private Form CreateInvokeForm()
        {
            invokeForm = new Form();

            // Control.Invoke throws while no window handle exists, so forcing the handle here
            // makes Invoke usable as soon as the controller exists.
            invokeForm.CreateControl();
            var nativeHandle = invokeForm.Handle; // Ensure management (synchronization) thread owns the Handle that asynchronous sender does not own

            return invokeForm;
        }

		#region Wiwards
        /// <summary>
        /// Returns the container control marked inside the view, cached per view name. The first
        /// request creates the view through ViewFactory and stores its container, so later calls
        /// reuse the same control.
        /// </summary>
        private static Control GetViewDockingControl(string view)
        {
			Control dock = (Control)Instance.dockedControls[ view ];
			if( dock == null )
			{
				dock = ControlContainerAttribute.GetContainer( GetViewInstance(view));
				Trace.Assert( dock != null, MessageFormat.DoFormat("Container Control not exist in View '{0}'", view) );
				Instance.dockedControls.Add(view, dock);
			}
			return dock;
		}
        #endregion
		/// <summary>
		/// Moves the view's container into the views container of the form chosen for that view,
		/// then records it as active. The old view is detached only if it sits in that same
		/// container. For example, with "home" active, publishing "backup-start" targets
		/// WizardForm's container, so home's control stays in MainForm.
		/// </summary>
		private static void PublishView(string view)
		{
			Control viewDockingControl = GetViewDockingControl(view);
			Control container = ViewsContainerAttribute.GetContainer(GetMainForm(view));
			Trace.Assert(container != null, "Views Container Control not exist in Main Form");
			if (!String.IsNullOrEmpty(Instance.activeView) && Instance.activeView != view)
			{
				var activeViewDockingControl = GetViewDockingControl(Instance.activeView);
				if (activeViewDockingControl.Parent == container)
					activeViewDockingControl.Parent = null;
			}
			// Setting Parent adds the control to the container; BringToFront puts it on top so it
			// shows above siblings still docked there.
			viewDockingControl.Parent = container;
			viewDockingControl.BringToFront();
			Instance.activeView = view;
		}


        /// <summary>
        /// Views listed here are hosted in WizardForm, both by GetMainForm and by Activate. A
        /// backup or restore step missing from this list is hosted in the main form and gets task
        /// bar updates.
        /// </summary>
        public static bool IsWizardView(string view)
        {
            switch (view)
            {
                case "backup-start": return true;
                case "backup-schedule": return true;
                case "backup-filter": return true;
                case "backup-localbackup": return true;
                case "backup-profiles": return true;
                case "backup-data": return true;
                case "backup-complete": return true;
                case "restore-start": return true;
                case "restore-data": return true;
                case "restore-rules": return true;
                case "restore-filter": return true;
                case "restore-complete": return true;

                default: return false;
            }
        }
		
        /// <summary>
        /// Plays the same role for the "intro-" steps, which GetMainForm routes to
        /// WizardFormRefactored; GetMainForm checks this list before IsWizardView.
        /// </summary>
        public static bool IsRefactoredWizardView(string view)
        {
            switch (view)
            {
                case "intro-start": return true;
                case "intro-security-key": return true;
                case "intro-schedule": return true;
                case "intro-complete": return true;
				case "intro-server": return true;
				case "intro-account": return true;

                default: return false;
            }
        }
		#region Controller navigation Methods
		/// <summary>
		/// Objects that don't implement IView have no guard and always pass; DoCanDeactivate
		/// follows the same rule.
		/// </summary>
		protected static bool DoCanActivate(object view, bool onActivation)
		{
			return !(view is IView) || ((IView)view).CanActivate(onActivation);
		}
		///<summary> Chacks if view can be activated 
		/// <param name="view">The view name</param>
		/// <param name="onActivation">Indicate that check is caussed by view activation</param>
		///</summary>
		public static bool CanActivate(string view, bool onActivation)
		{
			// GetViewInstance creates and caches the view if this is its first use.
			return DoCanActivate(GetViewInstance(view), onActivation);
		}
		protected static bool DoCanDeactivate(object view, bool onDeactivation)
		{
			return !(view is IView) || ((IView)view).CanDeactivate(onDeactivation);
		}
		///<summary> Chacks if view can be deactivated 
		/// <param name="view">The view name</param>
		/// <param name="onDeactivation">Indicate that check is caussed by view deactivation</param>
		///</summary>
		public static bool CanDeactivate(string view, bool onDeactivation)
		{
			return DoCanDeactivate(GetViewInstance(view),onDeactivation);
		}
        
		///<summary>GoTo the specified view</summary>
		///<param name="view">The view name</param>
		///<param name="forceActivation">Whether the forceActivation the same view is forced</param>
		public static bool GoTo(string view, bool forceActivation)
		{
            // Because of short-circuiting, the target view is asked only after the active one
            // agreed to leave; when ActiveView is null, no view is asked to leave.
            var isSuccessfullyNavigated = ( ActiveView == null || CanDeactivate(ActiveView, true) ) && CanActivate(view, true);
            // A request for the view already shown is refused unless it is forced or state data is
            // pending. Example: on "home" with State.Data null, GoTo("home", false) returns false
            // and nothing is activated.
            isSuccessfullyNavigated = isSuccessfullyNavigated && (ActiveView != view || forceActivation || State.Data != null);
			if (isSuccessfullyNavigated)
                Activate(view);
			return isSuccessfullyNavigated;
		}
        /// <summary>
        /// State is set before navigating so CanActivate and Activate see the new values. A change
        /// of data, compared by reference, forces re-activation of the same view, and the previous
        /// name and data come back when navigation is refused.
        /// </summary>
        public static bool GoTo(string view, string state, object stateData)
		{
			var lastState = State.Name;
			var lastStateData = State.Data;

			State.Name = state;
			State.Data = stateData;

			var isSuccessfullyNavigated = lastStateData != stateData ? GoTo(view, true) : GoTo(view, false);
			if(!isSuccessfullyNavigated)
			{
				State.Name = lastState;
				State.Data = lastStateData;
			}
			return isSuccessfullyNavigated;
		}
		///<summary>Go to the HOME view with the specified state</summary>
		///<param name="state">The state</param>
		///<param name="stateData">The state data</param>
		public static void GoHome(string state, object stateData)
		{
			// Unlike GoTo, this skips CanDeactivate and CanActivate, so the current view cannot
			// block the move home.
			State.Name = state;
			State.Data = stateData;
			Activate(HomeView);
		}
		///<summary>Go to the HOME view</summary>
		public static void GoHome()
		{
			Activate(HomeView);
		}
		///<summary>Forces navigation to a home page reset all status</summary>
		public static void ForceGoHome(bool updateHistory)
		{
            // With updateHistory false the active view is forgotten, so Activate does not
            // deactivate it; any exception from activation is discarded.
            if ( !updateHistory )
				Instance.activeView = null;
			try
			{
				Activate(HomeView);
			}
			catch { }
		}
		///<summary>try to navigate home page</summary>
		///<param name="showReason">if problem occurs while navigation, the reson will be desplayed</param>
		public static void TryGoHome(bool updateHistory, bool showReason)
		{
			try
			{
				// Only NavigationException is caught; other exceptions from GoHome reach the
				// caller.
				GoHome();
			}
			catch (NavigationException ex)
			{
				if (showReason)
					MessageDialogs.ShowInformationMessage(ex.Message);
			}
		}

		#endregion
		#region Implementation
		
		/// <summary>
		/// The old view is deactivated before the new one's BeforeActivate, the view is docked
		/// before the form's ActivateView, and Activated comes last. "backuptabview" skips
		/// deactivation, docking and the form call, so ActiveView keeps its previous value.
		/// </summary>
		protected static void Activate(string view)
		{
			Form mainForm = GetMainForm(view);
			if (ActiveView != null && view != "backuptabview")
				Deactivate(ActiveView);

			IView viewInstance = GetViewInstance(view) as IView;

			if (viewInstance != null)
				viewInstance.BeforeActivate();

			if (view != "backuptabview")
				PublishView(view);

			// Wizard steps and "backuptabview" leave the main form's task bar and heading as they
			// are. Every other view gets its tasks refreshed, and the description panel shows the
			// view's configured Description and its large task image.
			if (!(IsWizardView(view) || IsRefactoredWizardView(view) || view == "backuptabview"))
			{
				TasksController.ActivateViewTasks(view);
				var descriptionPanel = DescriptionContainerAttribute.GetContainer(mainForm);
				if (descriptionPanel != null)
				{
					((DescriptionPanel) descriptionPanel).lblHeading.Text = UserInterfaceConfiguration.Config.GetView(view).Description;
					((DescriptionPanel) descriptionPanel).picHeading.Image = ResellerResources.Instance.GetLargeTaskImage(view);
				}
			}

			IMainForm mainFormInstance = mainForm as IMainForm;
			if (mainFormInstance != null && view != "backuptabview")
            {
				mainFormInstance.ActivateView(view);
            }

			if (viewInstance != null)
				viewInstance.Activated();
		}
		protected static void Deactivate(string view)
		{
			// The hosting form is told first, then the view gets its own Deactivated callback.
			IMainForm mainFormInstance = GetMainForm(view) as IMainForm;
			if (mainFormInstance != null)
				mainFormInstance.DeactivateView(view);

			IView viewInstance = GetViewInstance(view) as IView;
			if (viewInstance != null)
				viewInstance.Deactivated();
		}
        #endregion
		#region Controller state Methods

		///<summary>starts procedure of displaing main form</summary>
		public static Form StartUp()
		{
			try
			{
				// Views can see the "startup" name during the first activation. The finally clears
				// it only if nothing replaced it, so a state set by a view during startup
				// survives.
				State.Name = "startup";
                ClearHistory();
                Instance.activeView = null;

				ForceGoHome(false);
			}
			finally 
			{
				if ( "startup".Equals( State.Name ))
					State.Name = string.Empty;
			}
			return MainForm;
		}

		///<summary>performs procedure of shutting down the views</summary>
		public static void ShutDown()
		{
			try
			{
                // Follows the same pattern as StartUp with "shutdown": the active view gets its
                // Deactivate callbacks, but CanDeactivate is not consulted.
                State.Name = "shutdown";
				ClearHistory();
				if (!string.IsNullOrEmpty(ActiveView))
					Deactivate(ActiveView);
				Instance.activeView = null;
			}
			finally
			{
                if ("shutdown".Equals(State.Name))
					State.Name = string.Empty;
			}
		}

        public static bool IsViewRegistered(string name)
        {
            return UserInterfaceConfiguration.Config.GetView(name) != null;
        }
        #endregion

		/// <summary>
		/// Marshals to the thread that owns the current form, then disables it and shows a wait
		/// cursor. Calls nest: Begin, Begin, End leaves the form disabled until a second End brings
		/// the count to zero.
		/// </summary>
		public static void BeginUpdate()
		{
			var currentMainForm = GetCurrentMainForm();

			if (currentMainForm.InvokeRequired)
			{
				currentMainForm.Invoke(new Action<Form>(BeginUpdateBody), currentMainForm);
				return;
			}
			
			BeginUpdateBody(currentMainForm);
		}

		private static void BeginUpdateBody(Form currentMainForm)
		{
			currentMainForm.Enabled = false;
			currentMainForm.Cursor = Cursors.WaitCursor;
			updateCount++;
		}
        
		public static void EndUpdate()
        {
			var currentMainForm = GetCurrentMainForm();

			if (currentMainForm.InvokeRequired)
			{
				// Re-enters itself on the form's thread so the counter is changed only there.
				currentMainForm.Invoke(new Action(EndUpdate));
				return;
			}

			// EndUpdateBody resets the count to zero, so an extra EndUpdate (0 becomes -1) does
			// not leave it negative for the next BeginUpdate.
			if(--updateCount <= 0)
				EndUpdateBody(currentMainForm);
		}

		private static void EndUpdateBody(Form currentMainForm)
        {
			updateCount = 0;
			currentMainForm.Cursor = Cursors.Default;
			currentMainForm.Enabled = true;
		}

		#region Accessing views
		///<summary>Gets the view instance by view name</summary>
		///<param name="name">The name of view</param>
		///<returns>view instance</returns>
		public static Control GetViewInstance(string name)
		{
			// ViewFactory creates views once per name and caches them, so every caller shares the
			// same instance.
			return ViewFactory.GetView(name);
		}
        #endregion
		#region History Members
		///<summary>Clears all states and history</summary>
		public  static void ClearHistory()
        {
            // Called by StartUp and ShutDown, emptying both the back and forward stacks.
            Instance.backHistory.Clear();
            Instance.forwardHistory.Clear();
        }
        #endregion
        private static Form GetCurrentMainForm()
		{
			return GetMainForm(ActiveView);
		}
		/// <summary>
		/// Routes "intro-" steps to WizardFormRefactored and backup or restore steps to WizardForm,
		/// for example "restore-data" to WizardForm. Anything else, including null, goes to
		/// MainForm, since a null string takes a switch's default case.
		/// </summary>
		private static Form GetMainForm(string viewName)
		{
			Form mainForm;
		    if (IsRefactoredWizardView(viewName))
		        mainForm = WizardFormRefactored;
		    else if (IsWizardView(viewName))
            {
		        mainForm = WizardForm;
		    }
			else
            {
				mainForm = MainForm;
		    }

		    return mainForm;

		}
        #region State Members
        ///<summary>Updates the state data without navigating</summary>
        ///<param name="stateData">The state data</param>
        public static void UpdateStateData(object stateData)
        {
            // Writes Data without touching Name or activating anything, so no IView guard runs.
            Instance.state.Data = stateData;
        }
        #endregion

		#region Nested type: NavigationException

		/// <summary>
		/// Caught by TryGoHome, which shows its message when showReason is set.
		/// </summary>
		public class NavigationException : Exception
        {
            public NavigationException(string message) : base(message)
            {
            }
        }
        #endregion
    }
}
