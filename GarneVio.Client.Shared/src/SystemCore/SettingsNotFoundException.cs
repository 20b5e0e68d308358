namespace GarneVio.Client.Shared.SystemCore
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// This exception is thorwn when Function Manager was unable to properly 
	/// initialize from the file configuration (runtime errors)
	/// </summary>
	public class SettingsNotFoundException : Exception
	{
		public SettingsNotFoundException()
		{
			SettingFiles = new List<string>();
		}

		public SettingsNotFoundException(List<string> settingsFileName)
			: this()
		{
			if (settingsFileName != null && settingsFileName.Count > 0)
			{
				foreach (string name in settingsFileName)
				{
					SettingFiles.Add(name);
				}
			}
		}

		public bool IsFileNamesProvided
		{
			get
			{
				return SettingFiles != null && SettingFiles.Count > 0;
			}
		}

		public List<string> SettingFiles
		{
			get;
			private set;
		}
	}
}
