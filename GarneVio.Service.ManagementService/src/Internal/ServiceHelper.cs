/*
 * Gives the management service access to its settings folder, the diagnostics service and
 * notification handler registration, and builds a catalog of message types by reflection over the
 * EventCode enum. Each enum value becomes a MessageInfo with its id and name. When the value's
 * enum field carries MessageClassInformationAttribute, the info also gets the group and one entry
 * for each property of the named message type that has MessagePropertyAttribute.
 */
using Alphaleonis.Win32.Filesystem;
using GarneVio.Client.Shared.IO;
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.ManagementFramework;
using GarneVio.Service.ManagementFramework.Notifications;
using GarneVio.Service.ManagementFramework.Notifications.Utility;

#endregion

namespace GarneVio.Service.ManagementService.Internal
{
	#region Class

	internal class ServiceHelper : Singleton<ServiceHelper>, IServiceHelper
	{
		#region Constructors And Finalizer

		private ServiceHelper()
		{
		}

		#endregion

		#region Public Properties

		public System.String ServiceSettingsFolder
		{
			get
			{

				// Path here is the AlphaFS one from the Alphaleonis using; the result is the
				// folder holding the service settings file.
				return Path.GetDirectoryName(FilePathProvider.ServiceSettingsFilePath);
			}
		}

		public DiagnosticsService Diagnostics
		{
			get { return DiagnosticsService.Instance; }
		}

		#endregion

		#region Public Methods

		public void RegisterMessageHandler(IMessageHandler handler)
		{
			Singleton<NotificationManager>.Instance.RegisterMessageHandler(handler);
		}

		public void UnregisterHandler(IMessageHandler handler)
		{
			Singleton<NotificationManager>.Instance.UnregisterHandler(handler);
		}

		public IList<IMessageInfo> GetMessageInfos()
		{
			var list = new List<IMessageInfo>();
			var eventCodeType = typeof (EventCode);
			foreach (EventCode eventCode in Enum.GetValues(eventCodeType))
			{
				var info = new MessageInfo
				           	{
				           		EventId = eventCode,
				           		EventName = eventCode.ToString()
				           	};
				// The info is added before it is filled; the list holds the same object, so later
				// changes still show up.
				list.Add(info);

				// The field is looked up by the value's name, which is how the attribute on the
				// enum member is reached.
				FieldInfo fieldInfo = eventCodeType.GetField(eventCode.ToString());
				MessageClassInformationAttribute attribute =
					fieldInfo.GetCustomAttributes(typeof (MessageClassInformationAttribute), true).Cast
						<MessageClassInformationAttribute>().FirstOrDefault();

				if (attribute != null)
				{
					Type type = attribute.MessageType;

					info.GroupId = attribute.GroupId;

					PropertyInfo[] propertyInfos = type.GetProperties();
					foreach (PropertyInfo propertyInfo in propertyInfos)
					{
						var propAttribute = propertyInfo
							.GetCustomAttributes(typeof (MessagePropertyAttribute), true).Cast<MessagePropertyAttribute>()
							.FirstOrDefault();

						if (propAttribute != null)
						{
							// Properties without the attribute are left out; the description comes
							// from the attribute's HelpMessage.
							info.Properties.Add(new MessagePropertyInfo
							                    	{
							                    		Name = propertyInfo.Name,
							                    		Description = propAttribute.HelpMessage
							                    	});
						}
					}
				}
			}

			return list;
		}
		#endregion
	}

	#endregion
}
