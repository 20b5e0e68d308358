using System;
using System.Configuration;
using GarneVio.Client.Forms.Facade;

namespace GarneVio.Client.Forms.Configuration
{

	/// <summary>
	/// Manages the user interface configuration
	/// </summary>
	public class UserInterfaceConfiguration
	{
		#region Constructors

		/// <summary>
		/// Initialize the <see cref="UserInterfaceConfiguration"/> instance
		/// </summary>
		public UserInterfaceConfiguration()
		{
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Sets the description for a view
		/// </summary>
		/// <param name="viewName">Name of the view</param>
		/// <param name="description">Description of the view</param>
		/// <param name="optionLabel">Label of the options task</param>
		public static void SetViewDescription(string viewName, string description, string optionLabel)
		{
			ViewSettings view = Config.GetView(viewName);

			if (view == null)
				return;

			view.Description = description;

			if (!String.IsNullOrEmpty(optionLabel))
			{
				Task[] tasks = view.GetTasks();

				for (int i = tasks.Length, j = 0; j < i; j++)
				{
					if (tasks[j].View == "show-options")
					{
						tasks[j].Description = optionLabel;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Sets the plugins initiliazed state and updates the description for the local backup tasks
		/// </summary>
		/// <param name="initiliazed">True when initiliazed, otherwise false</param>
		/// <param name="backupTasksDescription">Description of the backup tasks</param>
		public static void SetPluginsInitialized(bool initiliazed, string backupTasksDescription)
		{
			if (initiliazed == PluginsInitiliazed)
				return;

			ViewSettings viewSettings = Config.GetView("local");
			if (viewSettings != null)
				viewSettings.Description = backupTasksDescription;

			PluginsInitiliazed = initiliazed;
		}
		#endregion

		#region Member variables

		private const string ConfigSectionName = "ui-configuration";
		private static ConfigSettings currentConfig = null;
		public static bool PluginsInitiliazed = false;

		internal static ConfigSettings Config
		{
			get
			{
				if (currentConfig == null)
				{
					try
					{
						currentConfig = (ConfigSettings)ConfigurationSettings.GetConfig(ConfigSectionName);
					}
					catch (Exception ex)
					{
						throw new ConfigurationException(ex.Message);
					}

					//error handling
					if (currentConfig == null)
						throw new ConfigurationException("Failed to initialize configuration!");
				}
				return currentConfig;
			}
			set { currentConfig = value; }
		}
		#endregion
	}
}
