/*
 * Request passed to the ProcessManagement event, carrying a request type and free-form string
 * content.
 */
using GarneVio.Plugins.Common.Enums;

namespace GarneVio.Plugins.Common
{
	public class ProcessManagementRequest
	{
		#region Properties

		public ProcessManagementRequestType Type { get; set; }

		public string Content { get; set; }

		#endregion Properties
	}
}
