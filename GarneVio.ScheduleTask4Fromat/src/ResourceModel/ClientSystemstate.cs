using System;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientSystemstate.
	/// </summary>
	[Serializable]
	public class ClientSystemstate : Resource
	{
		public ClientSystemstate()
		{
		}

		public ClientSystemstate(string path)
		{
			Name = path;
		}
	}
}
