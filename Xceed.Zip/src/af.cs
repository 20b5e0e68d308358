/*
 * Holds two version string constants, each hidden from COM.
 */
using System.Runtime.InteropServices;

internal class af
{
	[
	ComVisible(false),
	]
	public const string BaseVersion = "3.2";
	/// <summary>
	/// Four-part version that begins with BaseVersion's value.
	/// </summary>
	[
	ComVisible(false),
	]
	public const string Version = "3.2.8115.0";
}
