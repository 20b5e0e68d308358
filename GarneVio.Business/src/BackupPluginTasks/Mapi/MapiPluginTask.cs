/*
 * Keeps a MAPI backup task's resources as ClientMAPIResource objects and converts them to and from
 * a MapiPluginTaskDo. Reading MapiPluginTaskDo rebuilds the object's MapiResources from
 * MAPIResources, and assigning it rebuilds MAPIResources from the object. Set and Get move
 * resources in and out as JSON keyed by PluginPropertyConstants values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.Business.ResourceModel;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.SchedultTasks;

namespace GarneVio.Business.BackupPluginTasks.Mapi
{
	[Serializable]
	public class MapiPluginTask : AbstractPluginTask
	{
		private MapiPluginTaskDo mapiPluginTaskDo = new MapiPluginTaskDo();

		public MapiPluginTask()
		{
			MAPIResources = new ClientMAPIResources();
		}

		#region public properties

		public sealed override string Description
		{
			get { return mapiPluginTaskDo.Description; }
			set { mapiPluginTaskDo.Description = value; }
		}

		public sealed override string PluginId
		{
			get { return mapiPluginTaskDo.PluginId; }
			set { mapiPluginTaskDo.PluginId = value; }
		}

		public sealed override string VendorName
		{
			get { return mapiPluginTaskDo.VendorName; }
			set { mapiPluginTaskDo.VendorName = value; }
		}

		#endregion


		#region protected properties

		protected MapiPluginTaskDo MapiPluginTaskDo
		{
			get
			{
				// Cleared before refilling so each read matches the current client resources
				// exactly, with no duplicates.
				mapiPluginTaskDo.MapiResources.Clear();
				mapiPluginTaskDo.MapiResources.AddRange(MAPIResources.Select(t => (MapiResourceDo) t.GetResourceDo()));
				return mapiPluginTaskDo;
			}

			set
			{
				mapiPluginTaskDo = value;
				// The old client list is dropped, and each resource in the new object is wrapped
				// in a new ClientMAPIResource.
				MAPIResources.Clear();
				MAPIResources.AddRange(
					mapiPluginTaskDo.MapiResources.Select(file => new ClientMAPIResource(file)).ToList());
			}
		}

		protected ClientMAPIResources MAPIResources { get; set; }

		#endregion

		#region public methods

		public override void Set(string type, string jsonObject)
		{
			switch (type)
			{
				case PluginPropertyConstants.MAPIResources:
					MAPIResources.Add(DeserializeObject<ClientMAPIResource>(jsonObject));
					break;
				case PluginPropertyConstants.MAPIResourceString:
					// A plain string value is wrapped in a Resource before it is added, while the
					// MAPIResources case deserializes a full resource.
					MAPIResources.Add(new Resource(DeserializeObject<string>(jsonObject)));
					break;
			}
		}

		public override string Get(string type)
		{
			switch (type)
			{
				case PluginPropertyConstants.MAPIResources:
					return SerializeObject(MAPIResources);
			}

			// Only the MAPIResources type can be read; other types yield null.
			return null;
		}

		public override void ClearResources()
		{
			MAPIResources.Clear();
		}

		public override void Execute(string functionName, string jsonObject)
		{
		}

		public override bool HasResources()
		{
			return MAPIResources.Count > 0;
		}

		#region public methods

		public override AbstractPluginTaskDo GetPluginTaskDo()
		{
			return MapiPluginTaskDo;
		}

		public override void SetPluginTaskDo(AbstractPluginTaskDo pluginTaskDo)
		{
			// Objects of any other type are ignored, so the current resources stay unchanged.
			if (pluginTaskDo is MapiPluginTaskDo)
				MapiPluginTaskDo = (MapiPluginTaskDo) pluginTaskDo;
		}

		#endregion

		#endregion


	}
}
