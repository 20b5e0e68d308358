/*
 * ArrayList of Resource objects with lookup by Name, and with removal that can call a
 * DeletePermanently hook before an item leaves the list. Clear and the one-argument Remove
 * overloads always pass permanently as true. DeletePermanently is empty here, so any extra cleanup
 * comes from a subclass override.
 */
using System;
using System.Collections;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for Resource.
	/// </summary>
	[Serializable]
	public class Resources : ArrayList
	{		

		public object GetResourceAsObject(int index)
		{
			return base[index];
		}

		public new Resource this[int index]
		{
			get
			{
				return (Resource) base[index];
			}
		}

		public virtual Resource this[string name]
		{
			get
			{
				return this[ResourceIndexByName(name)];
			}
		}

		public Resources()
		{			
		} 

		/// <summary>
		/// Returns the first index whose Name equals the given string by ordinal comparison, or -1
		/// if none matches. The name indexer and Remove(string) pass -1 on, and the int indexer
		/// then throws ArgumentOutOfRangeException.
		/// </summary>
		protected int ResourceIndexByName(string name)
		{
			int res = -1;
			for (int i = 0; i < Count; i++)
			{
				if(this[i].Name == name)
				{
					res = i;
					break;
				}
			}
			return res;
		}


		public void Add(Resource resource)
		{
			base.Add(resource);
		}

		/// <summary>
		/// Clear store resources internally also.
		/// </summary>
		public override void Clear()
		{			
			Clear(true);
		}

		public void Clear(bool permanently)
		{
			while(Count > 0)
				Remove(0, permanently);
		}

		public void Remove(int index)
		{
			Remove(index, true);
		}

		public void Remove(int index, bool permanently)
		{
			// The name is read before RemoveAt because, after removal, the same index points at
			// the next item.
			var name = this[index].Name;
			if(permanently)
				DeletePermanently(name);

			RemoveAt(index);
		}

		public void Remove(string name)
		{
			Remove(name, true);
		}

		public void Remove(string name, bool permanently)
		{
			Remove(ResourceIndexByName(name), permanently);
		}

		protected virtual void DeletePermanently(string name)
		{
			
		}
	}
}
