/*
 * Creates views by name from their configured settings and caches them, so later lookups of a name
 * return the stored Control. Creation runs outside the lock; only the insertion is guarded by
 * Monitor on the cache, and a name already stored is not replaced.
 */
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
    	private static readonly Hashtable viewsCache = new Hashtable();

    	private static ViewSettings GetViewSettings(string name)
		{
			ViewSettings viewSettings = UserInterfaceConfiguration.Config.GetView(name);
			Trace.Assert(viewSettings != null, MessageFormat.DoFormat("View '{0}' configuration not found", name));
			return viewSettings;
		}
        public static Control GetView(string name)
		{
			// A cache hit skips both the configuration lookup and creation.
			object view = viewsCache[name];
			if (view == null)
			{
				try
				{
					view = GenericFactory.Create(GetViewSettings(name));
					Trace.Assert(view is Control, "View must be descendant of Control Type");
					Monitor.Enter(viewsCache);
					try
					{
						if (!viewsCache.ContainsKey(name))
						{
							viewsCache[name] = view;
						}
					}
					finally
					{
						Monitor.Exit(viewsCache);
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
