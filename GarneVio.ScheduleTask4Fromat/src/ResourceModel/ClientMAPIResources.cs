using System;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for MAPIResources.
	/// </summary>
	[Serializable]
	public class ClientMAPIResources : Resources
	{
        #region public members

        public ClientMAPIResources()
		{
		}

        public new ClientMAPIResource this[Int32 index]
		{
			get
			{
                return (ClientMAPIResource)base[index];
			}
		}

		#endregion
		/// <summary>
		/// Find resource with indicated path
		/// </summary>
		/// <param name="path">Mailbox resource path</param>
		/// <returns>System resource</returns>
        public ClientMAPIResource FindResource(string path)
		{
            foreach (ClientMAPIResource resource in this)
				if (resource.Name == path)
					return resource;
			return null;
		}
	}
}
