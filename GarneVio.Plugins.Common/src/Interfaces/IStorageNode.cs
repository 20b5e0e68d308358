using System.Collections.Generic;

namespace GarneVio.Plugins.Common.Interfaces
{
	/// <summary>
	/// Represents a node in the cloud file system tree.
	/// </summary>
	public interface IStorageNode
	{
		string Path { get; }

		bool IsGroup { get; }

		IList<IStorageNode> Children { get; }
	}
}
