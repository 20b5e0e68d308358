/*
 * MAPI resource type holding a computer name and a clear-mailbox flag in private fields,
 * initialized to an empty string and false.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientMAPIResource.
	/// </summary>
	[Serializable]
	public class ClientMAPIResource : Resource
	{
		#region private fields

		private string _computerName = "";
		private bool _clearMailbox = false;

		#endregion

		public ClientMAPIResource()
		{
		}
	}
}
