using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.Generic;
using GarneVio.Common.XML;

namespace GarneVio.Client.Forms.Configuration
{
	/// <summary>
	/// Holds settings for the ObjectType UserInterface.Configuration section
	/// </summary>
	internal class ConfigSettings
	{
		#region Public properties

		/// <summary>
		/// Holds settings for MainForm <see cref="ObjectTypeSettings"/>
		/// </summary>
		public readonly ObjectTypeSettings MainForm;
		/// <summary>
		/// Holds settings for WizardForm <see cref="ObjectTypeSettings"/>
		/// </summary>
		public readonly ObjectTypeSettings WizardForm;
		/// <summary>
		/// Holds settings for WizardFormRefactored <see cref="ObjectTypeSettings"/>
		/// </summary>
		public readonly ObjectTypeSettings WizardFormRefactored;
		/// <summary>
		/// Holds settings for Controller <see cref="ObjectTypeSettings"/>
		/// </summary>
		public readonly ObjectTypeSettings Controller;
		private string homeView;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize the <see cref="ConfigSettings"/> instance
		/// </summary>
		public ConfigSettings()
		{
		}

		/// <summary>
		/// Initialize the <see cref="ConfigSettings"/> instance
		/// </summary>
		/// <remarks>
		/// <para>
		/// Converts all XML attribute to the InvariantCulture.
		/// </para>
		/// </remarks>
		/// <param name="configNode">XmlNode defining the configuration</param>
		public ConfigSettings(XmlNode configNode) : this(configNode, CultureInfo.InvariantCulture)
		{
		}

		/// <summary>
		/// Initialize the <see cref="ConfigSettings"/> instance
		/// </summary>
		/// <param name="configNode">XmlNode defining the configuration</param>
		/// <param name="formatProvider">Provided format information</param>
		public ConfigSettings(XmlNode configNode, IFormatProvider formatProvider) : this()
		{
			this.Controller = new ObjectTypeSettings(configNode.SelectSingleNode(ControllerXPath));
			this.MainForm = new ObjectTypeSettings(configNode.SelectSingleNode(MainFormXPath));
			this.WizardForm = new ObjectTypeSettings(configNode.SelectSingleNode(WizardFormXPath));
			this.WizardFormRefactored = new ObjectTypeSettings(configNode.SelectSingleNode(WizardFormRefactoredXPath));
			this.LoadViews(configNode, formatProvider);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Load all views from the provided <see cref="XmlNode"/>
		/// </summary>
		/// <param name="configNode">Configuration as <see cref="XmlNode"/></param>
		/// <param name="formatProvider">Provided format information</param>
		private void LoadViews(XmlNode configNode, IFormatProvider formatProvider)
		{
			System.Xml.XmlNodeList viewNodeList = configNode.SelectNodes(ViewsXPath);
			ViewSettings viewSettings;

			//create each ViewSettings
			foreach (XmlNode viewNode in viewNodeList)
			{
				viewSettings = new ViewSettings(viewNode, formatProvider);
				this.views.Add(viewSettings.Name, viewSettings);
				if (viewSettings.IsHome)
				{
					Trace.Assert(String.IsNullOrEmpty(homeView), "Only one Home View allowed");
					this.homeView = viewSettings.Name;
				}
			}
		}

		
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Retrieve the name of the home view
		/// </summary>
		public string HomeView
		{
			get { return this.homeView; }
		}

		/// <summary>
		/// Retrieve the viewsettings for given view
		/// </summary>
		/// <param name="view">View to retrieve viewsettings for</param>
		/// <returns>View settings for the given view</returns>
		public ViewSettings GetView(string view)
		{
			return (ViewSettings)views[view];
		}

		/// <summary>
		/// Retrieves all view settings
		/// </summary>
		/// <returns>All view settings</returns>
		public ViewSettings[] GetViews()
		{
			ViewSettings[] allViews = new ViewSettings[views.Count];
			var index = 0;

			foreach (ViewSettings viewSettings in views.Values)
			{
				allViews[index++] = viewSettings;
			}
			return allViews;
		}

		/// <summary>
		/// Retrieves the task belonging to the requested view and name
		/// </summary>
		/// <param name="view">View to retrieve task for</param>
		/// <param name="name">Name of the task</param>
		/// <returns>Task settings for the given view and name</returns>
		public Task GetViewTask(string view, string name)
		{
			return GetView(view).GetTask(name);
		}

		/// <summary>
		/// Retrieves all tasks for a view
		/// </summary>
		/// <param name="view">View to retrieve tasks for</param>
		/// <returns>All Task settings for the given view</returns>
		public Task[] GetViewTasks(string view)
		{
			return GetView(view).GetTasks();
		}

		#endregion

		#region Member variables

		private const string ControllerXPath = "controller";
		private const string MainFormXPath = "mainform";
		private const string WizardFormXPath = "wizardform";
		private const string WizardFormRefactoredXPath = "wizardformrefactored";
		private const string ViewsXPath = "views/view";
		private readonly Hashtable views = new Hashtable();

		#endregion
	}
}
