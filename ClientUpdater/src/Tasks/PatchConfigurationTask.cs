/*
 * Applies version-dependent XML patches to the client's settings file and to its three program
 * config files. The constructor builds one patch set per file from the old and new client versions
 * and the matching patch resource. Execute passes all four sets to XmlPatcher in that order.
 * PatchCount and Step give the count and a progress text.
 */
using System;
using System.Collections.Generic;
using GarneVio.Updater.Shared.XmlPatcher;
using ClientUpdater.Common;

namespace ClientUpdater.Tasks
{
	public sealed class PatchConfigurationTask : ITask
	{
		private LocationHelper LocationHelper { get; set; }
		private readonly List<XmlPatchSet> patchSets;

		public PatchConfigurationTask( LocationHelper locationHelper, Version oldClientVersion, Version newClientVersion )
		{
			// Checked first because the list below reads every path from the helper.
			if ( locationHelper == null )
				throw new ArgumentNullException( "locationHelper" );

			LocationHelper = locationHelper;

			patchSets = new List<XmlPatchSet>
				{
					new XmlPatchSet( LocationHelper.ClientSettingsFilePath, Resources.ClientSettingsPatches,
							 oldClientVersion, newClientVersion ),
					new XmlPatchSet( LocationHelper.ClientExeConfigFilePath, Resources.ClientExeConfigPatches,
							 oldClientVersion, newClientVersion ),
					new XmlPatchSet( LocationHelper.ServiceExeConfigFilePath, Resources.ServiceExeConfigPatches,
							 oldClientVersion, newClientVersion ),
					new XmlPatchSet( LocationHelper.ConsoleExeConfigFilePath, Resources.ConsoleExeConfigPatches,
							 oldClientVersion, newClientVersion )
				};
		}

		public int PatchCount
		{
			get { return patchSets.Count; }
		}

		public string Step
		{
			get{ return "Patching configuration files..."; }
		}

		public void Execute()
		{
			XmlPatcher.ProcessPatchSets( patchSets );
		}
	}
}
