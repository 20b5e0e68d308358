namespace GarneVio.Plugins.Common.Enums
{
	/// <summary>
	/// Represents the process status
	/// </summary>
	public enum ProcessStatus
	{
		Started = 0,

		Scaning = 1,

		Downloading = 2,

		Uploading = 3,

		Canceled = 4,

		Finished = 5,

		Failed = 6,
	}
}
