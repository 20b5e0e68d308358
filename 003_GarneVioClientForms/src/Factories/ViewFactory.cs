using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using GarneVio.Client.Forms.Configuration;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.Generic;
using GarneVio.Client.Shared.Text;

namespace GarneVio.Client.Forms.Factories
{
	///<summary>
	/// Factory that creates configurated views
	///</summary>
	internal sealed class ViewFactory
    {
    	private static readonly Hashtable viewsCashe = new Hashtable();

    	private static ViewSettings GetViewSettings(string name)
		{
			ViewSettings viewSettings = UserInterfaceConfiguration.Config.GetView(name);
			Trace.Assert(viewSettings != null, MessageFormat.DoFormat("View '{0}' configuration not found", name));
			return viewSettings;
		}
        public static Control GetView(string name)
		{
			object view = viewsCashe[name];
			if (view == null)
			{
				try
				{
					view = GenericFactory.Create(GetViewSettings(name));
					Trace.Assert(view is Control, "View must be descendant of Control Type");
					Monitor.Enter(viewsCashe);
					try
					{
						if (!viewsCashe.ContainsKey(name))
						{
							viewsCashe[name] = view;
						}
					}
					finally
					{
						Monitor.Exit(viewsCashe);
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
			return (Control)view;
		}
	}
   
}
