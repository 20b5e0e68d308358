using GarneVio.Plugins.Common.Implementation.Base;
using System;
using System.IO;

namespace GarneVio.Plugins.Common.Implementation
{
	/// <summary>
	/// Used when we need to backup/restore a folder, for example when a folder does not exists
	/// on a certain computer an we still want to create it on restore. Also used for new
	/// folders for disk changes report
	/// </summary>
	public class FolderPluginData : BasePluginData
	{
		#region Properites

		public override DateTime CreationTime
		{
			get { return DateTime.Now; }
		}

		public override DateTime LastWriteTime
		{
			get { return DateTime.Now; }
		}

		public override bool Exists
		{
			get { return true; }
		}

		#endregion Properites

		#region Constructors

		public FolderPluginData()
		{
		}

		#endregion Constructors

		#region Methods

		public override Stream GetDataInputStream()
		{
			throw new NotImplementedException();
		}

		public override long GetLength()
		{
			throw new NotImplementedException();
		}

		#endregion Methods
	}
}
