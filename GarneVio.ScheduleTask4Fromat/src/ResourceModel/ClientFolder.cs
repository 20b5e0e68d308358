/*
 * Folder resource addressed by Name. Size returns a private field that starts at zero, and the
 * name constructor passes its argument straight to Resource.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientFolder.
	/// </summary>
	[Serializable]
	public class ClientFolder : Resource
	{
		
		#region private properties

		private long size = 0;

		#endregion

		public ClientFolder()
		{
		}

		public ClientFolder(string name) : base(name)
		{ 
		}

		#region public properties

		public long Size
		{
			get
			{
				return size;
			}
		}

		#endregion
	}
}
