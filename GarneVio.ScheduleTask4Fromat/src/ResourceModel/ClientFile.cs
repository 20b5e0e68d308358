/*
 * File resource whose Name is used as a file system path when looking up its size.
 */
using System;
using System.IO;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientFile.
	/// </summary>
	[Serializable]
	public class ClientFile : Resource
	{		
		#region private fields
				
		private long size = 0;

		#endregion

		public ClientFile()
		{
		}

		public ClientFile(string fileName) : base(fileName)
		{
			RefreshSize();
		}

		#region public properties

		public long Size
		{
			get
			{
				// The size is re-read from the file on every access, so it follows changes on disk
				// at the cost of a FileInfo query each time.
				RefreshSize();
				return size;
			}
		}

		#endregion
		/// <summary>
		/// Refresh file size information.
		/// </summary>
		public void RefreshSize()
		{
			FileInfo info = new FileInfo(this.Name);
			// A path with no existing file gives size 0 rather than an exception.
			size = info.Exists ? info.Length : 0;
		}
	}
}
