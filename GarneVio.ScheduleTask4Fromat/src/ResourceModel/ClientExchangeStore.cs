/*
 * Exchange store resource that adds nothing to Resource except the public ExchangeVssStoreName
 * string constant.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientExchangeStore.
	/// </summary>
	[Serializable]
	public class ClientExchangeStore : Resource
	{
        public const string ExchangeVssStoreName = "Microsoft Information Store";

		public ClientExchangeStore()
		{
		}
	}
}
