/*
 * Loads the management plugins listed in the application configuration and keeps them. Initialize
 * reads the section and loads each named assembly. It then finds the named type and its public
 * static Instance property, initializes that plugin with the shared service helper and stores it.
 * A failure on one plugin is logged, and the remaining plugins still load.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.ManagementFramework;
using GarneVio.Service.ManagementService.Configuration;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Client.Shared.IO;
using GarneVio.Diagnostics.Interfaces;

#endregion

namespace GarneVio.Service.ManagementService
{
	public class ManagementPluginManager : Singleton<ManagementPluginManager>
	{
		private List<IManagementPlugin> plugins = new List<IManagementPlugin>();

		private ManagementPluginManager()
		{
		}

		public void Initialize()
		{
			var section = (ServiceManagementConfiguration)ConfigurationManager.GetSection("garnevio.service.management");
			foreach (PluginElement plugin in section.Plugins)
			{
				try {
					// The assembly attribute omits the extension, so a value of Foo loads Foo.dll.
					var assembly = Assembly.LoadFrom(plugin.Assembly + ".dll");

					var type = assembly.GetType(plugin.Class);

					if (type != null)
					{
						// FlattenHierarchy lets the lookup find an Instance property declared on a
						// base class. A type without such a property is skipped silently.
						var property = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Static);
						if (property != null)
						{

							var plug = (IManagementPlugin)property.GetValue(null, null);
							plug.Initialize(Singleton<Internal.ServiceHelper>.Instance);

							plugins.Add(plug);

						}
					}
				} catch( Exception e )
				{
					Console.WriteLine(e.Message);
					DiagnosticsService.Instance.Log(DiagnosticLevel.Error, string.Format("Management plugin '{0}' from '{1}' could not be loaded: {2}", plugin.Class, plugin.Assembly, e));
				}
			}
		}
	}
}
