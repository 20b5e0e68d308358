/*
 * A navigation or link task, read from a configuration XML node or built in code, with a target
 * view, optional state and URL, a display order and a description. TasksController executes it by
 * opening the view, passing it to the main form, or opening the URL.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using System.Xml;

using GarneVio.Client.Forms.Configuration;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Common.XML;

namespace GarneVio.Client.Forms.Facade
{
	///<summary>
	/// Represents the UI application task
	///</summary>
	[Serializable]
    public class Task
    {
		private const string DescriptionAttribute = "description";
		private const string ViewAttribute = "view";
        private const string StateAttribute = "state";
		private const string UrlAttribute = "url";
		private const string OrderAttribute = "order";
		public Task()
        {
        }
		public Task(XmlNode node, IFormatProvider formatProvider)
		{
			description = XmlInterpretter.GetStringAttribute(node, DescriptionAttribute);
			View = XmlInterpretter.GetStringAttribute(node, ViewAttribute);
            State = XmlInterpretter.GetStringAttribute(node, StateAttribute);
			Url = XmlInterpretter.GetStringAttribute(node, UrlAttribute);
			// Order uses 0 as its default; CheckState then rejects a node that has neither view
			// nor url with a ConfigurationException.
			Order = XmlInterpretter.GetIntegerAttribute(node, OrderAttribute, 0);
			CheckState();
		}

        public Task(string view, string description)
        {
            this.View = view;
            this.description = description;

        }
        public Task(string view, string url, string description)
        {
            this.View = view;
            this.Url = url;
            this.description = description;
        }

        string description;
		/// <summary>
		/// Falls back to the configured view's Description when none was set. The setter ignores
		/// null or empty values, so once set, the description cannot be cleared back to the
		/// fallback.
		/// </summary>
		public string Description
		{
			get
			{
				if (!String.IsNullOrEmpty(description))
					return description;

				return UserInterfaceConfiguration.Config.GetView(View).Description;
			}
			set
			{
				if (!String.IsNullOrEmpty(value))
					description = value;
			}
		}
		public readonly string View;
		public readonly string Url;
        public readonly string State;
		public readonly int Order;
		private void CheckState()
		{
			if (String.IsNullOrEmpty(View) && String.IsNullOrEmpty(Url))
				throw new ConfigurationException("Either view or url should not be empty!");
		}
		/// <summary>
		/// Builds a key from the task's own description, else View, else Url; unlike Description it
		/// never consults configuration. Example: with no description and View "home" the key is
		/// "home".
		/// </summary>
		public string HashCode()
		{
			var key = this.description;
			if (String.IsNullOrEmpty(key))
				key = !String.IsNullOrEmpty(View) ? View : Url;
			return key;
		}
		///<summary>Executes the task</summary>
		public virtual void Execute()
        {
		}
	}
}
