/*
 * Creates a writable stream for a file name within a given path.
 */
using System.IO;

namespace GarneVio.Plugins.Common.Interfaces
{
    public interface IOutputStreamBuilder
    {
		Stream GetOutputStream(string path, string fileName);
    }
}
