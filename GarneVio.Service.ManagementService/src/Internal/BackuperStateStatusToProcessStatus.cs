/*
 * Extension method that translates backup engine outcome statuses into the process status values
 * of the notification framework. Finish messages for backup, restore and delete use it.
 */
#region Using Directives

using GarneVio.Business.Backuper;
using GarneVio.Service.ManagementFramework.Notifications;

#endregion

namespace GarneVio.Service.ManagementService.Internal
{
	#region Class

	internal static class BackuperStateStatusToProcessStatus
	{
		#region Public Methods

		internal static ProcessStatus ToProcessStatus(this BackuperStateStatus status)
		{
			switch (status)
			{
				case BackuperStateStatus.SuccessfullyCompleted:
					return ProcessStatus.SuccessfullyCompleted;
				case BackuperStateStatus.Failed:
					return ProcessStatus.Failed;
				case BackuperStateStatus.Completed:
					return ProcessStatus.Completed;
				case BackuperStateStatus.UserCanceled:
					return ProcessStatus.UserCanceled;
			}

			// Every status not matched above falls through to Unknown instead of throwing.
			return ProcessStatus.Unknown;
		}

		#endregion
	}

	#endregion
}
