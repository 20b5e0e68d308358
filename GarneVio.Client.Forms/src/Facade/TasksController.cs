/*
 * Executes UI tasks and tracks task buttons for the controller. A task runs by setting the shared
 * state data, then either navigating to its registered view, handing it to the main form through
 * IMainForm, or opening its URL. Buttons are matched to tasks in taskMappings by comparing
 * descriptions, which is how tasks are queried, enabled and disabled. Task lookups use the
 * configuration of the controller's active view.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using GarneVio.Client.Forms.Attributes;
using GarneVio.Client.Forms.Configuration;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.XPTaskBar;
using GarneVio.Resources;

namespace GarneVio.Client.Forms.Facade
{
	public class TasksController
	{
		protected readonly Controller Controller;

		public bool FillingCommonTasks;
		public bool OptionsDirty;

		/// <summary>
		/// Keys are task buttons and values are the Task each one runs.
		/// </summary>
		private readonly Hashtable taskMappings = new Hashtable();

		public string strActiveButton = string.Empty;
		public string strHoverButton = string.Empty;

		internal TasksController(Controller controller)
		{
			Controller = controller;
		}
		public bool IsTaskEnabled(string taskName)
		{
			Task task = UserInterfaceConfiguration.Config.GetViewTask(Controller.ActiveView, taskName);

			// Returns the Enabled state of the first mapped button whose task has the same
			// description as the configured task, or false when no button matches.
			foreach (object key in taskMappings.Keys)
			{
				Task item = (Task)taskMappings[key];
				if (item.Description.Equals(task.Description))
				{
					Button taskButton = (Button)key;
					return taskButton.Enabled;
				}
			}

			return false;
		}
        
		public void ExecuteExtraTask(Task task)
		{
			IMainForm mainFormInstance = Controller.MainForm as IMainForm;
			if (mainFormInstance != null && mainFormInstance.CanExecuteTask(task))
				mainFormInstance.ExecuteTask(task);
		}
		public void ExecuteTask(string view, string task)
		{
			ExecuteTask(UserInterfaceConfiguration.Config.GetViewTask(view, task));
		}

		public void ExecuteTask(string task)
		{
			ExecuteTask(Controller.ActiveView, task);
		}
		public void ExecuteTask(Control taskButton)
		{
			ExecuteTask((Task) taskMappings[taskButton]);
		}
		public void ExecuteTask(Task task)
		{
			if (task == null)
				return;

			// State.Data gets the task's state string before navigation, so the target view can
			// read it in CanActivate and Activate; a non-null value also lets GoTo re-activate the
			// current view.
			Controller.State.Data = task.State;

			if (!String.IsNullOrEmpty(task.View))
			{
				if (Controller.IsViewRegistered(task.View))
				{
					// Views missing from configuration go to the main form as extra tasks; "local"
					// is re-activated even when it is already shown.
					Controller.GoTo(task.View, task.View == "local");
				}
				else
				{
					ExecuteExtraTask(task);
				}
			}
			else if (!string.IsNullOrEmpty(task.Url))
			{
				Win32Helper.Navigate(task.Url);
			}
		}
		public void ActivateView(string view)
		{
			// Of the tasks pointing to this view, the last one in the list sets the active button
			// description.
			foreach (Task task in UserInterfaceConfiguration.Config.GetViewTasks(view))
			{
				if (task.View == view)
					strActiveButton = task.Description;
			}
		}
		public void ActivateViewTasks(string view)
		{
			// FillingCommonTasks is true only while the bar is being refreshed and is cleared on
			// both exits.
			FillingCommonTasks = true;
			Control taskBar = TasksContainerAttribute.GetContainer(Controller.MainForm);
			if (taskBar == null)
			{
				FillingCommonTasks = false;
				return;
			}
			// Only hides the task bar when no buttons are mapped; it never makes a hidden bar
			// visible.
			taskBar.Visible = taskBar.Visible && taskMappings.Count > 0;

			FillingCommonTasks = false;
		}

		public void EnableTask(string strView)
		{
			SetTaskEnable(strView, true);
		}
		public void DisableTask(string strView)
		{
			SetTaskEnable(strView, false);
		}

		private void SetTaskEnable(string strView, bool value)
		{
			Task task = UserInterfaceConfiguration.Config.GetViewTask(Controller.ActiveView, strView);

			IDictionaryEnumerator enumerator = taskMappings.GetEnumerator();
			while (enumerator.MoveNext())
			{
				Task item = (Task)enumerator.Value;
				if (item.Description.Equals(task.Description))
				{
					Button taskButton = (Button)enumerator.Key;
					// The button is changed on its owner thread, and only the first match is
					// updated; the main form is told about the change whether or not a button
					// matched.
					if (taskButton.InvokeRequired)
					{
						taskButton.Invoke(new MethodInvoker(() => taskButton.Enabled = value));
					}
					else
					{
						taskButton.Enabled = value;
					}
					break;
				}
			}

			IMainForm mainFormInstance = Controller.MainForm as IMainForm;
			if (mainFormInstance != null)
				mainFormInstance.SetViewEnabled(strView, value);
		}
	}
}
