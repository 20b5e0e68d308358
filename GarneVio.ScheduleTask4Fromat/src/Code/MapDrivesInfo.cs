using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat.Code
{
	/// <summary>
	/// Summary description for MapDrivesInfo.
	/// </summary>
	[Serializable]
	public class MapDrivesInfo : List<MapDriveInfo>
	{
		/// <summary>
		/// List with removed drives
		/// </summary>
		[XmlIgnore]
		private readonly List<string> driveLettersForRemove = new List<string>();

		/// <summary>
		/// Mark drive for removing 
		/// </summary>
		/// <param name="driveLetter">drive letter without '\'</param>
		public void MarkDriveForDelete(string driveLetter)
		{
			driveLettersForRemove.Add(driveLetter);
		}

		/// <summary>
		/// Apply delete items. 
		/// </summary>
		public void ApplyDelete()
		{
			foreach (string drive in driveLettersForRemove)
				RemoveAll(item => item.Drive.ToUpper()[0] == drive.ToUpper()[0]);
		}

		/// <summary>
		/// Cancel delete items.
		/// </summary>
		public void CancelDelete()
		{
			ClearDeleteList();
		}

		/// <summary>
		/// Clear removed items.
		/// </summary>
		public void ClearDeleteList()
		{
			driveLettersForRemove.Clear();
		}
	}
}
