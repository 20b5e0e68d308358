/*
 * Severity levels for log events; Error is the default zero value.
 */
using System.Xml.Serialization;

namespace GarneVio.KnownObjects
{
	public enum Severity
	{
		Error = 0,

		Warning = 1,

		Information = 2,

		LIGHT_ERROR = 3
	}
}
