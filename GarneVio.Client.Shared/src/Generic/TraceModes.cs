/*
 * Selects where trace output goes: nowhere, one shared file, or one file per object.
 */
namespace GarneVio.Client.Shared.Generic
{
	/// <summary>
	/// trace modes
	/// </summary>
	public enum TraceModes
	{
		None = 0,

		OneFile,

		FilePerObject
	}
}
