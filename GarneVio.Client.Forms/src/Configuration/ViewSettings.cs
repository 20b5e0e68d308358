using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.Generic;
using GarneVio.Common.XML;

namespace GarneVio.Client.Forms.Configuration
{
	/// <summary>
	/// Holds settings for the <![CDATA[ObjectType.Texts.View]]> section
	/// </summary>
	internal class ViewSettings : GarneVio.Client.Shared.Generic.ObjectTypeSettings
	{
		#region Constructors

		/// <summary>
		/// Initialize the <see cref="ViewSettings"/> instance
		/// </summary>
		public ViewSettings()
		{
		}

		/// <summary>
		/// Initialize the <see cref="ViewSettings"/> instance
		/// </summary>
		/// <remarks>
		/// <para>
		/// Converts all XML attribute to the InvariantCulture.
		/// </para>
		/// </remarks>
		/// <param name="configNode">XmlNode defining the configuration</param>
		public ViewSettings(XmlNode configNode) : this(configNode, CultureInfo.InvariantCulture)
		{
		}

		/// <summary>
		/// Initialize the <see cref="ViewSettings"/> instance
		/// </summary>
		/// <param name="configNode">XmlNode defining the configuration</param>
		/// <param name="formatProvider">Provided format information</param>
		public ViewSettings(XmlNode configNode, IFormatProvider formatProvider)
			: base(configNode)
		{
			this.LoadAttributes(configNode);
			this.LoadTasks(configNode, formatProvider);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Load all attributes
		/// </summary>
		/// <param name="configNode">The current <see cref="XmlNode"/> we are working with</param>
		private void LoadAttributes(XmlNode configNode)
		{
			this.home = XmlInterpretter.GetBooleanAttribute(configNode, HomeAttribute, false);
			this.Description = XmlInterpretter.GetStringAttribute(configNode, DescriptionAttribute);
		}

		/// <summary>
		/// Load all task settings for a view
		/// </summary>
		/// <param name="configNode">The current <see cref="XmlNode"/> we are working with</param>
		/// <param name="formatProvider">Provided format information</param>
		private void LoadTasks(XmlNode configNode, IFormatProvider formatProvider)
		{
			foreach (XmlNode taskNode in configNode.SelectNodes(TasksXPath))
			{
				Task task = new Task(taskNode, formatProvider);
				tasks[task.HashCode()] = task;
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Is this view the required view
		/// </summary>
		public bool IsHome
		{
			get { return home; }
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Retrieves the task settings belonging to the requested task
		/// </summary>
		/// <param name="name">Name of the task to retrieve task settings for</param>
		/// <returns>Task setting for the given name</returns>
		public Task GetTask(string name)
		{
			return (Task)tasks[name];
		}

		/// <summary>
		/// Retrieve all task settings for this view
		/// </summary>
		/// <returns>All task settings</returns>
		public Task[] GetTasks()
		{
			Task[] tasks = new Task[this.tasks.Count];
			var index = 0;

			foreach (Task task in this.tasks.Values)
			{
				tasks[index++] = task;
			}

			index = 0;
			for (; index < this.tasks.Count - 1; index++)
			{
				for (int j = index; j < this.tasks.Count; j++)
				{
					if (tasks[index].Order > tasks[j].Order)
					{
						Task tmp = tasks[index];
						tasks[index] = tasks[j];
						tasks[j] = tmp;
					}
				}
			}

			return tasks;
		}
		#endregion


		#region Member variables

		private const string TasksXPath = "tasks/task";
		private const string HomeAttribute = "home";
		private const string DescriptionAttribute = "description";
		private bool home;
		private readonly Hashtable tasks = new Hashtable();
		#endregion

	}
}
