/*
 * Holds an Exchange VSS backup task both as a list of client store objects and as an
 * ExchangePluginTaskDo, and keeps the two in step in opposite directions. Reading the protected
 * ExchangePluginTaskDo property rebuilds its resource list from ExchangeVssStores. Assigning it
 * through SetPluginTaskDo rebuilds ExchangeVssStores from the object's resources. Get and Set
 * exchange single settings as JSON keyed by PluginPropertyConstants values, and the description,
 * plugin id and vendor name read and write the wrapped object directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.ResourceModel.Exchange;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.SchedultTasks;

namespace GarneVio.Business.BackupPluginTasks.ExchangeVss
{
	[Serializable]
	public class ExchangeVssPluginTask : AbstractPluginTask
	{
		/// <summary>
		/// Starts as an empty object so the delegating properties work before SetPluginTaskDo is
		/// called.
		/// </summary>
		private ExchangePluginTaskDo exchangePluginTaskDo = new ExchangePluginTaskDo();

		public ExchangeVssPluginTask()
		{
			ExchangeVssStores = new ClientExchangeVssStores();
		}

		#region protected properties

		protected ExchangePluginTaskDo ExchangePluginTaskDo
		{
			get
			{
				// Cleared first so repeated reads replace the resources rather than append to
				// them, which makes the stores list the source of resources whenever this getter
				// runs.
				exchangePluginTaskDo.ExchangeVssResources.Clear();
				exchangePluginTaskDo.ExchangeVssResources.AddRange(ExchangeVssStores.Select(t => (ExchangeResourceDo) t.GetResourceDo()));
				return exchangePluginTaskDo;
			}
			set
			{
				exchangePluginTaskDo = value;
				// Assigning a new object discards the current stores and rebuilds them from its
				// resources.
				FillExchangeVssStores();
			}
		}

		protected bool ExchangeTruncateLogs
		{
			get { return exchangePluginTaskDo.ExchangeTruncateLogs; }
			set { exchangePluginTaskDo.ExchangeTruncateLogs = value; }
		}

		#endregion


		#region public properties

		public sealed override string Description
		{
			get { return exchangePluginTaskDo.Description; }
			set { exchangePluginTaskDo.Description = value; }
		}

		public ClientExchangeVssStores ExchangeVssStores { get; set; }

		public sealed override string PluginId
		{
			get { return exchangePluginTaskDo.PluginId; }
			set { exchangePluginTaskDo.PluginId = value; }
		}

		public sealed override string VendorName
		{
			get { return exchangePluginTaskDo.VendorName; }
			set { exchangePluginTaskDo.VendorName = value; }
		}

		#endregion


		public override void ClearResources()
		{
			ExchangeVssStores.Clear();
		}

		public override void Execute(string functionName, string jsonObject)
		{
		}

		public override string Get(string type)
		{
			switch (type)
			{
					case PluginPropertyConstants.ExchangeVssStores:
					return SerializeObject(ExchangeVssStores);
					
					case PluginPropertyConstants.ForceFullBackupMethod:
					// First would throw on an empty list, so a task with no stores reports Never;
					// otherwise only the first resource's setting is returned.
					if (ExchangePluginTaskDo.ExchangeVssResources.Any())
					{
						return SerializeObject(ExchangePluginTaskDo.ExchangeVssResources.First().ForceBackupMethod);
					}
					return SerializeObject(ForceFullBackupType.Never);
					
					case PluginPropertyConstants.ExchangeTruncateLogs:
					return SerializeObject(ExchangeTruncateLogs);
			}

			// Property types not handled above yield null.
			return null;
		}

		public override AbstractPluginTaskDo GetPluginTaskDo()
		{
			return ExchangePluginTaskDo;
		}

		public override bool HasResources()
		{
			return ExchangeVssStores.Count > 0;
		}

		public override void Set(string type, string jsonObject)
		{
			switch (type)
			{
				case PluginPropertyConstants.ExchangeVssStores:
					// Each call appends one store, and earlier entries stay until ClearResources.
					ExchangeVssStores.Add(DeserializeObject<ClientExchangeStore>(jsonObject));
					break;

				case PluginPropertyConstants.ForceFullBackupMethod:
					ForceFullBackupType forceFullBackup = DeserializeObject<ForceFullBackupType>(jsonObject);
					// Loops over the resource list that the getter has just rebuilt from the
					// stores and gives every resource the same value.
					foreach (ExchangeResourceDo exchangeResourceDo in ExchangePluginTaskDo.ExchangeVssResources)
					{
						exchangeResourceDo.ForceBackupMethod = forceFullBackup;
					}
					break;
				case PluginPropertyConstants.ExchangeTruncateLogs:
					ExchangeTruncateLogs = DeserializeObject<bool>(jsonObject);
					break;
			}
		}

		public override void SetPluginTaskDo(AbstractPluginTaskDo pluginTaskDo)
		{
			// The cast throws if a different task object type is passed.
			ExchangePluginTaskDo = (ExchangePluginTaskDo) pluginTaskDo;
		}

		#region private methods

		private void FillExchangeVssStores()
		{
			ExchangeVssStores.Clear();

			foreach (ExchangeResourceDo resource in exchangePluginTaskDo.ExchangeVssResources)
			{
				var store = new ClientExchangeStore(resource.Name, true);
				// A store parsed from a resource name that has exactly one mailbox is merged into
				// an already listed store of the same name, so several single-mailbox resources
				// end up as one store; every other resource becomes a separate store.
				if(store.Data.Mailboxes.Count == 1)
				{
					var existingStore = ExchangeVssStores.FindExchangeStoreByName(store.Data.Name);
					if(existingStore != null)
					{
						existingStore.Data.Mailboxes.Add(store.Data.Mailboxes[0]);
						continue;
					}
				}
				store.SetDo(resource);
				ExchangeVssStores.Add(store);
			}
		}

		#endregion
	}
}
