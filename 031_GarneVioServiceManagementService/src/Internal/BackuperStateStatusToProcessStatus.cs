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
				case BackuperStateStatus.New:
					return ProcessStatus.NotStarted;
				case BackuperStateStatus.Active:
					return ProcessStatus.Active;
				case BackuperStateStatus.Aborted:
					return ProcessStatus.Aborted;
				case BackuperStateStatus.Finished:
					return ProcessStatus.Finished;
				case BackuperStateStatus.Error:
					return ProcessStatus.Error;
			}

			return ProcessStatus.NotStarted;
		}

		#endregion
	}

	#endregion
}
