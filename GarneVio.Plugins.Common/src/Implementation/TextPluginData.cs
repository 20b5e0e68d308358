using System;
using System.IO;
using System.Text;

namespace GarneVio.Plugins.Common.Implementation
{
	/// <summary>
	/// Used when we need to backup/restore a text file. This is used when we want to backup
	/// for example data from database that is hold into a string or in a string builder
	/// </summary>
	public class TextPluginData : LocalFilePluginData
	{
		#region Properites

		private readonly DateTime creationTime = DateTime.Now;

		public override DateTime CreationTime
		{
			get { return this.creationTime; }
		}

		private readonly DateTime lastWriteTime = DateTime.Now;

		public override DateTime LastWriteTime
		{
			get { return this.lastWriteTime; }
		}

		public override bool Exists
		{
			get { return true; }
		}

		#endregion Properites

		#region Constructors

		private readonly byte[] data;

		public TextPluginData(string localPath, string serverPathPrefix, string vssFilename, string text)
			: base(localPath, serverPathPrefix, vssFilename)
		{
			this.data = Encoding.Unicode.GetBytes(text);
		}

		#endregion Constructors

		#region Methods

		public override Stream GetDataInputStream()
		{
			return new MemoryStream(this.data);
		}

		public override long GetLength()
		{
			return this.data == null ? 0 : this.data.LongLength;
		}

		#endregion Methods
	}
}
