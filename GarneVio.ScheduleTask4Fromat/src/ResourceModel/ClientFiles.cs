/*
 * Typed list of ClientFile resources, with two ArrayLists for local and network volumes that start
 * empty for each instance.
 */
using System;
using System.Collections;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientFiles.
	/// </summary>
	[Serializable]
	public class ClientFiles : Resources
	{
		private ArrayList localVolumes = new ArrayList();
		private ArrayList networkVolumes = new ArrayList();

		public ClientFiles()
		{
		}

		public new ClientFile this[Int32 index]
		{
			get
			{
				return (ClientFile) base[index];
			}
		}

        public new ClientFile this[string name]
		{
			get
			{
				return (ClientFile) base[name];
			}
		}

		/// <summary>
		/// Returned by reference with no setter, so callers fill or clear this list in place.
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
