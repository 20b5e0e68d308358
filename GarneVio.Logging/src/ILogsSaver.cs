/*
 * Persists a collection of log events to a named file and reads it back.
 */
using GarneVio.KnownObjects;

namespace GarneVio.Logging
{
    public interface ILogsSaver
	{
		void Save(LogEvents events, string fileName);

		LogEvents Load(string fileName);
	}
}
