/*
 * Shows the scheduled backup tasks held by the remote service, fills a details panel for a single
 * selected task, and lets the user create, edit, delete and start tasks. Tasks flow from the
 * remote service through UpdateView and UpdateTasks into list items whose Text is the task name
 * and whose Tag is the task. A selection change then drives UpdateTaskInfo, which re-reads the
 * task by name and lists its resources. Proxy callbacks and observer notifications may arrive off
 * the UI thread, so they rebuild the list through the dispatcher. DoIdle recomputes button states
 * on every idle pass. New and edit flows set the controller state and remote editing flag around a
 * modal properties dialog, then clear them afterwards.
 */
namespace GarneVio.Client.Facade.Wpf.Views.Main
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	
	using GarneVio.Client.Forms;
	using GarneVio.Client.Forms.Interfaces;
	using static GarneVio.Business.Common.StateConstants;
	using GarneVio.Client.Shared.SystemCore;
	using GarneVio.Client.Shared.Text;
	using GarneVio.Interfaces;
	using GarneVio.Business;
	using GarneVio.Entities;
	using GarneVio.Business.Scheduler.Schedulers;
	using GarneVio.Business.Scheduler;
	using GarneVio.Business.Scheduler.Abstract;
	using GarneVio.Business.ResourceModel;
	using GarneVio.Client.Wpf.Backup;
	using GarneVio.Plugins.Common.Interfaces;
	using GarneVio.Plugins.Common.Implementation;
	using GarneVio.Client.WpfForms;
	using GarneVio.Client.WpfForms.ResourceHelpers;
	using GarneVio.DomainObjects.Plugins;
	using GarneVio.ExchangeVssHelper;
	using GarneVio.Logging;
	using GarneVio.Resources;
    using GarneVio.Client.WpfForms.Style;
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.Client.Shared.Helpers;

	using Controller = GarneVio.Client.Forms.Facade.Controller;
	using ListViewItem = System.Windows.Forms.ListViewItem;
	
	/// <summary>
	/// Interaction logic for ScheduleTasksControl.xaml
	/// </summary>
	public partial class ScheduleTasksControl : UserControl, IView, IObserver, IViewIdle
	{
        /// <summary>
        /// Last backuping flag seen from the remote status; AppStatusManagerAppStatusChanged
        /// compares each new status against it to detect when a backup ends.
        /// </summary>
        private bool IsBackuping { get; set; }

        /// <summary>
        /// Localized strings filled by Localize; the control is its own DataContext, so these are
        /// reachable from the markup.
        /// </summary>
        public string SelectTaskText { get; set; }
        public string NoTasksToSelectText { get; set; }
        public string TasksNotFoundText { get; set; }
        public string TaskNotSelectedText { get; set; }
        public string NoTaskFound { get; set; }
        public string NoTaskToSelect { get; set; }

        #region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduleTasksControl"/> class.
		/// </summary>
		public ScheduleTasksControl()
		{
			// The proxy callbacks subscribed below may fire as soon as they are attached, so the
			// named elements must already exist.
			InitializeComponent();
            ApplicationManager.Proxy.Callbacks.AppStatusChanged += AppStatusManagerAppStatusChanged;
            ApplicationManager.Proxy.Callbacks.TasksSaved += OnTasksSaved;
            ApplicationManager.Proxy.Callbacks.TasksLoaded += OnTasksLoaded;
            ApplicationManager.Proxy.Callbacks.TaskCounting += TasksManagerTaskCounting;
            ApplicationManager.Proxy.Callbacks.TaskCounted += TasksManagerOnTaskCounted;
            

            // Seeds the flag from the current remote status so that the first AppStatusChanged
            // compares against the real state rather than false.
            IsBackuping = ApplicationManager.Proxy.RemoteService.GetAppStatus().IsBackuping;
            // Localize runs before DataContext is assigned, so the text properties already hold
            // their values when the control is bound.
            Localize();
            DataContext = this;
		}
        #endregion

        #region Events
		
		#region StartButton
		/// <summary>
		/// Handles the Click event of the StartButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void StartButtonClick(object sender, EventArgs e)
		{
			// Start acts only on a single selection; with several rows selected the click does
			// nothing.
			if (this.TasksView.SelectedItems.Count == 1)
			{
                // Disabled at once so a second click cannot start the task twice; DoIdle enables
                // it again on a later idle pass.
                StartButton.IsEnabled = false;
				ListViewItem item = this.TasksView.SelectedItems[0] as ListViewItem;
				if (item != null)
				{
					AbstractSchedulePluginTask selectedTask = item.Tag as AbstractSchedulePluginTask;
					// Skips the loading placeholder row, whose Tag is null, and any row whose Tag
					// is not a task.
					if (selectedTask is AbstractSchedulePluginTask)
					{
						this.StartTask(selectedTask);
					}
				}
			}
		}
		#endregion

		#region BtnNewTask
		/// <summary>
		/// Handles the Click event of the BtnNewTask control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void BtnNewTaskClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Shows the wait cursor during setup; ShowTaskPropertiesDialog resets it to
				// default before the modal dialog opens.
				Controller.MainForm.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				AbstractSchedulePluginTask newTask = new SchedulePluginTask();
				newTask.Active = true;
				// A new task starts active and takes the retention value from the current remote
				// service settings; the remote service generates its name.
				newTask.RetentionValue = RemoteServiceSettings.Settings.RetentionValue;
				newTask.IsNewTask = true;
				newTask.TaskName = ApplicationManager.Proxy.RemoteService.CreateNewTaskName();
				newTask.Editing = true;
			    // Publishes the task being edited in the shared controller state while the dialog
			    // is open; this is cleared again once the dialog closes.
			    Controller.State.Name = "edit-scheduler-task";
				Controller.State.Data = new ScheduleTaskStateData(newTask, null);
				// Blocks until the user closes the dialog; the returned dialog is read below for
				// StartImmediately.
				TaskProperties newTaskDlg = this.ShowTaskPropertiesDialog(newTask);

				// Clears the remote editing flag on the new task's name once the dialog has
				// closed.
				ApplicationManager.Proxy.RemoteService.SetEditingStatus(newTask.TaskName, false);
				Controller.MainForm.Refresh();
			    this.UpdateView();
				Controller.State.Name = string.Empty;
				Controller.State.Data = null;
				if (newTaskDlg.StartImmediately)
				{
					// Fetched again by name so that the task started is the remote service's
					// stored copy, not the local object passed to the dialog.
					AbstractSchedulePluginTask task = ApplicationManager.Proxy.RemoteService.GetTaskByName(newTask.TaskName);
					this.StartTask(task);
				}
			}
			catch (Exception ex)
			{
				LoggerService.LogError("Failed to create a new task", ex);
				// The failure is logged and rethrown; the finally block still refreshes the list
				// and panel first.
				throw;
			}
			finally
			{
				UpdateView();
				UpdatePanelsView();
			}
		}

	    /// <summary>
	    /// Opens the modal properties dialog for a task, optionally wiring applyButtonClick to its
	    /// Apply button, and returns the closed dialog so callers can read its result.
	    /// </summary>
	    private TaskProperties ShowTaskPropertiesDialog(AbstractSchedulePluginTask task, Action applyButtonClick = null)
	    {
			TaskProperties taskPropertiesDlg = new TaskProperties(task);
            if (applyButtonClick != null)
            {
                taskPropertiesDlg.OnApplyButtonClick += applyButtonClick;
            }

			// The dialog is a WPF window and the main form is a Windows Forms window, so ownership
			// is set through the native handle to keep the dialog above the main form.
			System.Windows.Interop.WindowInteropHelper interopHelper = new System.Windows.Interop.WindowInteropHelper(taskPropertiesDlg);
			interopHelper.Owner = Controller.MainForm.Handle;

            Controller.MainForm.Cursor = System.Windows.Forms.Cursors.Default;
			taskPropertiesDlg.ShowDialog();
	        return taskPropertiesDlg;
	    }
		#endregion

		#region DeleteTaskButton
		/// <summary>
		/// Handles the Click event of the DeleteTaskButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void DeleteTaskButtonClick(object sender, EventArgs e)
		{
			// Nothing is selected, so there is nothing to delete and no prompt is shown.
			if (this.TasksView.SelectedItems.Count == 0)
			{
				return;
			}
			// With one row selected the prompt names that task; with several a generic prompt is
			// used. Declining either prompt cancels the whole delete.
			if (this.TasksView.SelectedItems.Count == 1 && !MessageDialogs.QueryMessage(String.Format(ResourceStrings.GetString("DELETE_SCHEDULER_TASK_QUERY"), ((ListViewItem)this.TasksView.SelectedItems[0]).Text), true))
			{
				return;
			}
			if (this.TasksView.SelectedItems.Count > 1 && !MessageDialogs.QueryMessage(ResourceStrings.GetString("DELETE_SCHEDULER_TASKS_QUERY"), true))
			{
				return;
			}

			// Snapshot of the names that currently exist remotely; names are removed as they are
			// deleted so a name selected twice is not deleted twice.
			List<string> taskNames = new List<string>(ApplicationManager.Proxy.RemoteService.GetAllTaskNames());
			// Walks the selection from last to first.
			for (int i = this.TasksView.SelectedItems.Count - 1; i >= 0; i--)
			{
				string taskName = ((ListViewItem)this.TasksView.SelectedItems[i]).Text;
				int index = taskNames.IndexOf(taskName);
				if (-1 != index)
				{
					string curTaskName = ApplicationManager.Proxy.RemoteService.GetCurrentTaskName();
					// Refuses to delete the task the service is currently running, and refuses
					// every deletion while any backup is in progress; each refused task gets its
					// own message.
					if (curTaskName == taskName || ClientApplicationStatus.Status.IsBackuping)
					{
						MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("CANT_DELETE") + " : " + taskName, true);
					}
					else
					{
						ApplicationManager.Proxy.RemoteService.DeleteTask(taskName);
						taskNames.RemoveAt(index);
					}
				}
			}
			// Clears the selection before the rebuild so no deleted task remains selected.
			TasksView.SelectedIndex = -1;
			UpdateView();
			UpdatePanelsView();
		}
		#endregion

		#region EditButton
		/// <summary>
		/// Handles the Click event of the EditButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void EditButtonClick(object sender, EventArgs e)
		{
			if (this.TasksView.SelectedItems.Count == 1)
			{
                // The row index is captured before the dialog opens so the Apply callback and the
                // post-dialog refresh update the same row.
                int selectedTaskIndex = this.TasksView.SelectedIndex;
                // Disabled while the dialog is open; DoIdle re-enables it. If the task is not
                // found below, the method returns with the button still disabled until that next
                // idle pass.
                EditButton.IsEnabled = false;
				AbstractSchedulePluginTask editedTask = ApplicationManager.Proxy.RemoteService.GetTaskByName(((ListViewItem)this.TasksView.SelectedItems[0]).Text);
				if (editedTask == null)
				{
					return;
				}
				Controller.MainForm.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				// Marks the task as being edited on the remote service; every path below clears
				// this flag again.
				ApplicationManager.Proxy.RemoteService.SetEditingStatus(editedTask.TaskName, true);
				Controller.State.Name = "edit-scheduler-task";
				Controller.State.Data = new ScheduleTaskStateData(editedTask, null);

			    TaskProperties editTaskDlg;
				try
				{
					// Apply inside the dialog refreshes the list row with the edited task without
					// closing the dialog.
					editTaskDlg = this.ShowTaskPropertiesDialog(editedTask, () => UpdateSelectedTask(selectedTaskIndex, editedTask));
				}
				catch (Exception ex)
				{
					// Unlike the new-task flow, a failure here is logged and swallowed after
					// restoring the cursor, the editing flag and the controller state.
					LoggerService.LogError("Failed to edit task", ex);
			        Controller.MainForm.Cursor = System.Windows.Forms.Cursors.Default;
					ApplicationManager.Proxy.RemoteService.SetEditingStatus(editedTask.TaskName, false);
					Controller.State.Name = string.Empty;
					Controller.State.Data = null;
					return;
				}

				ApplicationManager.Proxy.RemoteService.SetEditingStatus(editedTask.TaskName, false);
				Controller.MainForm.Refresh();

                // Refreshes the row and details after the dialog closes, whether it was confirmed
                // or cancelled.
                UpdateSelectedTask(selectedTaskIndex, editedTask);
                
				if (editTaskDlg.StartImmediately)
				{
					this.StartTask(ApplicationManager.Proxy.RemoteService.GetTaskByName(editedTask.TaskName));
				}
			}
		}

	    /// <summary>
	    /// Writes the edited task into the row at selIndex, then rebuilds the list. The rebuild
	    /// keeps the selection by comparing each new task with the selected row's Tag, so setting
	    /// Tag to editedTask here decides which task is selected afterwards.
	    /// </summary>
	    private void UpdateSelectedTask(int selIndex, AbstractSchedulePluginTask editedTask)
	    {
			ListViewItem selectedItem = (ListViewItem)this.TasksView.Items[selIndex];
			selectedItem.Tag = editedTask;
			selectedItem.Text = editedTask.TaskName;
			// Image index 0 marks an active task and 1 an inactive one; UpdateTasks uses the same
			// mapping.
			selectedItem.ImageIndex = editedTask.Active ? 0 : 1;
			UpdateView();
			TasksViewSelectedIndexChanged(this, null);
	    }
		#endregion

		#region TasksView
		/// <summary>
		/// Handles the SelectedIndexChanged event of the TasksView control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Event data.</param>
		private void TasksViewSelectedIndexChanged(object sender, EventArgs e)
		{
			// Passing null makes UpdateTaskInfo fetch the selected task again from the remote
			// service by its name.
			UpdateTaskInfo(null);
		}

		/// <summary>
		/// Handles the MouseUp event of the TasksView control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Event data.</param>
		private void TasksViewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Shows the select-task panel if the click left nothing selected.
			UpdatePanelsView();
		}
		
		/// <summary>
		/// Handles the KeyDown event of the TasksView control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Event data.</param>
		private void TasksViewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
            // Return opens the editor and Delete runs the delete flow with its confirmation
            // prompts, both acting on the current selection.
            if (e.Key == System.Windows.Input.Key.Return)
			{
				this.EditButtonClick(sender, e);
			}
			else if (e.Key == System.Windows.Input.Key.Delete)
			{
				this.DeleteTaskButtonClick(null, new EventArgs());
			}
		}

		/// <summary>
		/// Handles the DoubleClick event of the TasksView control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Event data.</param>
		private void TasksViewDoubleClick(object sender, EventArgs e)
		{
		    // Before tasks are loaded the list holds only the loading placeholder, so double-click
		    // does not open the editor.
		    var tasksLoaded = ApplicationManager.Proxy.RemoteService.IsTasksLoaded();
            if (tasksLoaded)
            {
                this.EditButtonClick(sender, e);
            }
		}
		#endregion
		#endregion

        #region Implementing IViewIdle

        /// <summary>
        /// ViewIdle.
        /// </summary>
        public void DoIdle()
        {
            // Creating tasks is blocked for migrated users and until the remote task list has
            // loaded.
            NewTaskButton.IsEnabled = !RegistryHelper.IsUserMigrated() && ApplicationManager.Proxy.RemoteService.IsTasksLoaded();
            if (!ApplicationManager.Proxy.RemoteService.IsTasksLoaded())
            {
                // Until tasks are loaded every task button is disabled, whatever is selected.
                DeleteTaskButton.IsEnabled = StartButton.IsEnabled = EditButton.IsEnabled = false;
                return;
            }
            DeleteTaskButton.IsEnabled = this.TasksView.Items.Count > 0 && this.TasksView.SelectedItems.Count > 0;
			// Start needs no backup or restore in progress, an online status and exactly one
			// selected row.
			StartButton.IsEnabled = !ClientApplicationStatus.Status.IsProcessingBackupOrRestore && ClientApplicationStatus.Status.IsStatusOnline && this.TasksView.SelectedItems.Count == 1;
            EditButton.IsEnabled = this.TasksView.SelectedItems.Count == 1;
            // The select-task panel covers the details area unless exactly one row is selected.
            PnlSelectTask.Visibility = TasksView.SelectedItems.Count == 1 ? Visibility.Hidden : Visibility.Visible;
        }
        #endregion

        #region Implementing IView

        /// <summary>
        /// Views the before show screen. (BeforeActivate)
        /// </summary>
        public void BeforeActivate()
        {
            // Reloads the list from the remote service each time the view is about to be shown.
            this.UpdateView();
        }

        /// <summary>
        /// Determines whether this view is the CanActivate.
        /// </summary>
        /// <param name="onActivation">true if [on activation]; otherwise, false.</param>
        /// <returns>
        /// True if Accepts Show; False otherwise.
        /// </returns>
        public bool CanActivate(bool onActivation)
        {
            return true;
        }

        /// <summary>
        /// Views the show screen. (Activate)
        /// </summary>
        public void Activated()
        {
            // Refreshes the details panel for whatever row is selected when the view becomes
            // visible.
            TasksViewSelectedIndexChanged(this, null);
        }

        /// <summary>
        /// Determines whether this HasChanges.
        /// </summary>
        /// <param name="onDeactivation">true if [on deactivation].</param>
        /// <returns>
        /// <c>True</c> if [HasChanges] [the specified on deactivation]; otherwise, <c>false</c>.
        /// </returns>
        public bool CanDeactivate(bool onDeactivation)
        {
            return true;
        }

        /// <summary>
        /// Views the close screen. (Deactivate)
        /// </summary>
        public void Deactivated()
        {
        }
        #endregion

        #region Implementing IObserver

        /// <summary>
        /// Update method for observer update.
        /// </summary>
        /// <param name="subject">
        /// The subject.
        /// </param>
        /// <param name="mode">
        /// The mode of the update event.
        /// </param>
        /// <param name="data">
        /// The optional data parameter.
        /// </param>
        void IObserver.Update(ISubject subject, string mode, object data)
        {
            // Every notification is traced with this type's name and the mode, including modes
            // that are then ignored.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { this.GetType().ToString(), mode }, string.Empty);
            switch (mode)
            {
                case "backup-finished":
                    // Notifications may arrive on another thread, so the rebuild is run
                    // synchronously on the list's dispatcher thread; only these two modes trigger
                    // it.
                    this.TasksView.Dispatcher.Invoke(new Action(UpdateView));
                    break;
                case "scheduler-tasks-loaded":
                    this.TasksView.Dispatcher.Invoke(new Action(UpdateView));
                    break;
            }
        }

        #endregion

        #region Update Methodes

		/// <summary>
		/// Updates the view.
		/// </summary>
		internal void UpdateView()
        {
            try
            {
                // Does nothing when there is no proxy; remote failures are logged and rethrown to
                // the caller.
                if (ApplicationManager.Proxy != null)
                {
                    this.UpdateTasks(ApplicationManager.Proxy.RemoteService.GetAllTasks());
                }
            }
            catch (Exception ex)
            {
                LoggerService.LogError("Failed to update view", ex);
                throw;
            }
        }

		/// <summary>
		/// Updates the tasks list.
		/// </summary>
		private void UpdateTasks(IEnumerable<AbstractSchedulePluginTask> tasks)
		{
            // Before the service has loaded its tasks the list shows a single loading row with a
            // null Tag; UpdateTaskInfo and StartButtonClick recognise that row by its null Tag.
            if (!ApplicationManager.Proxy.RemoteService.IsTasksLoaded())
			{
                this.TasksView.BeginInit();
                this.TasksView.Items.Clear();
			    this.TasksView.Items.Add(new ListViewItem()
			    {
			        Text = ResourceStrings.GetString("LOADINGTASKS"),
			        Tag = null
			    });
                this.TasksView.EndInit();
				return;
			}

			// The selected task is remembered before the items are cleared so that it can be
			// reselected among the rebuilt rows.
			AbstractSchedulePluginTask currentSelItem = null;
			if (this.TasksView.SelectedItems.Count == 1)
			{
				currentSelItem = ((ListViewItem)this.TasksView.SelectedItems[0]).Tag as AbstractSchedulePluginTask;
			}

			this.TasksView.BeginInit();
			this.TasksView.Items.Clear();
            // Rows follow the order in which the remote service returns tasks.
            foreach (AbstractSchedulePluginTask task in tasks)
			{
				ListViewItem item = new ListViewItem
					{
						Text = task.TaskName, Tag = task, ImageKey = string.Empty
					};
				// Reselection relies on the task's Equals, since the rebuilt rows hold task
				// objects freshly returned by the remote service.
				if (task.Equals(currentSelItem))
				{
					item.Selected = true;
				}
				item.ImageIndex = task.Active ? 0 : 1;

				this.TasksView.Items.Add(item);
			}

			// The details panel is refreshed inside the BeginInit and EndInit batch, after every
			// row has been added.
			this.TasksViewSelectedIndexChanged(this, null);
			this.TasksView.EndInit();
		}

		/// <summary>
		/// Starts the current task.
		/// </summary>
		private void StartTask(AbstractSchedulePluginTask task)
		{
            // A task with no selected resources is not started; the user gets an error naming the
            // task instead.
            if (!task.HasResources())
			{
				string message = task.TaskName + ": " + ResourceStrings.GetString("NO_RESOURCES_SELECTED");
				MessageDialogs.ShowErrorMessage(message, true);
				return;
			}

			((MainForm)Controller.MainForm).StartTask(task);
		}

		/// <summary>
		/// Updates the task info.
		/// </summary>
		private void UpdateTaskInfo(AbstractSchedulePluginTask task)
		{
            // The loading placeholder is selected: only the select-task panel is shown and no
            // remote lookup is made.
            if (this.TasksView.SelectedItems.Count == 1 && ((ListViewItem)TasksView.SelectedItems[0]).Tag == null && !ApplicationManager.Proxy.RemoteService.IsTasksLoaded())
            {
                this.PnlSelectTask.Visibility = Visibility.Visible;
                return;
            }

			if (this.TasksView.SelectedItems.Count == 1)
			{
				// Every detail field is blanked first so no value from the previously shown task
				// survives a field that is not filled below.
				EditButton.IsEnabled = true;
				this.PnlSelectTask.Visibility = Visibility.Hidden;

				// change labels text
				LblTaskName.Text = string.Empty;
                TbDescriptionText.Text = string.Empty;
				LblFrequencyText.Content = string.Empty;
				LblCreatedText.Content = string.Empty;
				LblLastStartDateText.Content = string.Empty;
				LblNextStartDateText.Content = string.Empty;
				LblNumberofFilesText.Content = string.Empty;
				LblTotalSizeText.Content = string.Empty;
				this.SelectedResourcesView.Items.Clear();
				if (this.TasksView.SelectedItems.Count == 1)
				{
					if (task == null)
					{
						// The task is looked up by the selected row's text, so the details always
						// come from the remote copy, not from the row's Tag.
						task = ApplicationManager.Proxy.RemoteService.GetTaskByName(((ListViewItem)this.TasksView.Items[this.TasksView.SelectedIndex]).Text);
					}

					string size;
					string filesCnt;

					// Size and file count follow a precedence. A total of zero or less shows
					// "unknown" and asks the service to recount; the results arrive through the
					// TaskCounting and TaskCounted callbacks. Otherwise an in-process total above
					// zero wins over the stored total. For example, TotalSize 5000 with
					// InProcessTotalSize 1200 shows the formatted 1200 bytes and
					// InProcessTotalFiles.
					if (task.TotalSize <= 0)
					{
						size = ResourceStrings.GetString("TASKSIZE_UNKNOWN");
						filesCnt = ResourceStrings.GetString("TASKSIZE_UNKNOWN");
						ApplicationManager.Proxy.RemoteService.ResetCounting(task);
					}
					else if (task.InProcessTotalSize > 0)
					{
						size = StringUtils.DisplaySizeFromBytes(task.InProcessTotalSize);
						filesCnt = string.Format("{0:G}", task.InProcessTotalFiles);
					}
					else
					{
						size = StringUtils.DisplaySizeFromBytes(task.TotalSize);
						filesCnt = string.Format("{0:G}", task.TotalFiles);
					}

					LblTaskName.Text = task.TaskName;
					TbDescriptionText.Text = task.TaskDescription;

					// Schedule types other than these four leave the frequency label blank;
					// MultiDay is shown with the DAILY text.
					switch (task.RealScheduler.ScheduleType)
					{
						case ScheduleType.Monthly:
							LblFrequencyText.Content = ResourceStrings.GetString("MONTHLY");
							break;
						case ScheduleType.Weekly:
							LblFrequencyText.Content = ResourceStrings.GetString("WEEKLY");
							break;
						case ScheduleType.Once:
							LblFrequencyText.Content = ResourceStrings.GetString("ONCE");
							break;
						case ScheduleType.MultiDay:
							LblFrequencyText.Content = ResourceStrings.GetString("DAILY");
							break;
					}

					LblCreatedText.Content = task.CreationDate.ToShortDateString() + " " + task.CreationDate.ToShortTimeString();

					// DateTime.MinValue in LastStart means the task has never run.
					if (task.RealScheduler.LastStart == DateTime.MinValue)
					{
						LblLastStartDateText.Content = ResourceStrings.GetString("TASKLASTSTARTDATE_NOTRUN");
					}
					else
					{
						LblLastStartDateText.Content = task.RealScheduler.LastStart.ToShortDateString() + " " + task.RealScheduler.LastStart.ToShortTimeString();
					}

					// An inactive task shows the inactive text, and a run-once task that has
					// already run shows not applicable; only the remaining tasks compute a next
					// start.
					if (!task.Active)
					{
						LblNextStartDateText.Content = ResourceStrings.GetString("TASKNEXTSTARTDATE_INACTIVE");
					}
					else if (task.RealScheduler.ScheduleType == ScheduleType.Once && ((OnceScheduler)task.RealScheduler).RunOnceDone)
					{
						LblNextStartDateText.Content = ResourceStrings.GetString("TASKNEXTSTARTDATE_NOTAPPLICABLE");
					}
					else
					{
						DateTime nextStart = task.NextStart();
						LblNextStartDateText.Content = nextStart.ToShortDateString() + " " + nextStart.ToShortTimeString();
					}

					LblNumberofFilesText.Content = filesCnt;
					LblTotalSizeText.Content = size;

					// Each resource kind is stored in the plugin task as a serialized list under
					// its own key and is deserialized here to fill the resources list.
					var fileResources = ObjectSerializer.DeserializeObject<List<ClientFile>>(task.PluginTask.Get("Files"));
					var folderResources = ObjectSerializer.DeserializeObject<List<ClientFolder>>(task.PluginTask.Get("Folders"));
					var exchangeEseStores = ObjectSerializer.DeserializeObject<List<ClientExchangeStore>>(task.PluginTask.Get("ExchangeEseStores"));
					var exchangeVssStores = ObjectSerializer.DeserializeObject<List<ClientExchangeStore>>(task.PluginTask.Get("ExchangeVssStores"));
					var sqlDatabases = ObjectSerializer.DeserializeObject<List<ClientSQLDatabase>>(task.PluginTask.Get("SqlDatabases"));
					var ntSystemstates = ObjectSerializer.DeserializeObject<List<ClientSystemstate>>(task.PluginTask.Get("NtSystemstates"));
					var mapiMailbox = ObjectSerializer.DeserializeObject<List<ClientMAPIResource>>(task.PluginTask.Get("MAPIResources"));
					var pluginResources = ObjectSerializer.DeserializeObject<List<PluginResourceDo>>(task.PluginTask.Get("Systemstates"));

					foreach (var fileResource in fileResources)
					{
						// Each resource row holds the display name and a type text in two columns,
						// with the resource object in Tag.
						ListViewItem itemFromResource = new ListViewItem(new[] { fileResource.Name, ResourceStrings.GetString("FILE_RESOURCE") }, 0)
						{
							Name = ResourceStrings.GetString("FILE_RESOURCE"),
							Tag = fileResource
						};
						this.SelectedResourcesView.Items.Add(itemFromResource);
					}

					foreach (ClientFolder folder in folderResources)
					{
                            ListViewItem item = new ListViewItem(new[] { folder.Name, ResourceStrings.GetString("FOLDER_RESOURCE") }, 0)
						                       	{
						                       		Name = ResourceStrings.GetString("FOLDER_RESOURCE"),
						                       		Tag = folder
						                       	};
					     this.SelectedResourcesView.Items.Add(item);
					}

					foreach (ClientExchangeStore store in exchangeEseStores)
					{
                            ListViewItem item = new ListViewItem(new[] { store.Name, "Exchange store" }, 0)
						                       	{ Tag = store };
					     this.SelectedResourcesView.Items.Add(item);
					}

					if (exchangeVssStores != null)
					{
						foreach (ClientExchangeStore store in exchangeVssStores)
						{
							// A VSS store with mailboxes is listed per selected mailbox when only
							// some are selected or the store's log name is null, and the store row
							// is then skipped. For example, store SG1 with mailboxes A, B and C,
							// of which A and B are selected, gives rows SG1\A and SG1\B. All three
							// selected with a log name set gives one SG1 row. None selected gives
							// no row at all, because 0 differs from 3 and the loop adds nothing
							// before continue.
							if (store.Data != null && store.Data.Mailboxes.Count > 0)
							{
								var mailToAdd = store.Data.Mailboxes.FindAll(item => item.Selected);
								if (mailToAdd.Count != store.Data.Mailboxes.Count ||
									store.Data.Logs.Name == null)
								{
									foreach (var mail in mailToAdd)
									{
                                            ListViewItem item = new ListViewItem(new[] { string.Format("{0}\\{1}", store.Name, mail.Name), "Exchange store" }, 0)
                                                        { Name = "Exchange store", Tag = mail };
                                            this.SelectedResourcesView.Items.Add(item);
									}
									continue;
								}
							}
                            // Reached for stores with no mailbox data, or whose mailboxes are all
                            // selected and whose log name is set; the whole store is shown as one
                            // row.
                            ListViewItem storeItem = new ListViewItem(new[] { store.Name, "Exchange store" }, 0)
                                                { Tag = store, Name = "Exchange store" };
                            this.SelectedResourcesView.Items.Add(storeItem);
						}
					}

					foreach (ClientSQLDatabase db in sqlDatabases)
					{
                        ListViewItem item = new ListViewItem(new[] { db.Name, "Sql server" }, 0)
                                                { Tag = db, Name = "Sql server" };
                        this.SelectedResourcesView.Items.Add(item);
					}

					foreach (ClientSystemstate systemState in ntSystemstates)
					{
                        ListViewItem item = new ListViewItem(new[] { systemState.Name, "System state" }, 0)
                                                { Tag = systemState, Name = "System state" };
                        this.SelectedResourcesView.Items.Add(item);
					}

					foreach (ClientMAPIResource mailResource in mapiMailbox)
					{
                        // MAPI rows take both their text and their type from the resource's
                        // display properties rather than a fixed label.
                        ListViewItem item = new ListViewItem(new[] { mailResource.DisplayPath, mailResource.DisplayType });
						item.Tag = mailResource;
                        item.Name = mailResource.DisplayType;
						this.SelectedResourcesView.Items.Add(item);
					}

					if (pluginResources != null)
					{
						// Each plugin resource group contributes one row per item, showing the
						// item's Data and its description.
						foreach (var pluginSystemState in pluginResources)
						{
							foreach (BaseResourceDo resource in pluginSystemState.Items)
							{
                                ListViewItem item = new ListViewItem(new[] { resource.Data, GetPluginResourceDescription(resource) })
                                                        {
                                                            Tag = resource,
                                                            Name = GetPluginResourceDescription(resource)
                                                        };
								SelectedResourcesView.Items.Add(item);
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Returns the item's own Description when it has one, otherwise a localized file or folder
        /// label chosen by the resource's runtime type, otherwise an empty string.
        /// </summary>
        private string GetPluginResourceDescription(BaseResourceDo baseResource)
        {
            string result = String.Empty;
            if (baseResource.Description != null)
            {
                result = baseResource.Description;

            }
            else if (baseResource is FileResource)
            {
                result = ResourceStrings.GetString("FILE_RESOURCE");
            }
            else if (baseResource is FolderResource)
            {
                result = ResourceStrings.GetString("FOLDER_RESOURCE");
            }
            return result;
        }

		/// <summary>
		/// Only ever shows the select-task panel; hiding it is left to DoIdle and UpdateTaskInfo.
		/// </summary>
		private void UpdatePanelsView()
		{
			if (TasksView.SelectedItems.Count == 0)
			{
				this.PnlSelectTask.Visibility = Visibility.Visible;
			}
		}
		
		/// <summary>
		/// Localizes the UI view controls.
		/// </summary>
		protected void Localize()
		{
			this.NewTaskButton.Content = ResourceStrings.GetString("NEWTASKBUTTON");
			this.DeleteTaskButton.Content = ResourceStrings.GetString("DELETETASKBUTTON");
			this.StartButton.Content = ResourceStrings.GetString("STARTSELECTED");
			SelectTaskText = ResourceStrings.GetString("SELECTTASK");
			NoTasksToSelectText = ResourceStrings.GetString("NOTASKTOSELECT");
			TasksNotFoundText = ResourceStrings.GetString("TASKSNOTFOUND");
			TaskNotSelectedText = ResourceStrings.GetString("TASKNOTSELECTED");
            LblBackupTasks.Content = ResourceStrings.GetString("BACKUP_TASKS");
			SelectedResourcesView.Columns[0].Header = ResourceStrings.GetString("RESOURCEHEADER");
			SelectedResourcesView.Columns[1].Header = ResourceStrings.GetString("TYPEHEADER");
			NoTaskToSelect = ResourceStrings.GetString("NO_TASK_TO_SELECT");
            LblFrequency.Content = ResourceStrings.GetString("FREQUENCE_TEXT");
            LblCreated.Content = ResourceStrings.GetString("CREATEDDATEHEADER");
            LblLastStartDate.Content = ResourceStrings.GetString("LAST_START_DATE");
            LblNextStartDate.Content = ResourceStrings.GetString("NEXT_START_DATE");
            LblNumberofFiles.Content = ResourceStrings.GetString("NUMBER_OF_FILES");
            LblTotalSize.Content = ResourceStrings.GetString("TOTAL_SIZE");
            LblSelectedResources.Content = ResourceStrings.GetString("SELECTED_RESOURCES");
			NoTaskFound = ResourceStrings.GetString("NO_TASK_FOUND");
			EditButton.Content = ResourceStrings.GetString("EDIT_TASK");

            // Custom resources are applied after the texts have been set.
            CustomResources.ApplyCustomResources(Resources);
		}

		/// <summary>
		/// Handles the task counting notification.
		/// </summary>
		private void TasksManagerTaskCounting(string taskName, long size, long filesCount)
		{
			// Counting progress comes from a proxy callback, so the label update is marshalled to
			// the UI thread and runs synchronously there.
			Action<string, long, long> showCounting = this.OnTaskCounting;
			LblNumberofFiles.Dispatcher.Invoke(showCounting, taskName, size, filesCount);
		}

		/// <summary>
		/// TasksManager_OnTaskCounted
		/// </summary>
		private void TasksManagerOnTaskCounted(AbstractSchedulePluginTask task)
		{
			// The final totals of a finished count take the same route as progress updates.
			TasksManagerTaskCounting(task.TaskName, task.TotalSize, task.TotalFiles);
		}

		/// <summary>
		/// OnTaskCounting
		/// </summary>
		private void OnTaskCounting(string taskName, long size, long filesCount)
		{
			// Counts are shown only when they belong to the task currently displayed, so progress
			// for other tasks never overwrites the labels.
			if (this.TasksView.SelectedItems.Count == 1 && ((ListViewItem)this.TasksView.SelectedItem).Text == taskName)
			{
				LblNumberofFilesText.Content = string.Format("{0:G}", filesCount);
				LblTotalSizeText.Content = StringUtils.DisplaySizeFromBytes(size);
			}
		}

		/// <summary>
		/// AppStatusManager_AppStatusChanged.
		/// </summary>
		private void AppStatusManagerAppStatusChanged(IAppStatus newStatus)
		{
			bool isBackuping = newStatus.IsBackuping;
			// The list is reloaded only when a backup ends: a stored true followed by a new false
			// rebuilds, while a change from false to true only records the flag.
			if (this.IsBackuping != isBackuping)
			{
				if (this.IsBackuping)
				{
					TasksView.Dispatcher.Invoke(new Action(UpdateView));
				}
			}
			this.IsBackuping = isBackuping;
		}

        /// <summary>
        /// TasksManager_TasksLoaded.
        /// </summary>
        private void OnTasksLoaded()
        {
            // Loading and saving lead to the same handling, a full rebuild of the list.
            OnTasksSaved();
        }

        private void OnTasksSaved()
        {
            // Runs the rebuild synchronously on this control's dispatcher, since the proxy
            // callback may arrive on another thread.
            this.Dispatcher.Invoke(new Action(UpdateView));
        }
		#endregion
	}
}
