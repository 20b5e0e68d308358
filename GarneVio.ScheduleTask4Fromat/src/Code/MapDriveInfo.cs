/*
 * Describes one mapped network drive: its drive letter, network source and credentials. Login and
 * Password are excluded from XML, so only Drive, NetworkSource, CryptedLogin and CryptedPassword
 * are written.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.Code
{
	/// <summary>
	/// Summary description for MapDriveInfo.
	/// </summary>
	[Serializable]
	public class MapDriveInfo
	{
		private const string Key = "<encryption-key>";
		public MapDriveInfo()
		{
		}

		[System.Xml.Serialization.XmlIgnore]
		public string Login { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public string Password { get; set; }

		public string Drive { get; set; } 

		public string NetworkSource { get; set; }

		public string CryptedLogin { get; set; }

		public string CryptedPassword { get; set; }
	}
}
