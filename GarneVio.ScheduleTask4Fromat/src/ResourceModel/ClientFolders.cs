/*
 * Typed list of ClientFolder resources; its indexers cast each stored item and throw
 * InvalidCastException for any other type.
 */
using System;
using System.Collections;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientFolders.
	/// </summary>
	[Serializable]
	public class ClientFolders : Resources
	{		
		#region private fields

		private ArrayList localVolumes = new ArrayList();
		private ArrayList networkVolumes = new ArrayList();

		#endregion

		public ClientFolders()
		{
		}

		public new ClientFolder this[Int32 index]
		{
			get
			{
				return (ClientFolder) base[index];
			}
		}

        public new ClientFolder this[string name]
		{
			get
			{
				return (ClientFolder) base[name];
			}
		}

		/// <summary>
		/// The local and network volume lists start empty and are exposed only by reference, so
		/// callers add to them in place.
		/// </summary>
		public System.Collections.ArrayList LocalVolumes
		{
			get 
			{
				return localVolumes;
			}
		}
		
		public System.Collections.ArrayList NetworkVolumes
		{
			get 
			{
				return networkVolumes;
			}
		}
	}
}
