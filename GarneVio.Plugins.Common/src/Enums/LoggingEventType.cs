namespace GarneVio.Plugins.Common.Enums
{
	/// <summary>
	/// Use to log messages into the image backup log file. This used when showing information
	/// in job details
	/// </summary>
	public enum LoggingEventType
	{
		Information = 0,

		Warning = 1,

		Error = 2,

		Fatal = 3,
	}
}
