using System;
using System.IO;

namespace GarneVio.Plugins.Common.Interfaces
{
	/// <summary>
	/// Interface used by plugins to provide data input streams. This is used by the backup
	/// process. Each plugin can have it's own implementation.
	/// </summary>
	public interface IPluginData
	{
		/// <summary>
		/// Represents data path where is stored on the local machine.
		/// </summary>
		string LocalPath { get; set; }

		/// <summary>
		/// Represents a prefix that can be added to the LocalPath when storing into cloud
		/// </summary>
		string PluginPrefix { get; set; }

		/// <summary>
		/// Represents the date when the item has been created locally.
		/// </summary>
		DateTime CreationTime { get; }

		/// <summary>
		/// Represents the date when the item has been modified locally.
		/// </summary>
		DateTime LastWriteTime { get; }

		bool Exists { get; }

		/// <summary>
		/// Represents the writer id associated with the data
		/// </summary>
		Guid WriterId { get; set; }

		/// <summary>
		/// Represents the writer name associated with the data
		/// </summary>
		string WriterName { get; set; }

		/// <summary>
		/// Method used to get an InputStream in order to send the data to cloud.
		/// </summary>
		/// <returns>Channel instance. Please see BasePluginData declaration.</returns>
		Stream GetDataInputStream();

		long GetLength();
	}
}
