/*
 * Supplies a readable stream for a given node of the storage tree.
 */
using System.IO;

namespace GarneVio.Plugins.Common.Interfaces
{
	public interface IInputStreamBuilder
	{
		Stream GetInputStream(IStorageNode node);
	}
}
