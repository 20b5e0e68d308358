/*
 * Runs update tasks in the order they were added and keeps going when one fails: each exception's
 * message becomes one line of ErrorOutput and the next task still runs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ClientUpdater.Tasks
{
	public class TasksManager
	{
		private Version currentVersion;
		private Version newVersion;
		private List<ITask> tasks;

		private StringBuilder errorOutput = new StringBuilder();

		public TasksManager()
		{
			tasks = new List<ITask>();	
		}

		public TasksManager(Version currentVersion, Version newVersion)
			: this()
		{
			this.currentVersion = currentVersion;
			this.newVersion = newVersion;
		}
		
		public void Add(ITask task)
		{
			tasks.Add(task);
		}

		public void RunTasks() 
		{
			foreach (var task in tasks)
			{
				try
				{
					task.Execute();
				}
				catch (Exception ex)
				{
					errorOutput.AppendLine(ex.Message);
				}
			}
		}

		public string ErrorOutput
		{
			// Empty when no task has failed; messages accumulate across calls to RunTasks.
			get { return errorOutput.ToString(); }
		}
	}
}
