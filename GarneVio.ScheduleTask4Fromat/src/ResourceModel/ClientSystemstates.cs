/*
 * Typed list of ClientSystemstate resources. Its Add methods keep names unique by running a
 * linear, case-sensitive name search before inserting.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientSystemstates.
	/// </summary>
	[Serializable]
	public class ClientSystemstates : Resources
	{		
		public ClientSystemstates()
		{
		}
		public new ClientSystemstate this[Int32 index]
		{
			get
			{
				return (ClientSystemstate) base[index];
			}
		}

        public new ClientSystemstate this[string name]
		{ 
			get
			{
				return (ClientSystemstate) base[name];
			}
		}

		/// <summary>
		/// If an item with the same Name already exists, nothing is added but the argument is still
		/// returned, so the caller may hold an object that is not in the list. A null argument
		/// throws when its Name is read.
		/// </summary>
		public ClientSystemstate Add(ClientSystemstate systemstate)
		{
			if (FindSystemstate(systemstate.Name) == null)
				base.Add(systemstate);
			return systemstate;
		}

		public ClientSystemstate Add(string systemstateName)
		{
			ClientSystemstate resultSystemstate = FindSystemstate(systemstateName);
			if (resultSystemstate == null)
			{
				resultSystemstate = new ClientSystemstate(systemstateName);
				base.Add(resultSystemstate);
			}
			return resultSystemstate;
		}

		public bool Contain(string systemstateName)
		{
			return FindSystemstate(systemstateName) != null;
		}

		public ClientSystemstate FindSystemstate(string name)
		{
			foreach (ClientSystemstate resultSystemstate in this)
				if (resultSystemstate.Name == name) 
					return resultSystemstate;
			return null;
		}
	}
}
