namespace GarneVio.Plugins.Common.Enums
{
	/// <summary>
	/// Used when raise ProcessEvent event to identify the type of the event
	/// </summary>
	public enum ProcessEventType
	{
		ProcessStatusChanged = 0,

		TotalInfoChanged = 1,

		CurrentInfoChanged = 2,

		DoneInfoChanged = 3,
	}
}
