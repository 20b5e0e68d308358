namespace GarneVio.Plugins.Common.Enums
{
	/// <summary>
	/// Represents the supported types of ProcessManagement requests
	/// </summary>
	public enum ProcessManagementRequestType
	{
		ProcessState = 0,

		ProcessExistingFile = 1,
	}
}
