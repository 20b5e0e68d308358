using System;

namespace GarneVio.Business.Tasks
{
	/// <summary>
	/// Type of notification
	/// </summary>
    [Serializable]
	public enum TaskType
	{
		/// <summary>
		/// Restor file again task
		/// </summary>
		RestoreResourceAgain = 0,

		/// <summary>
		/// make an instance of raw data
		/// </summary>
		ReplaceCorruptedFile = 1,

		/// <summary>
		/// Restor backup again task
		/// </summary>
		BackupResourceAgain = 2,

		/// <summary>
		/// Restor backup new task
		/// </summary>
		BackupNewResource = 3,

		/// <summary>
		/// Backup schedule again task
		/// </summary>
		BackupScheduleTaskAgain = 4,

		/// <summary>
		/// Send email again task
		/// </summary>
		SendEmailAgain = 5,

        /// <summary>
        /// Restore folder again task
        /// </summary>
        RestoreFolderAgain = 6
    }
}
