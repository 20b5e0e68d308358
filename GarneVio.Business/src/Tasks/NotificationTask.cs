using System;
using System.Collections.Generic;
using GarneVio.Client.Shared.Text;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities.Filtering;
using GarneVio.Reflection.Serialization;
using GarneVio.Reflection.Serialization.Specific;
using GarneVio.Resources;

namespace GarneVio.Business.Tasks
{
	/// <summary>
	/// Convert exeptions to the notification task
	/// </summary>
	[Serializable]
	public sealed class NotificationTask
	{
		/// <summary>
		/// Path to source file
		/// </summary>
		[XmlMemberStorage(XmlStorageMode.Attribute)]
		public readonly string Resource = string.Empty;

		[MemberStorage(false)]
		public readonly DataFilterType filterType;

        [MemberStorage(false)]
        public readonly IList<FilterItem> filterPatterns;

		/// <summary>
		/// Task Type
		/// </summary>
		public readonly TaskType Type;

		/// <summary>
		/// Aditional task data
		/// </summary>
		[XmlMemberStorage(XmlStorageMode.Attribute)]
		public readonly string ExtraData;

		/// <summary>
		/// Task start offset from current time
		/// </summary>
		[MemberStorage(false)]
		public TimeSpan StartInterval = TimeSpan.Zero;

		/// <summary>
		/// Serializer regquired
		/// </summary>
		public NotificationTask()
		{
		}

		/// <summary>
		/// Construct task
		/// </summary>
		/// <param name="type"> Notification type </param>
		/// <param name="resource"> Resuirce </param>
		public NotificationTask(TaskType type, string resource)
		{
			Type = type;
			Resource = resource;
		}

		/// <summary>
		/// Construct notification task
		/// </summary>
		/// <param name="type"> Notification type </param>
		/// <param name="resource"> Resuirce </param>
		/// <param name="extraData"> ExtraData </param>
		public NotificationTask(TaskType type, string resource, string extraData)
			: this(type, resource)
		{
			ExtraData = extraData;
		}

		/// <summary>
		/// Construct task
		/// </summary>
		/// <param name="type"> Notification type </param>
		/// <param name="resource"> Resuirce </param>
		/// <param name="extraData"> ExtraData </param>
		/// <param name="startInterval"> Start interval </param>
		public NotificationTask(TaskType type, string resource, string extraData, TimeSpan startInterval)
			: this(type, resource, extraData)
		{
			StartInterval = startInterval;
		}

		public NotificationTask(TaskType type, string resource, string extraData, DataFilterType filterType, IList<FilterItem> filterPatterns)
			: this(type, resource, extraData)
		{
			this.filterType = filterType;
			this.filterPatterns = filterPatterns;
		}

        public NotificationTask(TaskType type, string resource, DataFilterType filterType, IList<FilterItem> filterPatterns)
            : this(type, resource)
        {
            this.filterType = filterType;
            this.filterPatterns = filterPatterns; 
        }


		public string Description()
		{
		    switch (Type)
		    {
		        case TaskType.RestoreResourceAgain:
		        case TaskType.RestoreFolderAgain:
                    return MessageFormat.DoFormat(ResourceStrings.GetString("RESTORE_AGAIN_TASK_DESCRIPTION"), Resource);
		        case TaskType.ReplaceCorruptedFile:
		            return MessageFormat.DoFormat(ResourceStrings.GetString("CORRUPTED_FILE_TASK_DESCRIPTION"), Resource);
		        case TaskType.BackupResourceAgain:
		        case TaskType.BackupScheduleTaskAgain:
		            return MessageFormat.DoFormat(ResourceStrings.GetString("BACKUP_AGAIN_TASK_DESCRIPTION"), Resource);
		        case TaskType.BackupNewResource:
		            return MessageFormat.DoFormat(ResourceStrings.GetString("BACKUP_NEW_TASK_DESCRIPTION"), Resource);
		        case TaskType.SendEmailAgain:
		            return ResourceStrings.GetString("SEND_EMAIL_AGAIN_TASK_DESCRIPTION");
		        default:
		            return string.Empty;
		    }
		}
	}
}
