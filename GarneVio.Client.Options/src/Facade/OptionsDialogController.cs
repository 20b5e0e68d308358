/*
 * Runs one options dialog session. It creates the dialog form, creates the configured views that
 * belong to it, moves each view's docking control into the dialog's views container and copies
 * data into those controls. It then shows the dialog modally and, on close, copies values back
 * only if the dialog returned true. While the dialog is shown, the controller observes it and
 * answers activate, deactivate and validate notifications. The views and dockedControls tables are
 * filled per call and cleared when the session ends, so FindViews, InitializeViews and
 * FinalizeViews must run in that order inside CallOptionsDialog.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;

using GarneVio.Interfaces;

using GarneVio.Diagnostics;
using GarneVio.Diagnostics.Interfaces;

using GarneVio.Resources;

using GarneVio.Reflection.Facade;

using GarneVio.Client.Options.Interfaces;
using GarneVio.Client.Options.Factories;
using GarneVio.Client.Options.Attributes;
using GarneVio.Client.Options.Notifications;
using GarneVio.Client.Options.Configuration;

using GarneVio.Client.Shared.Generic;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.Text;

namespace GarneVio.Client.Options.Facade
{
    public class OptionsDialogController : IOptionsDialogController, IObserver
    {
        protected readonly string DialogName;
        protected readonly object Data;

        private Form optionsDialog;
        protected Form OptionsDialog
        {
            get { return optionsDialog; }
        }

        protected IOptionsDialog Options
        {
            get { return optionsDialog as IOptionsDialog; }
        }

        protected Control ViewsContainer
        {
            get { return OptionsDialogAttribute.GetContainer(optionsDialog); }
        }

        /// <summary>
        /// Maps each view path to the view instance created for this session.
        /// </summary>
        private readonly Hashtable views = new Hashtable();
        /// <summary>
        /// Caches the docking control found inside each view, keyed by path, so the lookup by name
        /// runs once per session.
        /// </summary>
        private readonly Hashtable dockedControls = new Hashtable();

        public OptionsDialogController(string dialogName, object data)
        {
            // An empty name is resolved to the default dialog here. This reads
            // OptionsConfiguration.Config, so construction can throw ConfigurationException if the
            // section fails to load.
            this.DialogName = string.IsNullOrEmpty(dialogName) ? OptionsConfiguration.Config.DefaultDialog.Name : dialogName;
            this.Data = data;
        }

        #region [ IObserver Members ]

        public void Update(ISubject subject, string mode, object data)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { this.GetType().ToString(), mode }, string.Empty);

            // Modes other than these three are ignored. The active view path comes from the
            // dialog, not from the notification data.
            switch (mode)
            {
                case OptionsDialogNotifications.DEACTIVATE_VIEW_NOTIFICATION:
                    DeactivateView(this.Options.ActiveView);
                    break;
                case OptionsDialogNotifications.ACTIVATE_VIEW_NOTIFICATION:
                    ActivateView(this.Options.ActiveView);
                    break;
                case OptionsDialogNotifications.VALIDATE_VIEWS_NOTIFICATION:
                    // The dialog passes a ValidateViewsData object and reads Success back after
                    // this call returns.
                    OptionsDialogNotifications.ValidateViewsData validateViewsData = (OptionsDialogNotifications.ValidateViewsData) data;
                    validateViewsData.Success = ValidateViews();
                    break;
            }
        }

        #endregion

        #region [ IOptionsDialogController Members ]

        bool IOptionsDialogController.CallOptionsDialog()
        {
            #region [ Create Dialog ]
            // The using block disposes the form only after FinalizeViews has moved every docking
            // control back to its view, so those controls are no longer children of the dialog
            // being disposed.
            using (Form dialog = CreateOptionsDialog())
            {
                // The field must be set before FindViews and InitializeViews run, because the
                // Options and ViewsContainer properties read it.
                optionsDialog = dialog;

                bool dialogResult = false;
                try
                {
                    #region [ Show Options ]
                    FindViews();

                    InitializeViews();

                    // Attaching only now means the controller receives no notifications while the
                    // views are being merged.
                    this.Options.Attach(this);
                    dialogResult = this.Options.ShowDialog();
                    #endregion
                }
                finally
                {
                    try
                    {
                        // FinalizeViews runs even when ShowDialog throws; dialogResult then stays
                        // false, so no values are written back.
                        FinalizeViews(dialogResult);
                        this.Options.Detach(this);
                        }
                    finally
                    {
                        // The field is cleared even if Detach throws, so Options and
                        // ViewsContainer no longer point at the disposed form.
                        optionsDialog = null;
                    }
                }

                return dialogResult;
            }
            #endregion
        }

        void IOptionsDialogController.ReflectView(string path, bool read)
        {
            ReflectView(path, read);
        }
        
        void IOptionsDialogController.NavigateView(string path)
        {
        }

        bool IOptionsDialogController.ContainsView(string path)
        {
            // Only views loaded for the current session count; once CallOptionsDialog returns, the
            // table is empty and this returns false.
            return views.ContainsKey(path);
        }
        #endregion

        #region [ OptionsDialogController Members ]

        /// <summary>
        /// Override this to supply the dialog form another way; the default builds the configured
        /// dialog named DialogName.
        /// </summary>
        protected virtual Form CreateOptionsDialog()
        {
            return OptionsDialogFactory.Instance.CreateOptionsDialog(DialogName);
        }


        #region [ Views ]

        protected object AddView(OptionsViewSettings viewSettings)
        {
            return AddView(views, viewSettings);
        }

        protected virtual object AddView(IDictionary views, OptionsViewSettings viewSettings)
        {
            // Hashtable.Add below would also throw ArgumentException for a duplicate path; the
            // assert reports it first.
            Trace.Assert(!views.Contains(viewSettings.Path), "Only one Options View can be registered with the same path on the same Options Dialog");

            object view = GenericFactory.Create(viewSettings);
            // IsSubclassOf is false for Control itself, so the view type must derive from Control;
            // GetDockingControl later casts the view to Control.
            Trace.Assert(view.GetType().IsSubclassOf(typeof(Control)), "Options View must be subclass of Control");

            lock (views)
            {
                views.Add(viewSettings.Path, view);
            }

            return view;
        }

        protected virtual void FindViews()
        {
            views.Clear();

            foreach (OptionsViewSettings viewSettings in OptionsConfiguration.Config.GetViews())
            {
                OptionsDialogSettings optionsDialogSettings = OptionsConfiguration.Config.GetDialog(DialogName);
                string dialogName = OptionsPathParser.GetOptionsDialogName(viewSettings.Path);

                bool isEmpty = string.IsNullOrEmpty(dialogName);
                if ((isEmpty && optionsDialogSettings.Default) || (!isEmpty && dialogName.Equals(optionsDialogSettings.Name)))
                {
                    AddView(viewSettings);
                }
            }
        }

        protected virtual void InitializeViews()
        {
            #region [ Init All ]
            // BeginUpdate and EndUpdate bracket the whole batch of merges; EndUpdate sits in
            // finally so it runs even if one view fails.
            Options.BeginUpdate();
            try
            {
                this.Options.ClearViews();

                // The cache is cleared so docking controls are looked up again for this session's
                // view instances.
                dockedControls.Clear();

                object view;
                Control dockingControl;
                foreach (string path in views.Keys)
                {
                    view = views[path];

                    #region [ Initialize Control ]
                    dockingControl = GetDockingControl(path);
                    Trace.Assert(dockingControl != null, MessageFormat.DoFormat("DockingControl not exist in Options View. \n Options View: {0} \n Control: {1}", path, OptionsViewAttribute.GetDockingControlName(view)));

                    // Docked controls start hidden, and only ActivateView makes one visible.
                    dockingControl.Visible = false;
                    dockingControl.Parent = this.ViewsContainer;

                    // Data is copied into the controls before the view is merged into the dialog
                    // and told it is Docked.
                    ReflectView(path, true);
                    // That view is still docked, filled and notified; only its entry in the dialog
                    // is left out.
                    if (path != "options://Opties/Account" || ResellerResources.Instance.ChangePassword)
                    { // hides the change password page in the hosted server version
                        this.Options.MergeView(path);
                    }

                    NotifyView(view, OptionsViewState.Docked);
                    #endregion
                }

                // Views were merged in Hashtable order, which is unspecified, and SortViews runs
                // once after all merges.
                this.Options.SortViews();
            }
            finally
            {
                Options.EndUpdate();
            }
            #endregion
        }

        protected virtual void FinalizeViews(bool saveData)
        {
            try
            {
                // Focus moves to the container before any values are read back from the docked
                // controls.
                this.ViewsContainer.Select();

                #region [ Finalize All ]
                object view;
                foreach (string path in views.Keys)
                {
                    view = views[path];

                    #region [ Finalize Control ]
                    NotifyView(view, OptionsViewState.UnDocking);

                    // Values are written back only when the dialog was accepted, but the docking
                    // control is returned to its view either way.
                    if (saveData)
                    {
                        ReflectView(path, false);
                    }

                    GetDockingControl(path).Parent = (Control)view;
                    NotifyView(view, OptionsViewState.UnDocked);
                    #endregion
                }
                #endregion
            }
            finally
            {
                // Both tables are emptied even if a view fails, so the controller holds no views
                // after the session.
                dockedControls.Clear();
                views.Clear();
            }
        }

        protected void DoReflectView(object view, bool read, object data)
        {
            // A view that does not implement IOptionsView still gets the OnReflectView hook.
            IOptionsView thisView = view as IOptionsView;
            if (thisView != null)
            {
                thisView.Reflect(read, data);
            }

            OnReflectView(view, read, data);
        }

        protected void NotifyView(object view, OptionsViewState state)
        {
            IOptionsView thisView = view as IOptionsView;
            if (thisView != null)
            {
                thisView.UpdateState(state);
            }

            OnNotifyView(view, state);
        }

        protected void NotifyViews(OptionsViewState state)
        {
            foreach (object view in views.Values)
            {
                NotifyView(view, state);
            }
        }

        protected virtual void OnNotifyView(object view, OptionsViewState state)
        {
            //To be overridden
        }

        protected virtual void OnReflectView(object view, bool read, object data)
        {
            //To be overridden
        }

        /// <summary>
        /// The copy is skipped when the view's data is null or its attribute has ShouldReflect
        /// false. With read true, values go from the data object into the docking control, and with
        /// read false they go back into the data. The reflection flags come from the data object's
        /// ClassReflectableAttribute, and after the copy the view's own Reflect and OnReflectView
        /// run.
        /// </summary>
        protected virtual void ReflectView(string path, bool read)
        {
            object data = GetViewData(path);
            object view = views[path];

            if (data != null && OptionsViewAttribute.ShouldReflectView(view))
            {
                ReflectingMembers flags = ClassReflectableAttribute.GetObjectReflectionFlags(data);
                if (read)
                {
                    Reflector.BinToControl(data, GetDockingControl(path), flags);
                }
                else
                {
                    Reflector.ControlToBin(GetDockingControl(path), data, flags);
                }

                DoReflectView(view, read, data);
            }
        }

        protected void ReflectViews(bool read)
        {
            foreach (string path in views.Keys)
            {
                ReflectView(path, read);
            }
        }

        /// <summary>
        /// Validation stops at the first view that fails and returns false; with no views it
        /// returns true. Views are checked in Hashtable order.
        /// </summary>
        protected bool ValidateViews()
        {
            bool result = true;

            foreach (string path in views.Keys)
            {
                result = ValidateView(path);
                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        protected virtual bool ValidateView(string path)
        {
            // A view that does not implement IValidator always passes.
            IValidator view = views[path] as IValidator;
            if (view == null)
            {
                return true;
            }

            return view.Validate(GetViewData(path));
        }

        protected virtual void DeactivateView(string path)
        {
            // The dialog's ActiveView may be empty or may name a view this controller did not
            // load; both cases are ignored.
            if (string.IsNullOrEmpty(path) || !views.ContainsKey(path))
            {
                return;
            }

            GetDockingControl(path).Visible = false;
            NotifyView(views[path], OptionsViewState.Inactive);
        }

        protected virtual void ActivateView(string path)
        {
            if (string.IsNullOrEmpty(path) || !views.ContainsKey(path))
            {
                return;
            }

            Control activeControl = GetDockingControl(path);
            activeControl.Visible = true;
            // All docking controls share the views container, so bringing this one to the front
            // places it over the others.
            activeControl.BringToFront();

            NotifyView(views[path], OptionsViewState.Active);
        }

        protected Control GetDockingControl(string path)
        {
            // Lookups are cached for the session; the first request finds the control by the name
            // given in the view's OptionsViewAttribute.
            Control dockingControl = (Control)dockedControls[path];

            if (dockingControl == null)
            {
                Control view = (Control)views[path];
                dockingControl = OptionsViewAttribute.GetDockingControl(view);
                dockedControls.Add(path, dockingControl);
            }

            return dockingControl;
        }

        /// <summary>
        /// By default every view gets the same Data object; override this to give each path its own
        /// data.
        /// </summary>
        protected virtual object GetViewData(string path)
        {
            return this.Data;
        }

        protected object GetView(string path)
        {
            return views[path];
        }

        #endregion

        #endregion


        #region [ Static Members ]

        public static bool CallOptionsDialog()
        {
            return CallOptionsDialog(null, null);
        }

        public static bool CallOptionsDialog(object data)
        {
            return CallOptionsDialog(null, data);
        }

        public static bool CallOptionsDialog(string name, object data)
        {
            // Each call builds a new controller, so no views or dialog state carry over between
            // calls, and a null name opens the default dialog.
            IOptionsDialogController controller = new OptionsDialogController(name, data);
            return controller.CallOptionsDialog();
        }

        #endregion

    }
}
