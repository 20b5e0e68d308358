/*
 * Defines the abstract base that every processor extends. It holds a restriction, a column list
 * and a tree of child processors linked back to their parent through _parent. Subscribers receive
 * each object through the ProcessObject event. The two nested exceptions carry stop and skip
 * requests.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

using MAPI33;
using MAPI33.MapiTypes;
using MAPI33.MapiRestrictions;
using MAPI33.Helpers.EntryIds;

using __MAPI33__INTERNALS__;










namespace MAPI33.Helpers.Processors
{
	public abstract class Processor
	{
		protected MAPI33.Helpers.Processors.Processor _parent = null;
		/// <summary>
		/// Never null after construction: the constructor builds this array from processors, even
		/// when that is null.
		/// </summary>
		protected MAPI33.Helpers.Processors.Processor[] children;
		protected MAPI33.MapiRestrictions.Restriction restriction;
		/// <summary>
		/// Left null by the base constructor. Each derived constructor shown then replaces it with
		/// its own fixed leading tags followed by the caller's tags.
		/// </summary>
		protected Tags[] tags;


		public sealed class StopProcessingException: Exception
		{
		}


		public sealed class SkipObjectException: Exception
		{
			/// <summary>
			/// SkipCurrentObject and SkipCurrentFolderOnly share the value 0, so Type cannot tell
			/// them apart. Only SkipCurrentFolderAndAllSubfolders is distinct.
			/// </summary>
			public enum SkipType: int
			{
				SkipCurrentObject =                     0x00,
				SkipCurrentFolderOnly =                 0x00,
				SkipCurrentFolderAndAllSubfolders =     0x01
			}

			internal SkipType Type;

			public SkipObjectException(SkipType type)
			{
				Type = type;
			}
		}


		[SerializableAttribute()]
		public delegate void ProcessObjectEventHandler(object sender, ProcessObjectEventArgs args);
		public event ProcessObjectEventHandler ProcessObject;
		/// <summary>
		/// Does nothing when no handler is attached. Otherwise it calls every handler with the
		/// given sender and args.
		/// </summary>
		protected void OnProcessObject(object sender, ProcessObjectEventArgs args)
		{
			if (ProcessObject != null)
				ProcessObject(sender, args);
		}


		/// <summary>
		/// Null entries are dropped, and every kept child gets this processor as its _parent. A
		/// child passed to two parents ends up pointing at the last one constructed.
		/// </summary>
		protected Processor(MAPI33.MapiRestrictions.Restriction restriction, params Processor[] processors)
		{
			int i;
			System.Collections.ArrayList arraylist = new System.Collections.ArrayList();

			if (processors != null)
				for (i = 0; i < processors.Length; i ++)
					if (processors[i] != null)
					{
						arraylist.Add(processors[i]);
						processors[i]._parent = this;
					}

			children = (MAPI33.Helpers.Processors.Processor[]) arraylist.ToArray(typeof(MAPI33.Helpers.Processors.Processor));
			this.restriction = restriction;
			this.tags = null;
		}
	}
}
