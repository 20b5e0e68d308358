/*
 * Exchange store list whose indexers return the ClientExchangeStore already cast by
 * ClientExchangeStores, so an item of another type still throws there.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel.Exchange
{
	/// <summary>
	/// Summary description for ClientExchangeVssStores.
	/// </summary>
	[Serializable]
	public class ClientExchangeVssStores : ClientExchangeStores
	{
		public ClientExchangeVssStores()
			: base()
		{
		}
		public new ClientExchangeStore this[Int32 index]
		{
			get
			{
				return base[index];
			}
		}

		public new ClientExchangeStore this[string name]
		{
			get
			{
				return base[name];
			}
		}
	}
}
