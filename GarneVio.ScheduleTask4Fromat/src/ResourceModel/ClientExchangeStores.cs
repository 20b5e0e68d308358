/*
 * Typed views over the resource list. Each indexer hides the base one and casts the stored
 * Resource to ClientExchangeStore, so it throws InvalidCastException for any other item type.
 */
using System;
using GarneVio.ScheduleTask4Fromat.ResourceModel;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	[Serializable]
	public class ClientExchangeStores : Resources
	{		
		public ClientExchangeStores()
		{
		}
		public new ClientExchangeStore this[Int32 index]
		{
			get
			{
				return (ClientExchangeStore)base[index];
			}
		}

		public new ClientExchangeStore this[string name]
		{
			get
			{
				return (ClientExchangeStore)base[name];
			}
		}
	}

	[Serializable]
	public class ClientExchangeServerStores : ClientExchangeStores
	{
		public ClientExchangeServerStores()
		{ 
		}
		public new ClientExchangeStore this[Int32 index]
		{
			get
			{
				return base[index];
			}
		}

		/// <summary>
		/// base[name] goes through the parent's typed indexer, so no further cast is needed here.
		/// </summary>
		public new ClientExchangeStore this[string name]
		{
			get
			{
				return base[name];
			}
		}
    }
}
